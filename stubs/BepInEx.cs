// Stand-in for BepInEx, the mod loader: the plug-in base, paths and logging; its config part is a small
// working replacement that reads and writes the plug-in's .cfg file.
using System.ComponentModel;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin(string GUID, string Name, string Version) : Attribute
	{
		public string GUID { get; } = GUID;
	}

	public static class Paths
	{
		public static string ConfigPath { get; set; } = "";
	}

	public class BaseUnityPlugin : MonoBehaviour
	{
		public ConfigFile Config { get; }
		protected BaseUnityPlugin() => Config = new ConfigFile(Path.Combine(Paths.ConfigPath, GetType().GetCustomAttribute<BepInPlugin>()!.GUID + ".cfg"));
	}

	public static class ThreadingHelper
	{
		// No main-thread queue here: a watcher's events come on its own thread.
		public static ISynchronizeInvoke? SynchronizingObject => null;
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource(string sourceName)
	{
		private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{sourceName}] {data}");
		public void LogDebug(object data) => Log("Debug", data);
		public void LogInfo(object data) => Log("Info", data);
		public void LogWarning(object data) => Log("Warning", data);
		public void LogError(object data) => Log("Error", data);
	}

	public static class Logger
	{
		public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
	}
}

namespace BepInEx.Configuration
{
	// The entries of one .cfg file: "[Section]" lines, then "Key = Value" lines.
	public class ConfigFile(string configFilePath)
	{
		private readonly List<ConfigEntryBase> m_entries = new();

		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
		{
			ConfigEntry<T> entry = new(section, key, defaultValue, configDescription);
			m_entries.Add(entry);
			Reload();
			Save();
			return entry;
		}

		public void Reload()
		{
			Dictionary<string, string> values = new();
			string section = "";
			foreach (string line in File.Exists(configFilePath) ? File.ReadAllLines(configFilePath) : [])
			{
				if (line.StartsWith('[')) section = line.Trim('[', ']', ' ');
				else if (!line.StartsWith('#') && line.Split('=', 2) is [string key, string value]) values[section + "." + key.Trim()] = value.Trim();
			}
			foreach (ConfigEntryBase entry in m_entries)
				if (values.TryGetValue(entry.Section + "." + entry.Key, out string? text)) entry.SerializedValue = text;
		}

		/// <summary>
		/// Writes only "[Section]" headers and "Key = Value" lines. BepInEx also writes each
		/// entry's description, setting type and default value as # comment lines.
		/// </summary>
		public void Save() => File.WriteAllLines(configFilePath, m_entries.GroupBy(e => e.Section).SelectMany(section =>
			section.Select(e => e.Key + " = " + e.SerializedValue).Prepend("[" + section.Key + "]")));
	}

	public abstract class ConfigEntryBase(string section, string key, ConfigDescription description)
	{
		public string Section { get; } = section;
		public string Key { get; } = key;
		public ConfigDescription Description { get; } = description;
		public abstract string SerializedValue { get; set; }
	}

	public class ConfigEntry<T>(string section, string key, T defaultValue, ConfigDescription description) : ConfigEntryBase(section, key, description)
	{
		private static readonly TypeConverter s_converter = TypeDescriptor.GetConverter(typeof(T));
		private T m_value = defaultValue;
		public event EventHandler? SettingChanged;

		// A value out of the entry's acceptable range is clamped into it; SettingChanged is raised when the value changes.
		public T Value
		{
			get => m_value;
			// Setting a value here raises only this entry's SettingChanged. In BepInEx, a set also
			// saves the whole file while SaveOnConfigSet is on, which is its default.
			set
			{
				T clamped = (T)(Description.AcceptableValues?.Clamp(value!) ?? value!);
				if (Equals(clamped, m_value)) return;
				m_value = clamped;
				SettingChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public override string SerializedValue
		{
			get => s_converter.ConvertToInvariantString(m_value)!;
			set => Value = (T)s_converter.ConvertFromInvariantString(value)!;
		}
	}

	public class ConfigDescription(string description, AcceptableValueBase? acceptableValues = null, params object[] tags)
	{
		public string Description { get; } = description;
		public AcceptableValueBase? AcceptableValues { get; } = acceptableValues;
		public object[] Tags { get; } = tags;
	}

	public abstract class AcceptableValueBase
	{
		public abstract object Clamp(object value);
	}

	public class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase where T : IComparable
	{
		public override object Clamp(object value) => minValue.CompareTo(value) > 0 ? minValue : maxValue.CompareTo(value) < 0 ? maxValue : value;
	}
}
