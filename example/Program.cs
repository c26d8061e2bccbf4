using FeatherCollector;
using UnityEngine;

World.Create();

GameObject piece = ZNetScene.instance.GetPrefab("BFC_FeatherCollector");
Piece recipe = piece.GetComponent<Piece>();
Console.WriteLine($"Registered {piece.name} ({Localization.instance.Localize(piece.GetComponent<FeatherCollector.FeatherCollector>().m_name)}), " +
	$"built at {recipe.m_craftingStation!.name} from {string.Join(", ", recipe.m_resources.Select(r => $"{r.m_amount} {r.m_resItem!.name}"))}");
Console.WriteLine("Effects: " + string.Join(", ", ZNetScene.instance.m_prefabs.Select(p => p.name).Where(n => n.StartsWith("bfc_"))));
Console.WriteLine("Hammer pieces: " + string.Join(", ", ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces.Select(p => p.name)));
