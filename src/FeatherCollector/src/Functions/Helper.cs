/*
 * Registers a prefab with ZNetScene under the stable hash of its name, keeping both lookup
 * collections in step; a prefab with the same name is replaced when overWrite is true and kept
 * otherwise.
 */
using UnityEngine;

namespace CrystalCollector.Functions;

public static class Helper
{
	public static void AddClonedObject(this ZNetScene zNetScene, GameObject gameObject, bool overWrite = true)
	{
		GameObject prefab = zNetScene.GetPrefab(gameObject.name);
		if (prefab != null)
		{
			if (!overWrite) return;
			zNetScene.m_prefabs.Remove(prefab);
			zNetScene.m_namedPrefabs.Remove(gameObject.name.GetStableHashCode());
		}
		
		zNetScene.m_prefabs.Add(gameObject);
		zNetScene.m_namedPrefabs.Add(gameObject.name.GetStableHashCode(), gameObject);
	}
}
