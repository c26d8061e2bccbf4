// Stand-in for ServerSync, which syncs a mod's config with the game's server; there is no server here,
// so the entries are only accepted and stay as the local config file has them.
using BepInEx.Configuration;

namespace ServerSync
{
	public class ConfigSync(string name)
	{
		public string? DisplayName, CurrentVersion, MinimumRequiredVersion;
		public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry) => new();
		public void AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfig) {}
	}

	public class SyncedConfigEntry<T>
	{
		public bool SynchronizedConfig = true;
	}
}
