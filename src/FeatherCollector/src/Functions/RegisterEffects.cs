/*
 * Loads four sound and visual effect prefabs from the plugin's embedded bundle and registers each
 * with ZNetScene through AddClonedObject, which replaces any prefab already registered under the
 * same name. It needs the bundle that the plugin's Awake loads.
 */
using CrystalCollector.Functions;
using UnityEngine;

namespace FeatherCollector.Functions;

public static class RegisterEffects
{
	public static void Init(ZNetScene zScene)
	{
		GameObject woodHammer = Plugin._featherBundle.LoadAsset<GameObject>("bfc_sfx_build_hammer_wood");
		zScene.AddClonedObject(woodHammer);
		
		GameObject woodDestroyed = Plugin._featherBundle.LoadAsset<GameObject>("bfc_sfx_wood_destroyed");
		zScene.AddClonedObject(woodDestroyed);
				
		GameObject place_WorkBench = Plugin._featherBundle.LoadAsset<GameObject>("bfc_vfx_Place_workbench");
		zScene.AddClonedObject(place_WorkBench);
				
		GameObject sawdust = Plugin._featherBundle.LoadAsset<GameObject>("bfc_vfx_SawDust");
		zScene.AddClonedObject(sawdust);
	}
}
