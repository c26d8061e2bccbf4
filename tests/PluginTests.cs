/*
 * Checks the plug-in's registration in the host's world. This covers the piece's workbench and
 * recipe, its four bfc_ effect prefabs, its single place in the hammer's piece table in the main
 * scene only, the config entries on disk, and SwapShader swapping a material's shader for the
 * game's.
 */
using FeatherCollector;
using FeatherCollector.Functions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
	private static List<GameObject> HammerPieces => ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;

	[Fact]
	public void ThePieceIsRegisteredWithItsRecipeAndEffects()
	{
		World.Create();
		Piece piece = ZNetScene.instance.GetPrefab("BFC_FeatherCollector").GetComponent<Piece>();
		Assert.Equal("piece_workbench", piece.m_craftingStation!.name);
		Assert.Equal(["12 Wood", "22 BeechSeeds", "6 Resin"], piece.m_resources.Select(r => $"{r.m_amount} {r.m_resItem!.name}"));
		Assert.All(new[] { "bfc_sfx_build_hammer_wood", "bfc_sfx_wood_destroyed", "bfc_vfx_Place_workbench", "bfc_vfx_SawDust" }, e => Assert.NotNull(ZNetScene.instance.GetPrefab(e)));
	}

	[Fact]
	public void TheHammerHoldsThePieceOnceAndOnlyInTheMainScene()
	{
		World.Create();
		// A second ObjectDB Awake must not add the piece to the hammer a second time.
		ObjectDB.instance.Awake();
		Assert.Single(HammerPieces, Plugin._featherCollector);
		// Reloading the world in the "start" scene is expected to leave the hammer's table empty.
		World.Create("start");
		Assert.Empty(HammerPieces);
	}

	[Fact]
	public void TheConfigFileHoldsTheEntries()
	{
		World.Create();
		string config = File.ReadAllText(World.ConfigFile);
		Assert.Contains("Duration = ", config);
		Assert.Contains("Max Capacity = ", config);
	}

	[Fact]
	public void SwapShaderGivesTheGamesShader()
	{
		Material material = new() { shader = new Shader { name = "Custom/Creature" } };
		GameObject gameObject = new("model");
		gameObject.AddComponent<Renderer>().sharedMaterials = [material];
		SwapShader.Init(gameObject);
		// Shader.Find returns the cached instance for a name, so this holds only if SwapShader put
		// that instance on the material.
		Assert.Same(Shader.Find("Custom/Creature"), material.shader);
	}
}
