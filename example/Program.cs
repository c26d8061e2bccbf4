using FeatherCollector;
using UnityEngine;

World.Create();

GameObject piece = ZNetScene.instance.GetPrefab("BFC_FeatherCollector");
Piece recipe = piece.GetComponent<Piece>();
Console.WriteLine($"Registered {piece.name} ({Localization.instance.Localize(piece.GetComponent<FeatherCollector.FeatherCollector>().m_name)}), " +
	$"built at {recipe.m_craftingStation!.name} from {string.Join(", ", recipe.m_resources.Select(r => $"{r.m_amount} {r.m_resItem!.name}"))}");
Console.WriteLine("Effects: " + string.Join(", ", ZNetScene.instance.m_prefabs.Select(p => p.name).Where(n => n.StartsWith("bfc_"))));
Console.WriteLine("Hammer pieces: " + string.Join(", ", ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces.Select(p => p.name)));

FeatherCollector.FeatherCollector collector = World.Place(new Vector3(10f, 0f, 10f));
Console.WriteLine($"Placed a collector on a tree in the {Heightmap.FindBiome(collector.transform.position)}; Duration {collector.m_secPerUnit} s");
foreach (string weather in new[] { "Clear", "Clear", "Rain", "Clear" })
{
	EnvMan.instance.m_currentEnv = weather;
	World.Run(collector.m_secPerUnit);
	Console.WriteLine($"{ZNet.instance.m_netTime} s, {weather}: {collector.GetComponent<Hoverable>().GetHoverText().Replace('\n', ' ')}");
}
bool used = collector.GetComponent<Interactable>().Interact(new GameObject("Player").AddComponent<Humanoid>(), false, false);
Console.WriteLine($"Used: {used}; Feathers on the ground: {ItemDrop.s_instances.Count(i => i.name == "Feathers(Clone)")}; {collector.GetComponent<Hoverable>().GetHoverText().Replace('\n', ' ')}");
