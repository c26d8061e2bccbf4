// Small working replacement for LocalizationManager: Load() reads the calling plug-in's embedded English.yml
// (key: text) and adds its words to the game's Localization.
using System.Reflection;
using System.Runtime.CompilerServices;
using YamlDotNet.Serialization;

namespace LocalizationManager
{
	public static class Localizer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Load()
		{
			Assembly plugin = Assembly.GetCallingAssembly();
			using StreamReader reader = new(plugin.GetManifestResourceStream(plugin.GetManifestResourceNames().Single(n => n.EndsWith("English.yml")))!);
			// Only English loads, whatever the game's language.
			foreach ((string key, string text) in new Deserializer().Deserialize<Dictionary<string, string>>(reader)) Localization.instance.AddWord(key, text);
		}
	}
}
