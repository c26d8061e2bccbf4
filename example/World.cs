using BepInEx;
using FeatherCollector;
using UnityEngine;
using UnityEngine.SceneManagement;
using Collector = FeatherCollector.FeatherCollector;
using Object = UnityEngine.Object;

// The host's part: what the game and BepInEx do for the mod.
public static class World
{
	public static Plugin Mod = null!;
	public static string ConfigFile => Path.Combine(Paths.ConfigPath, "seltetor.FeatherCollector.cfg");

	// Loads the plug-in once, as BepInEx does, then builds a small world and wakes the game, so that the patches run.
	public static void Create(string scene = "main")
	{
		if (Mod is null)
		{
			// Set before the plug-in is added, since its constructor reads Paths.ConfigPath; a new
			// temporary folder means no earlier .cfg feeds the defaults.
			Paths.ConfigPath = Directory.CreateTempSubdirectory("BepInEx-config").FullName;
			Mod = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
			// AddComponent does not wake components in this world, so Awake is called by hand.
			Mod.Awake();
		}
		SceneManager.LoadScene(scene);
		ZNet.instance = new GameObject("_ZNet").AddComponent<ZNet>();
		EnvMan.instance = new GameObject("_EnvMan").AddComponent<EnvMan>();
		Localization.instance.AddWord("KEY_Use", "E");
		Heightmap.s_zones[(0, 0)] = Heightmap.Biome.Meadows;
		Heightmap.s_zones[(1, 0)] = Heightmap.Biome.Mountain;
		ObjectDB objectDB = new GameObject("_ObjectDB").AddComponent<ObjectDB>();
		// The hammer must stay first: the next line reaches it as m_items[0].
		objectDB.m_items = new[] { "Hammer", "Wood", "BeechSeeds", "Resin", "Feathers" }.Select(name => new GameObject(name).AddComponent<ItemDrop>().gameObject).ToList();
		objectDB.m_items[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = new GameObject("_HammerPieceTable").AddComponent<PieceTable>();
		ZNetScene zNetScene = new GameObject("_ZNetScene").AddComponent<ZNetScene>();
		zNetScene.m_prefabs = [new GameObject("piece_workbench").AddComponent<CraftingStation>().gameObject, new("sfx_pickable_pick"), new("vfx_pickable_pick")];
		objectDB.Awake();
		zNetScene.Awake();
	}

	// A tree (when asked for) and a Feather Collector placed on that spot, as a player builds it.
	public static Collector Place(Vector3 at, bool onTree = true)
	{
		if (onTree)
		{
			GameObject tree = new("Beech1");
			tree.AddComponent<TreeBase>();
			tree.AddComponent<Collider>();
			tree.transform.localPosition = at;
		}
		return Object.Instantiate(ZNetScene.instance.GetPrefab("BFC_FeatherCollector"), at, Quaternion.identity).GetComponent<Collector>();
	}

	// Waits, up to 5 s, for what comes on another thread, such as the config watcher's reload.
	public static void WaitFor(Func<bool> done)
	{
		// 100 tries of 50 ms give the 5 s; on timeout it just returns, so callers assert
		// afterwards.
		for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
	}

	// The game's frames: the world clock and the engine's clock advance together, a second at a time.
	public static void Run(float seconds)
	{
		// A fraction counts as a whole step: 2.5 runs three.
		for (; seconds > 0; seconds--)
		{
			ZNet.instance.m_netTime++;
			UnityEngine.Time.Step(1f);
		}
	}
}
