/*
 * Before each collector's Awake, copies the current Duration and Max Capacity settings into its
 * fields and subscribes it to SettingChanged, so later config edits or server sync reach the live
 * instance.
 */
using HarmonyLib;

namespace FeatherCollector.Functions;

[HarmonyPatch(typeof(FeatherCollector), nameof(FeatherCollector.Awake))]
public class FeatherCollectorPatch
{
	public static void Prefix(ref float ___m_secPerUnit, ref int ___m_maxFeather, FeatherCollector __instance)
	{
		Plugin._secPerUnit.SettingChanged += (_, _) =>
		{
			__instance.m_secPerUnit = Plugin._secPerUnit.Value;
		};
		___m_secPerUnit = Plugin._secPerUnit.Value;
		
		Plugin._maxFeather.SettingChanged += (_, _) =>
		{
			__instance.m_maxFeather = Plugin._maxFeather.Value;
		};
		___m_maxFeather = Plugin._maxFeather.Value;
	}
}
