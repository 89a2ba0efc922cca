/*
 * Checks that the boot scene's time manager gets a server time within five seconds of the local
 * clock, and that the game's time strings keep whole seconds.
 */
using System;
using Xunit;

public class ServerTimeTests
{
	[Fact]
	public void TheTimeManagerOfTheBootSceneTakesTheTimeFromTheServer()
	{
		Player.Start();

		Assert.True(Player.RunUntil(() => SystemTimeManager.Instance.hasServerDateTime()));
		Assert.InRange((SystemTimeManager.Instance.GetCurrentTime() - DateTime.Now).TotalSeconds, -5, 5);
	}

	[Fact]
	public void ATimeWrittenByTheGameIsReadBackToTheSecond()
	{
		var time = new DateTime(2026, 12, 13, 21, 39, 47);

		Assert.Equal(time, SystemTimeManager.StringToDateTime(SystemTimeManager.DateTimeToString(time)));
	}
}
