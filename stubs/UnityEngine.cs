// Stand-in for the Unity engine, which can't be had here: a plain object model with only the members
// the mod and its host call. Time.Step is the engine's loop.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; } = "";

		public static implicit operator bool(Object? o) => o is not null && !o.destroyed;
		public static bool operator ==(Object? a, Object? b) => ReferenceEquals(a, b) || !a && !b;
		public static bool operator !=(Object? a, Object? b) => !(a == b);

		// Clones the object with its children and components, points the clone's references at its own parts, then wakes it.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			Dictionary<object, object> map = new();
			GameObject clone = Copy(original as GameObject ?? (original as Component)!.gameObject, null, map);
			clone.name += "(Clone)";
			clone.transform.localPosition = position;
			foreach ((object from, object to) in map)
			{
				if (from is not Component || from is Transform) continue;
				foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					object? value = field.GetValue(from);
					field.SetValue(to, value != null && map.TryGetValue(value, out object? own) ? own : value);
				}
			}
			clone.Send("Awake");
			return (T)map[original];
		}

		private static GameObject Copy(GameObject original, Transform? parent, Dictionary<object, object> map)
		{
			GameObject copy = new(original.name) { activeSelf = original.activeSelf };
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.SetParent(parent);
			copy.transform.localPosition = original.transform.localPosition;
			foreach (Component component in original.components) map[component] = copy.AddComponent(component.GetType());
			foreach (Transform child in original.transform) Copy(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>
		/// Marks the object, its children and all their components destroyed at once, and accepts
		/// only a GameObject. Unity defers destruction to the end of the frame and can also destroy
		/// a single component.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject gameObject = (GameObject)obj;
			gameObject.Send("OnDestroy");
			foreach (Object part in gameObject.Tree().SelectMany(g => g.components.Append<Object>(g))) part.destroyed = true;
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> s_all = new();
		internal readonly List<Component> components = new();
		public readonly Transform transform = new();
		public bool activeSelf { get; internal set; } = true;

		public GameObject(string name = "")
		{
			this.name = name;
			transform.gameObject = this;
			s_all.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		internal Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type)!;
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault()!;
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault()!;
		public T GetComponentInParent<T>() => GetComponent<T>() ?? (transform.parent ? transform.parent!.gameObject.GetComponentInParent<T>() : default!);
		/// <summary>
		/// includeInactive is ignored, so inactive objects are always searched. Unity skips them
		/// unless the flag is true.
		/// </summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();
		internal IEnumerable<GameObject> Tree() => transform.Cast<Transform>().SelectMany(t => t.gameObject.Tree()).Prepend(this);

		// Calls the named method on every component of the object and its children, as Unity calls Awake and OnDestroy.
		internal void Send(string method)
		{
			foreach (Component c in GetComponentsInChildren<Component>())
				c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(c, null);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject = null!;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Transform : Component, IEnumerable
	{
		private readonly List<Transform> children = new();
		public Transform? parent { get; private set; }
		public Vector3 localPosition;
		public Vector3 position => parent ? parent!.position + localPosition : localPosition;

		/// <summary>
		/// Adds the child to the new parent's list without removing it from the old parent's list,
		/// unlike Unity, which moves it.
		/// </summary>
		public void SetParent(Transform? p) => (parent = p)?.children.Add(this);

		public IEnumerator GetEnumerator() => children.GetEnumerator();
	}

	public class MonoBehaviour : Component
	{
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Time.s_invokes.Add((this, methodName, repeatRate, Time.time + time));
	}

	public static class Time
	{
		public static float time;
		internal static readonly List<(MonoBehaviour who, string method, float rate, float due)> s_invokes = new();

		// The engine's loop: advances the clock and runs the invokes that fall due.
		public static void Step(float seconds)
		{
			time += seconds;
			for (int i = 0; i < s_invokes.Count; i++)
			{
				(MonoBehaviour who, string method, float rate, float due) = s_invokes[i];
				if (!who) s_invokes.RemoveAt(i--);
				else if (due <= time)
				{
					s_invokes[i] = (who, method, rate, due + rate);
					// Only public methods are found here, and a missing one throws. Unity's
					// InvokeRepeating also reaches non-public methods.
					who.GetType().GetMethod(method)!.Invoke(who, null);
				}
			}
		}
	}

	public class Collider : Component {}

	public class Renderer : Component
	{
		public Material[] sharedMaterials = [];
	}

	public class Material : Object
	{
		public Shader shader = null!;
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_game = new();
		/// <summary>
		/// An unknown name creates and caches a new shader. Unity's Shader.Find returns null for
		/// it.
		/// </summary>
		public static Shader Find(string name) => s_game.TryGetValue(name, out Shader? shader) ? shader : s_game[name] = new Shader { name = name };
	}

	// Reads the placeholder bundle: one object a line, its path of names then its component types.
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, GameObject> objects = new();

		public static AssetBundle LoadFromStream(Stream stream)
		{
			AssetBundle bundle = new();
			foreach (string line in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				string[] words = line.Split(' ');
				int slash = words[0].LastIndexOf('/');
				GameObject gameObject = bundle.objects[words[0]] = new GameObject(words[0][(slash + 1)..]);
				if (slash > 0) gameObject.transform.SetParent(bundle.objects[words[0][..slash]].transform);
				foreach (string type in words.Skip(1)) gameObject.AddComponent(typeof(AssetBundle).Assembly.GetType(type, true)!);
			}
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object => (objects.GetValueOrDefault(name) as T)!;
	}

	public static class Physics
	{
		// The colliders of the world's objects whose position lies within the radius.
		public static Collider[] OverlapSphere(Vector3 position, float radius) => GameObject.s_all.Where(g => g)
			.SelectMany(g => g.components.OfType<Collider>()).Where(c => Vector3.Distance(c.transform.position, position) <= radius).ToArray();
	}

	public static class Random
	{
		private static readonly System.Random s_random = new();
		public static float Range(float min, float max) => min + (float)s_random.NextDouble() * (max - min);
		// A point of the square that the unit circle holds.
		public static Vector2 insideUnitCircle => new Vector2(Range(-1f, 1f), Range(-1f, 1f)) * MathF.Sqrt(0.5f);
	}

	public record struct Vector2(float x, float y)
	{
		public static Vector2 operator *(Vector2 v, float f) => new(v.x * f, v.y * f);
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static float Distance(Vector3 a, Vector3 b) => System.Numerics.Vector3.Distance(new(a.x, a.y, a.z), new(b.x, b.y, b.z));
	}

	public struct Quaternion
	{
		public static Quaternion identity => default;
	}

	public static class Mathf
	{
		public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
	}

	public class HeaderAttribute(string header) : Attribute {}
}

namespace UnityEngine.SceneManagement
{
	public record struct Scene(string name);

	public static class SceneManager
	{
		private static Scene s_active;
		public static Scene GetActiveScene() => s_active;
		public static void LoadScene(string sceneName) => s_active.name = sceneName;
	}
}
