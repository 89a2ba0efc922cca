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
}
