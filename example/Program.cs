/*
 * Walks the mod through one short session in the world that World builds. It loads the plug-in and
 * prints the registered piece, its recipe, its effect prefabs and the hammer's pieces. It then
 * places a collector on a tree and steps the clock through four weather spells, printing the hover
 * text after each, and takes the feathers. Last, it edits the config file on disk, waits for the
 * placed collector to pick up the new values, and destroys the plug-in's object before printing
 * what the file holds.
 */
using FeatherCollector;
using UnityEngine;
using Collector = FeatherCollector.FeatherCollector;

World.Create();

GameObject piece = ZNetScene.instance.GetPrefab("BFC_FeatherCollector");
Piece recipe = piece.GetComponent<Piece>();
Console.WriteLine($"Registered {piece.name} ({Localization.instance.Localize(piece.GetComponent<Collector>().m_name)}), " +
	$"built at {recipe.m_craftingStation!.name} from {string.Join(", ", recipe.m_resources.Select(r => $"{r.m_amount} {r.m_resItem!.name}"))}");
// The effect prefabs are picked out by their "bfc_" name prefix among everything in ZNetScene's
// prefab list.
Console.WriteLine("Effects: " + string.Join(", ", ZNetScene.instance.m_prefabs.Select(p => p.name).Where(n => n.StartsWith("bfc_"))));
Console.WriteLine("Hammer pieces: " + string.Join(", ", ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces.Select(p => p.name)));

Collector collector = World.Place(new Vector3(10f, 0f, 10f));
string Hover() => collector.GetComponent<Hoverable>().GetHoverText().Replace('\n', ' ');
Console.WriteLine($"Placed a collector on a tree in the {Heightmap.FindBiome(collector.transform.position)}");
// Each pass sets the weather first, then advances one full duration, so the hover text shows what
// that spell did.
foreach (string weather in new[] { "Clear", "Clear", "Rain", "Clear" })
{
	EnvMan.instance.m_currentEnv = weather;
	// World.Run steps whole seconds while the count stays above zero, so a fractional duration
	// rounds up: 60.5 gives 61 steps.
	World.Run(collector.m_secPerUnit);
	Console.WriteLine($"{ZNet.instance.m_netTime} s, {weather}: {Hover()}");
}
bool used = collector.GetComponent<Interactable>().Interact(new GameObject("Player").AddComponent<Humanoid>(), false, false);
Console.WriteLine($"Used: {used}; Feathers on the ground: {ItemDrop.s_instances.Count(i => i.name == "Feathers(Clone)")}; {Hover()}");

Console.WriteLine($"Before the edit: Duration {collector.m_secPerUnit} s, capacity {collector.m_maxFeather}");
// Replace only matches the exact text "Duration = 60" and "Max Capacity = 10". If the file holds
// other values, nothing changes and WaitFor gives up after 100 polls of 50 ms.
File.WriteAllText(World.ConfigFile, File.ReadAllText(World.ConfigFile).Replace("Duration = 60", "Duration = 120").Replace("Max Capacity = 10", "Max Capacity = 20"));
// The reload arrives on the config watcher's thread, so the new capacity is polled for rather than
// read at once.
World.WaitFor(() => collector.m_maxFeather == 20);
Console.WriteLine($"After the edit: Duration {collector.m_secPerUnit} s, capacity {collector.m_maxFeather}");
UnityEngine.Object.Destroy(World.Mod.gameObject);
// Only lines containing '=' are kept, which drops the "[Section]" headers.
Console.WriteLine("Quit; the file holds: " + string.Join(", ", File.ReadLines(World.ConfigFile).Where(line => line.Contains('='))));
