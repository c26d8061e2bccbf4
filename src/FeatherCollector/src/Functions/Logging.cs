/*
 * Thin wrappers that send messages to the plugin's shared BepInEx log source, so callers need no
 * reference to the plugin.
 */
namespace FeatherCollector.Functions;

public static class Logging
{
	public static void LogDebug(string debug) => Plugin.FCLogger.LogDebug(debug);
	public static void LogInfo(string info) => Plugin.FCLogger.LogInfo(info);
	public static void LogWarning(string warning) => Plugin.FCLogger.LogWarning(warning);
	public static void LogError(string error) => Plugin.FCLogger.LogError(error);
}
