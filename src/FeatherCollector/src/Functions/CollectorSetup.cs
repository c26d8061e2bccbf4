/*
 * Sets up the collector prefab once ZNetScene exists. It sets the workbench build cost, fills the
 * collector fields from the prefab's child transforms and from the game's item and effect prefabs,
 * sets the allowed biomes, and then registers the prefab with the scene. It runs from the
 * ZNetScene.Awake postfix, reads the static prefab and settings filled by the plugin's Awake, and
 * needs ObjectDB.instance to already hold the Wood, BeechSeeds, Resin and Feathers items.
 */
using CrystalCollector.Functions;

namespace FeatherCollector.Functions;

public static class CollectorSetup
{
	public static void Init(ZNetScene zScene)
	{
		Piece piece = Plugin._featherCollector.GetComponent<Piece>();
		piece.m_craftingStation = zScene.GetPrefab("piece_workbench").GetComponent<CraftingStation>();
		// Three recoverable ingredients: 12 Wood, 22 BeechSeeds and 6 Resin.
		piece.m_resources = new[]
		{
			new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab("Wood").GetComponent<ItemDrop>(),
				m_amount = 12,
				m_extraAmountOnlyOneIngredient = 0,
				m_amountPerLevel = 1,
				m_recover = true
			},
			new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab("BeechSeeds").GetComponent<ItemDrop>(),
				m_amount = 22,
				m_extraAmountOnlyOneIngredient = 0,
				m_amountPerLevel = 1,
				m_recover = true
			},
			new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab("Resin").GetComponent<ItemDrop>(),
				m_amount = 6,
				m_extraAmountOnlyOneIngredient = 0,
				m_amountPerLevel = 1,
				m_recover = true
			}
		};

		FeatherCollector collector = Plugin._featherCollector.GetComponent<FeatherCollector>();
		collector.m_name = "$bfc_feathercollector";
		collector.m_spawnPoint = Utils.FindChild(Plugin._featherCollector.transform, "spawnpoint", Utils.IterativeSearchType.DepthFirst);
		// Config values are copied into the prefab here; each new instance gets fresh values from
		// the Awake prefix.
		collector.m_secPerUnit = Plugin._secPerUnit.Value;
		collector.m_maxFeather = Plugin._maxFeather.Value;
		collector.m_featherItem =  ObjectDB.instance.GetItemPrefab("Feathers").GetComponent<ItemDrop>();
		collector.m_spawnEffect = new EffectList
		{
			m_effectPrefabs = new[]
			{
				new EffectList.EffectData()
				{
					m_prefab = zScene.GetPrefab("sfx_pickable_pick"),
					m_enabled = true,
					m_variant = -1
				},
				new EffectList.EffectData()
				{
					m_prefab = zScene.GetPrefab("vfx_pickable_pick"),
					m_enabled = true,
					m_variant = -1
				},
			}
		};

		// These indicator children are looked up by name in the bundled model and switched on and
		// off by UpdateEffects.
		collector.m_enabledObject = Utils.FindChild(Plugin._featherCollector.transform, "_enabled", Utils.IterativeSearchType.DepthFirst).gameObject;
		collector.m_notEmpty = Utils.FindChild(Plugin._featherCollector.transform, "_notEmpty", Utils.IterativeSearchType.DepthFirst).gameObject;
		collector.m_half = Utils.FindChild(Plugin._featherCollector.transform, "_half", Utils.IterativeSearchType.DepthFirst).gameObject;
		collector.m_full = Utils.FindChild(Plugin._featherCollector.transform, "_full", Utils.IterativeSearchType.DepthFirst).gameObject;

		// Mask read by CheckBiome; the collector connects to trees only in these three biomes.
		collector.m_biome = Heightmap.Biome.BlackForest | Heightmap.Biome.Meadows | Heightmap.Biome.Plains;

		// Replaces any prefab already registered under the same name.
		zScene.AddClonedObject(Plugin._featherCollector, true);
	}
}
