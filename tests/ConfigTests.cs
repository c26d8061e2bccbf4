/*
 * Edits the config file on disk and checks three things: a placed collector's duration follows the
 * edit, a value below the range is clamped, and destroying the plug-in writes the current values
 * back. EditDuration rewrites only the line starting with "Duration" and polls through
 * World.WaitFor, since the reload comes on the watcher's thread.
 */
using FeatherCollector;
using Xunit;
using Collector = FeatherCollector.FeatherCollector;

public class ConfigTests
{
	// Edits Duration in the file, then waits for the watcher's reload to reach the collector.
	private static void EditDuration(Collector collector, string value, float expected)
	{
		File.WriteAllLines(World.ConfigFile, File.ReadAllLines(World.ConfigFile).Select(line => line.StartsWith("Duration") ? "Duration = " + value : line));
		World.WaitFor(() => collector.m_secPerUnit == expected);
		Assert.Equal(expected, collector.m_secPerUnit);
	}

	[Fact]
	public void AnEditOfTheFileReachesAPlacedCollectorAlsoAfterAGarbageCollection()
	{
		Collector collector = CollectorTests.Place(30f, 30f);
		EditDuration(collector, "120", 120f);
		// A full collection between the two edits checks that the second reload still reaches the
		// collector.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		EditDuration(collector, "90", 90f);
	}

	[Fact]
	public void AValueOutOfRangeIsClampedIntoIt() => EditDuration(CollectorTests.Place(35f, 30f), "5", 30f);

	[Fact]
	public void QuittingSavesTheCurrentValues()
	{
		CollectorTests.Place(40f, 30f);
		Plugin._secPerUnit.Value = 45f;
		UnityEngine.Object.Destroy(World.Mod.gameObject);
		Assert.Contains("Duration = 45", File.ReadAllLines(World.ConfigFile));
	}
}
