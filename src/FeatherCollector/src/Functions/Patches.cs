/*
 * Harmony postfixes that hook into the game's startup. Once ZNetScene has loaded its prefabs, the
 * collector and its effect prefabs are set up and registered. Once ObjectDB has items in the main
 * scene, the collector is added to the hammer's build table.
 */
using System.Collections.Generic;
using CrystalCollector.Functions;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FeatherCollector.Functions;

[HarmonyPatch]
public class Patches
{
	[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
	[HarmonyPostfix]
	public static void Awake_Postfix(ZNetScene __instance)
	{
		if (__instance == null)
		{
			return;
		}
		List<GameObject> prefabs = __instance.m_prefabs;
		if (prefabs == null || prefabs.Count <= 0)
		{
			return;
		}
		
		CollectorSetup.Init(__instance);
		RegisterEffects.Init(__instance);
	}
	
	[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
	[HarmonyPostfix]
	[HarmonyPriority(Priority.VeryHigh)]
	public static void Awake_Postfix(ObjectDB __instance)
	{
		// Skips ObjectDB wake-ups outside the main scene.
		if (SceneManager.GetActiveScene().name != "main")
		{
			return;
		}

		if (__instance == null || __instance.m_items.Count <= 0)
		{
			return;
		}
		
		PieceTable pieceTable = __instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
		// Removing before adding keeps a single entry if ObjectDB wakes more than once.
		if (pieceTable.m_pieces.Contains(Plugin._featherCollector))
		{
			pieceTable.m_pieces.Remove(Plugin._featherCollector);
		}
		pieceTable.m_pieces.Add(Plugin._featherCollector);
		__instance.UpdateItemHashes();
	}
}
