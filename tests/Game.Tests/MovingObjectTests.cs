/*
 * Plays world 4's levels 2 to 4 with PowerTests.Play and presses keys through PowerTests.Hold. The
 * tests check a platform that carries the player over spikes, a teleport pad that moves the player
 * to its pair, and a saw that runs along the floor and kills on contact.
 */
using UnityEngine;
using Xunit;

/// <summary>The level objects that move: platforms, teleports, saws.</summary>
public class MovingObjectTests
{
	[Fact]
	public void ThePlatformTakesThePlayerOnFromTheEdgeAndCarriesItOverTheSpikes()
	{
		GridWorld world = PowerTests.Play(4, 2, Gadget.None);
		ControlPlayer player = world.m_playerInstance;
		ControlPlat plat = world.m_platInstances[0];

		PowerTests.Hold(KeyCode.RightArrow, 10, 0);
		// The player first snaps to the platform, then rides it until the platform is past x 0.5,
		// staying within 0.2 of its x.
		Assert.True(Player.RunUntil(() => player.IsSnappedToObject(), 200));
		Assert.True(Player.RunUntil(() => plat.transform.position.x > 0.5f, 200));

		Assert.True(Mathf.Abs(plat.transform.position.x - player.transform.position.x) < 0.2f);
		Assert.False(player.m_isDead);
	}

	[Fact]
	public void ATeleportSendsThePlayerToItsPairOnce()
	{
		GridWorld world = PowerTests.Play(4, 3, Gadget.None);

		PowerTests.Hold(KeyCode.DownArrow, 2, 120);

		// on the other side of the wall, the pad's pair, and it stays there
		Assert.True(Vector3.Distance(new Vector3(1f, -1f, 0f), world.m_playerInstance.transform.position) < 0.1f);
		Assert.True(world.m_playerInstance.gameObject.activeSelf);
	}

	[Fact]
	public void TheSawRunsAlongTheFloorAndKillsThePlayerWhoWalksIntoIt()
	{
		GridWorld world = PowerTests.Play(4, 4, Gadget.None);
		var saw = world.m_entitiesRoot.GetComponentInChildren<ControlTrapSaw>();
		Vector3 start = saw.transform.position;
		// The saw starts at y -1.5, to two decimals, and has moved right after 60 frames.
		Assert.Equal(-1.5f, start.y, 2);

		Player.RunUntil(() => false, 60);
		Assert.True(saw.transform.position.x > start.x);

		// Walking right into it kills the player, and the recorded death mode is TrapSaw.
		PowerTests.Hold(KeyCode.RightArrow, 60, 0);
		Assert.True(world.m_isPlayerDie);
		Assert.Equal(DieMode.TrapSaw, world.m_lastPlayerDeathMode);
	}
}
