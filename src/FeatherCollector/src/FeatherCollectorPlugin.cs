/*
 * Plugin entry point. It loads the embedded asset bundle with the collector prefab, adds the
 * FeatherCollector component if the prefab lacks one, binds two server-synced settings plus a lock
 * switch, applies every Harmony patch in the assembly, and watches the config file for edits. The
 * static fields it fills (bundle, prefab, settings and logger) are read by the setup, patch and
 * logging classes, so Awake must finish before those run. Reloading the file updates the
 * ConfigEntry values, and the Awake prefix patch forwards those to live collectors through
 * SettingChanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using FeatherCollector.Functions;
using HarmonyLib;
using ServerSync;
using UnityEngine;

namespace FeatherCollector
{
		[BepInPlugin(modGUID, modName, modVersion)]
		public class Plugin : BaseUnityPlugin
		{
			private static string configFileName = modGUID + ".cfg";
			private static string configFileFullPath = Paths.ConfigPath + Path.DirectorySeparatorChar + configFileName;

			public static readonly ManualLogSource FCLogger = BepInEx.Logging.Logger.CreateLogSource(modName);

		#region [Declarations]

		private const string modGUID	= "seltetor.FeatherCollector";
		public const string modName		= "FeatherCollector";
		public const string modAuthor	= "seltetor";
		public const string modVersion	= "1.1.1";
		public const string modLink	= "https://valheim.thunderstore.io/package/seltetor/FeatherCollector/";

		private static readonly Harmony _harmony = new Harmony(modGUID);
		/// <summary>
		/// Setting the minimum to the current version makes ServerSync require peers on this
		/// build's version.
		/// </summary>
		private static readonly ConfigSync _configSync = new(modGUID) { DisplayName = modName, CurrentVersion = modVersion, MinimumRequiredVersion = modVersion };

		private static ConfigEntry<Functions.Toggle>? _serverConfigLocked;

		public static ConfigEntry<float> _secPerUnit = null!;
		public static ConfigEntry<int> _maxFeather = null!;

		public static AssetBundle _featherBundle = null!;
		public static GameObject _featherCollector = null!;

		private FileSystemWatcher _configFileWatcher = null!;

		#endregion

		#region [Config]

		/// <summary>
		/// Binds a setting, marks its description with its sync status and registers it with
		/// ServerSync; passing false keeps the value client-local while it stays registered.
		/// </summary>
		private ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description, bool synchronizedConfig = true)
		{
			ConfigDescription extendedDescription =
				new(
					description.Description +
					(synchronizedConfig ? " [Synced with Server]" : " [Not Synced with Server]"),
					description.AcceptableValues, description.Tags);
			ConfigEntry<T> configEntry = Config.Bind(group, name, value, extendedDescription);

			SyncedConfigEntry<T> syncedConfigEntry = _configSync.AddConfigEntry(configEntry);
			syncedConfigEntry.SynchronizedConfig = synchronizedConfig;

			return configEntry;
		}

		#endregion

		#region [Update Config]

		private void ConfigWatcher()
		{
			// Watches only this plugin's own file name inside the config folder.
			FileSystemWatcher filewatcher = new FileSystemWatcher(Paths.ConfigPath, configFileName);
			filewatcher.Changed += OnConfigChanged;
			filewatcher.Created += OnConfigChanged;
			filewatcher.Renamed += OnConfigChanged;
			filewatcher.IncludeSubdirectories = true;
			// Raises the events through BepInEx's synchronizing object, so Config.Reload does not
			// run on a watcher thread.
			filewatcher.SynchronizingObject = ThreadingHelper.SynchronizingObject;
			filewatcher.EnableRaisingEvents = true;
			_configFileWatcher = filewatcher;
		}

		private void OnConfigChanged(object _, FileSystemEventArgs _2)
		{
			// Ignores events for a file that has been deleted or moved away.
			if (!File.Exists(configFileFullPath)) return;
			// A malformed file only produces log errors rather than an exception from the event
			// handler.
			try
			{
				Logging.LogDebug("OnConfigChanged called..");
				Config.Reload();
			} catch
			{
				Logging.LogError($"There was an issue loading your {configFileName}");
				Logging.LogError("Please check your config entries for spelling and format!");
			}
		}

		#endregion

		#region [Loading]
		
		public void Awake()
{
	LocalizationManager.Localizer.Load();
	
	_featherBundle = GetAssetBundleFromResources("featherbundle");
	_featherCollector = _featherBundle.LoadAsset<GameObject>("BFC_FeatherCollector");

	// The component is added only when the bundled prefab lacks it, so it is never duplicated.
	if (!_featherCollector.GetComponent<FeatherCollector>())
		_featherCollector.AddComponent<FeatherCollector>();

	// The shader swap runs on the prefab before any instance is cloned from it.
	SwapShader.Init(_featherCollector);

	// The lock entry is also registered as the locking entry, so ServerSync uses it to decide
	// whether clients may change synced values.
	_serverConfigLocked = config("1- ServerSync", "Lock Configuration", Functions.Toggle.On, new ConfigDescription("If On, the configuration is locked and can be changed by server admins only."));
	_configSync.AddLockingConfigEntry(_serverConfigLocked);

	// The ranges limit values to 30–300 seconds per feather and a capacity of 1–50.
	_secPerUnit		= config("2- General", "Duration", 60f, new ConfigDescription("How long does the collector would take to collect feathers from birds that alight on trees, in seconds.", new AcceptableValueRange<float>(30, 300)));
	_maxFeather		= config("2- General", "Max Capacity", 10, new ConfigDescription("Maximum capacity.", new AcceptableValueRange<int>(1, 50)));

	Assembly assembly = Assembly.GetExecutingAssembly();
	// Patching comes after the settings are bound because the patches read _secPerUnit and
	// _maxFeather.
	_harmony.PatchAll(assembly);

	ConfigWatcher();
}
		private void OnDestroy()
		{
			Config.Save();
		}
		
		private static AssetBundle GetAssetBundleFromResources(string filename)
		{
			Assembly execAssembly = Assembly.GetExecutingAssembly();
			// Single throws unless exactly one embedded resource name ends with the given file
			// name.
			string? resourceName = execAssembly?.GetManifestResourceNames().Single(str => str.EndsWith(filename));

			using Stream? stream = execAssembly?.GetManifestResourceStream(resourceName);

			return AssetBundle.LoadFromStream(stream);
		}

		#endregion

	}
}
