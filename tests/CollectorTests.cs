/*
 * Drives placed collectors through the host's clock and checks the level stored in the ZDO, the
 * indicator objects, the hover text and the result of using it. Place rebuilds the world, sets the
 * weather and builds a collector, on a tree unless told otherwise. Each test uses its own x
 * because objects from earlier tests stay in the shared world. Every x except 70 lies in zone (0,
 * 0), Meadows.
 */
using UnityEngine;
using Xunit;
using Collector = FeatherCollector.FeatherCollector;

public class CollectorTests
{
	private static readonly Humanoid Player = new GameObject("Player").AddComponent<Humanoid>();

	internal static Collector Place(float x, float z = 5f, bool onTree = true, string weather = "Clear")
	{
		World.Create();
		EnvMan.instance.m_currentEnv = weather;
		return World.Place(new Vector3(x, 0f, z), onTree);
	}

	private static int Level(Collector collector) => collector.m_nview.GetZDO().GetInt(ZDOVars.s_level, 0);
	private static string Hover(Collector collector) => collector.GetComponent<Hoverable>().GetHoverText();
	private static bool Use(Collector collector, bool hold = false) => collector.GetComponent<Interactable>().Interact(Player, hold, false);

	[Fact]
	public void OnATreeItFillsEachDurationUpToItsCapacity()
	{
		Collector collector = Place(5f);
		// Two full durations plus ten seconds of slack, which the test expects to yield exactly
		// level 2.
		World.Run(2 * collector.m_secPerUnit + 10);
		Assert.Equal(2, Level(collector));
		Assert.True(collector.m_enabledObject.activeSelf && collector.m_notEmpty.activeSelf && !collector.m_full.activeSelf);
		// Runs far past filling time: capacity × (duration + 5) seconds on top of the two units
		// already gained.
		World.Run(collector.m_maxFeather * (collector.m_secPerUnit + 5));
		Assert.Equal(collector.m_maxFeather, Level(collector));
		Assert.True(collector.m_full.activeSelf && !collector.m_half.activeSelf && !collector.m_enabledObject.activeSelf);
		Assert.Contains("( Full, 10 / 10 )", Hover(collector));
	}

	/// <summary>
	/// x = 70 gives floor(70 / 64) = 1, zone (1, 0), which World.Create sets to Mountain. Both 10
	/// and 15 stay in Meadows.
	/// </summary>
	[Theory]
	[InlineData(10f, true, "Rain", "Raining")]
	[InlineData(15f, false, "Clear", "Not connected to a tree")]
	[InlineData(70f, true, "Clear", "Wrong area")]
	public void ItGainsNothingInTheRainOffATreeOrInAnotherBiome(float x, bool onTree, string weather, string status)
	{
		Collector collector = Place(x, 5f, onTree, weather);
		World.Run(2 * collector.m_secPerUnit + 10);
		Assert.Equal(0, Level(collector));
		Assert.Equal($"Feather Collector\n( {status}, 0 / 10 ) ", Hover(collector));
		// Clearing the weather and running ten more seconds must still leave the level at 0.
		EnvMan.instance.m_currentEnv = "Clear";
		World.Run(10);
		Assert.Equal(0, Level(collector));
	}

	[Fact]
	public void HoverTextShowsNameStatusLevelTimeLeftAndUseHint()
	{
		Collector collector = Place(20f);
		World.Run(collector.m_secPerUnit + 10);
		Assert.Matches(@"^Feather Collector\n\( Collecting, 1 / 10 \) <color=orange>\( \d\d:\d\d \)</color>\n\[.*\] Take the feathers$", Hover(collector));
	}

	[Fact]
	public void UseDropsTheFeathersAroundItsOwnSpawnPointAndEmptiesIt()
	{
		Collector collector = Place(25f);
		// Using an empty collector is expected to return false.
		Assert.False(Use(collector));
		World.Run(2 * collector.m_secPerUnit + 10);
		// A held use is expected to fail even with feathers in store.
		Assert.False(Use(collector, hold: true));
		Assert.True(Use(collector));
		Assert.Equal(0, Level(collector));
		// The two stored units are expected to appear as two Feathers clones lying within 1 m of
		// the collector.
		Assert.Equal(2, ItemDrop.s_instances.Count(i => i.name == "Feathers(Clone)" && Vector3.Distance(i.transform.position, collector.transform.position) < 1f));
	}

	[Fact]
	public void InsideAWardThePlayerMayNotUseItIsDenied()
	{
		Collector collector = Place(40f, 40f);
		// A new ward has radius 10 and m_playerPermitted false, so PrivateArea.CheckAccess denies
		// every point around the collector.
		PrivateArea ward = new GameObject("guard_stone").AddComponent<PrivateArea>();
		ward.transform.localPosition = collector.transform.position;
		PrivateArea.m_allAreas.Add(ward);
		World.Run(2 * collector.m_secPerUnit + 10);
		Assert.Equal("Feather Collector\nYou have no access here", Hover(collector));
		// The test expects the hover text to show the denial while Use still returns true and the
		// level stays at 2.
		Assert.True(Use(collector));
		Assert.Equal(2, Level(collector));
	}
}
