// Stand-in for the Valheim game, which can't be had here: plain classes with only the members the mod
// and its host call. One machine plays server and client, and owns every object.
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public static class StringExtensionMethods
{
	public static int GetStableHashCode(this string text) => text.Aggregate(5381, (hash, c) => hash * 33 ^ c);
}

public static class ZDOVars
{
	/// <summary>
	/// Fixed small keys. The game derives these keys from their names with GetStableHashCode.
	/// </summary>
	public static readonly int s_lastTime = 1, s_level = 2, s_product = 3;
}

public class ZDO
{
	private readonly Dictionary<int, object> m_values = new();
	public void Set(int hash, object value) => m_values[hash] = value;
	public long GetLong(int hash, long defaultValue) => Get(hash, defaultValue);
	public int GetInt(int hash, int defaultValue) => Get(hash, defaultValue);
	public float GetFloat(int hash, float defaultValue) => Get(hash, defaultValue);
	private T Get<T>(int hash, T defaultValue) => m_values.TryGetValue(hash, out object? value) ? (T)value : defaultValue;
}

public class ZNetView : MonoBehaviour
{
	public const long Everybody = 0;
	private ZDO? m_zdo;
	private readonly Dictionary<string, Action<long>> m_functions = new();

	public void Awake() => m_zdo = new ZDO();
	public ZDO GetZDO() => m_zdo!;
	public bool IsValid() => m_zdo != null;
	/// <summary>
	/// Every view counts as owned here. In the game, only the owning peer's view is.
	/// </summary>
	public bool IsOwner() => true;
	public void Register(string name, Action<long> function) => m_functions[name] = function;
	public void InvokeRPC(string method, params object[] parameters) => InvokeRPC(Everybody, method, parameters);
	/// <summary>
	/// The target and the arguments are dropped, and the handler runs at once with sender 0. In the
	/// game, the call is routed over the network to its targets.
	/// </summary>
	public void InvokeRPC(long targetID, string method, params object[] parameters) => m_functions[method](0L);
}

// The world clock, which the host advances.
public class ZNet : MonoBehaviour
{
	public static ZNet instance = null!;
	public double m_netTime;
	public DateTime GetTime() => new DateTime(2026, 1, 1).AddSeconds(m_netTime);
}

public class ZNetScene : MonoBehaviour
{
	public static ZNetScene instance = null!;
	public List<GameObject> m_prefabs = new();
	public Dictionary<int, GameObject> m_namedPrefabs = new();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Awake()
	{
		instance = this;
		foreach (GameObject prefab in m_prefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
	}

	public GameObject GetPrefab(string name) => m_namedPrefabs.GetValueOrDefault(name.GetStableHashCode())!;
}

public class ObjectDB : MonoBehaviour
{
	public static ObjectDB instance = null!;
	public List<GameObject> m_items = new();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Awake() => instance = this;

	// Items are looked up by name here, so there is no hash table to rebuild.
	public void UpdateItemHashes() {}
	public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name)!;
}

public class ItemDrop : MonoBehaviour
{
	// The items lying in the world.
	public static readonly List<ItemDrop> s_instances = new();
	public ItemData m_itemData = new();

	public void Awake() => s_instances.Add(this);

	public class ItemData
	{
		public SharedData m_shared = new();

		public class SharedData
		{
			public PieceTable m_buildPieces = null!;
		}
	}
}

public class PieceTable : MonoBehaviour
{
	public List<GameObject> m_pieces = new();
}

public class Piece : MonoBehaviour
{
	public CraftingStation? m_craftingStation;
	public Requirement[] m_resources = [];

	public class Requirement
	{
		public ItemDrop? m_resItem;
		public int m_amount, m_extraAmountOnlyOneIngredient, m_amountPerLevel;
		public bool m_recover;
	}
}

public class CraftingStation : MonoBehaviour {}

public class EffectList
{
	public EffectData[] m_effectPrefabs = [];

	public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform? baseParent = null, float scale = 1f, int variant = -1) =>
		m_effectPrefabs.Where(e => e.m_enabled).Select(e => UnityEngine.Object.Instantiate(e.m_prefab, basePos, baseRot)).ToArray();

	public class EffectData
	{
		public GameObject m_prefab = null!;
		public bool m_enabled;
		public int m_variant;
	}
}

public class Heightmap
{
	[Flags]
	public enum Biome { None = 0, Meadows = 1, Mountain = 4, BlackForest = 8, Plains = 16 }

	// The biome of each 64 m zone of the world, which the host lays out.
	public static readonly Dictionary<(int x, int z), Biome> s_zones = new();
	public static Biome FindBiome(Vector3 point) => s_zones.GetValueOrDefault((Mathf.FloorToInt(point.x / 64f), Mathf.FloorToInt(point.z / 64f)));
}

public class TreeBase : MonoBehaviour {}

// A ward: the points inside its radius are denied to a player it does not permit.
public class PrivateArea : MonoBehaviour
{
	public static readonly List<PrivateArea> m_allAreas = new();
	public float m_radius = 10f;
	public bool m_playerPermitted;

	/// <summary>
	/// flash and wardCheck are ignored. In the game, a denied check can make the ward flash.
	/// </summary>
	public static bool CheckAccess(Vector3 point, float radius = 0f, bool flash = true, bool wardCheck = false) =>
		!m_allAreas.Any(a => a && !a.m_playerPermitted && Vector3.Distance(a.transform.position, point) <= a.m_radius + radius);
}

public class Localization
{
	public static Localization instance { get; } = new();
	private readonly Dictionary<string, string> m_translations = new();
	public void AddWord(string key, string value) => m_translations[key] = value;
	public string Localize(string text) => Regex.Replace(text, @"\$(\w+)", m => m_translations.GetValueOrDefault(m.Groups[1].Value, m.Value));
}

public class Humanoid : MonoBehaviour {}

public interface Hoverable
{
	string GetHoverText();
	string GetHoverName();
}

public interface Interactable
{
	bool Interact(Humanoid user, bool hold, bool alt);
	bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public class EnvMan : MonoBehaviour
{
	public static EnvMan instance = null!;
	public string m_currentEnv = "Clear";
	public bool IsEnvironment(List<string> names) => names.Contains(m_currentEnv);
}

public static class Utils
{
	public enum IterativeSearchType { DepthFirst, BreadthFirst }

	public static Transform FindChild(Transform aParent, string aName, IterativeSearchType searchType)
	{
		foreach (Transform child in aParent)
		{
			if (child.name == aName) return child;
			if (FindChild(child, aName, searchType) is { } found) return found;
		}
		return null!;
	}
}
