using FeatherCollector;
using UnityEngine;
using Xunit;
using Collector = FeatherCollector.FeatherCollector;

public class ConfigTests
{
	private static Collector Place(float x)
	{
		World.Create();
		return World.Place(new Vector3(x, 0f, 30f));
	}

	// Edits Duration in the file, then waits for the watcher's reload to reach the collector.
	private static void EditDuration(Collector collector, string value, float expected)
	{
		File.WriteAllLines(World.ConfigFile, File.ReadAllLines(World.ConfigFile).Select(line => line.StartsWith("Duration") ? "Duration = " + value : line));
		for (int i = 0; i < 100 && collector.m_secPerUnit != expected; i++) Thread.Sleep(50);
		Assert.Equal(expected, collector.m_secPerUnit);
	}

	[Fact]
	public void AnEditOfTheFileReachesAPlacedCollectorAlsoAfterAGarbageCollection()
	{
		Collector collector = Place(30f);
		EditDuration(collector, "120", 120f);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		EditDuration(collector, "90", 90f);
	}

	[Fact]
	public void AValueOutOfRangeIsClampedIntoIt() => EditDuration(Place(35f), "5", 30f);

	[Fact]
	public void QuittingSavesTheCurrentValues()
	{
		Place(40f);
		Plugin._secPerUnit.Value = 45f;
		UnityEngine.Object.Destroy(World.Mod.gameObject);
		Assert.Contains("Duration = 45", File.ReadAllLines(World.ConfigFile));
	}
}
