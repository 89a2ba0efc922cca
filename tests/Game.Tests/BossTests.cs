using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The boss of each world from 2 to 8, fought in the world's last level with the keys until it dies; its
/// star, its points and the level's exit, which leads to the world's cutscene.</summary>
public class BossTests
{
	GridWorld m_world;
	ControlBoss m_boss;

	ControlPlayer Player { get { return m_world.m_playerInstance; } }
	float X { get { return Player ? Player.transform.position.x : 0f; } }

	/// <summary>Starts the level with the suit; the boss is the level's entity, not in its fight yet.</summary>
	ControlBoss Start(int world, Gadget suit)
	{
		m_world = PowerTests.Play(world, 8, suit);
		// the boss's same draws each run: the scripted player does not adapt to its random choices
		UnityEngine.Random.seed = 1;
		m_boss = m_world.m_bossFight;
		Assert.NotNull(m_boss);
		return m_boss;
	}

	// frames run as fast as they go: nothing here waits for a web answer
	static bool Run(Func<bool> until, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Engine.Frame();
			if (until()) return true;
		}
		return false;
	}

	static void Hold(KeyCode key, int frames)
	{
		Input.Press(key);
		Run(() => false, frames);
		Input.Release(key);
	}

	/// <summary>Walks until the player is near x, again if it ran past.</summary>
	void WalkTo(float x)
	{
		for (int tries = 0; tries < 3 && Player && Mathf.Abs(X - x) >= 0.3f; tries++)
		{
			float dir = Mathf.Sign(x - X);
			KeyCode key = dir > 0f ? KeyCode.RightArrow : KeyCode.LeftArrow;
			Input.Press(key);
			Run(() => !Player || (x - X) * dir < 0.3f, 300);
			Input.Release(key);
			Run(() => false, 20);
		}
	}

	/// <summary>Walks on until the player has left the ledge.</summary>
	void WalkOff(KeyCode key)
	{
		Input.Press(key);
		Run(() => !Player.m_onGround, 120);
		Input.Release(key);
	}

	/// <summary>Shoots (the arrow) once a half second, at most that many times, until the boss is dead; the player lives.</summary>
	void Shoot(int shots)
	{
		for (int shot = 0; m_boss && m_boss.m_curEnergy > 0 && shot < shots; shot++)
		{
			Hold(KeyCode.UpArrow, 3);
			Run(() => !m_boss, 27);
			Assert.False(Player.m_isDead);
		}
	}

	bool Landed() { return Player && Player.m_onGround; }

	/// <summary>One hit: the energy is one less afterwards, and the bar shows it.</summary>
	void Hit(Action move, Func<bool> hitting, int frames)
	{
		int energy = m_boss.m_curEnergy;
		move();
		Assert.True(Run(() => m_boss.m_curEnergy < energy || hitting() == false, frames));
		Assert.Equal(energy - 1, m_boss.m_curEnergy);
		var bar = m_world.m_userInterface.GetComponent<UIManagerInGame>().m_bossTab;
		Run(() => false, 1);
		Assert.True(m_world.m_bossFightWon || bar.hitPoints == m_boss.m_curEnergy);
	}

	/// <summary>The fight is on: the name and the full bar in the boss panel.</summary>
	void Fighting(int world)
	{
		Assert.True(Run(() => m_world.m_inBossFight, 120));
		var ui = m_world.m_userInterface.GetComponent<UIManagerInGame>();
		Run(() => false, 2);
		Assert.True(ui.m_bossTab.gameObject.activeInHierarchy);
		Assert.Equal("Boss_world_" + world, ui.m_bossTab.bossName);
		Assert.Equal(1f, ui.m_bossTab.m_hitPointsBar.fillAmount);
	}

	/// <summary>The boss is beaten: its points and star; the exit ends the level, and after the results the world's
	/// cutscene plays.</summary>
	void Won(int world, float exitX, bool jump = false)
	{
		Assert.True(Run(() => m_world.m_bossFightWon, 600));
		Assert.Equal(0, m_boss ? m_boss.m_curEnergy : 0);
		// the points of all but the last boss, which gives the star alone
		Assert.True(world == 8 || GridWorld.m_pointsCounter >= 1000 * world);
		// its star, there or taken already
		Assert.True(Run(() => GridWorld.m_starsTotal == 1 && (GridWorld.m_starsTakenCount == 1 || UnityEngine.Object.FindObjectsOfType<ControlBonusStar>().Any()), 60));
		var ui = m_world.m_userInterface.GetComponent<UIManagerInGame>();
		Assert.True(Run(() => Landed() && m_world.m_cutsceneState == CutsceneState.None, 600));
		WalkTo(exitX);
		if (jump) Hold(KeyCode.UpArrow, 2);
		Assert.True(Run(() => ui.m_state == InGameState.EndOfLevelHighScore, 1200));
		ui.SendMessage("ButtonNext");
		Assert.True(Run(() => Application.loadedLevel == g_Globals.m_cutsceneBase + world - 1, 300));
	}

	[Fact]
	public void TheExitBeforeTheWinDoesNotEndTheLevel()
	{
		Start(3, Gadget.None);
		// through the hole in the ledge and on along the room to the exit
		WalkTo(3f);
		GridPos at = new GridPos(Player.transform.position);
		Assert.Equal(15, g_AllLevels.GetSelLevel().GetEntitiesLayer().GetTile(at.x, at.y));
		Run(() => false, 120);
		Assert.False(m_world.m_endOfLevelActivated);
		Assert.Equal(m_boss.m_maxEnergy, m_boss.m_curEnergy);
	}

	[Fact]
	public void World2TheBossThatRestsAfterItsAntlersIsStompedFromTheLedge()
	{
		var boss = (ControlBossW2)Start(2, Gadget.None);
		WalkTo(-2f);
		Fighting(2);
		while (boss && boss.m_curEnergy > 0)
		{
			// weak in the middle of the row, under the hole in the ledge
			Assert.True(Run(() => m_world.m_cutsceneState == CutsceneState.None && boss.m_vulnerableFX[0].isPlaying && Mathf.Abs(boss.transform.position.x) < 0.1f && Landed(), 3000));
			// in through the hole from the side, and on the same way after the throw against the ceiling
			KeyCode on = X < 0f ? KeyCode.RightArrow : KeyCode.LeftArrow;
			Hit(() => WalkTo(0f), () => boss.m_vulnerableFX[0].isPlaying, 120);
			Hold(on, 20);
			Assert.True(Run(Landed, 300));
			Assert.True(!boss || Player.transform.position.y > -3f);
		}
		Won(2, 3f);
	}

	[Fact]
	public void World3TheTentacleThatRisesUnderThePlayerIsLandedOn()
	{
		var boss = (ControlBossW3)Start(3, Gadget.None);
		WalkTo(-2f);
		Fighting(3);
		// down through the hole into the room, over the middle tentacle
		WalkTo(0f);
		Tentacle middle = boss.m_tentacles.Single(t => t.m_tentacle.name == "TentacleD");
		while (boss && boss.m_curEnergy > 0)
		{
			// its warning: the player jumps, and comes down on it once it is up
			if (Run(() => middle.m_state == TentacleState.Waiting && Landed(), 120))
			{
				Run(() => false, 30);
				Hold(KeyCode.UpArrow, 2);
				if (Run(() => !boss || boss.m_curEnergy == 0 || middle.m_state == TentacleState.BossHit, 90)) continue;
			}
			// the player stood on it already: off its watch and back
			else Hold(KeyCode.UpArrow, 2);
			Run(Landed, 90);
		}
		Won(3, 3f);
	}

	[Fact]
	public void World4TheSnakeIsShotFromTheNicheItCannotEnter()
	{
		Assert.IsType<ControlBossW4>(Start(4, Gadget.Arrow));
		// down the shaft under the start into the niche in the room's wall, facing the room
		Assert.True(Run(() => Landed() && Player.transform.position.y < -3.5f, 200));
		Fighting(4);
		Shoot(200);
		Won(4, 2f);
	}

	[Fact]
	public void World5TheHeadThatComesOutOfTheFloorIsShot()
	{
		Assert.IsType<ControlBossW5>(Start(5, Gadget.Arrow));
		WalkTo(-2f);
		Fighting(5);
		Shoot(300);
		Won(5, 3f);
	}

	[Fact]
	public void World6TheButtonsInTheOrderShownOpenTheHeadToBeStomped()
	{
		var boss = (ControlBossW6)Start(6, Gadget.None);
		// the start is over the fight's start
		Fighting(6);
		while (boss && boss.m_curEnergy > 0)
		{
			// the colours as the signals light them, one after the other
			Assert.True(Run(() => boss.m_bossState == ControlBossW6.BossState.ShowSequence, 1200));
			var colours = new System.Collections.Generic.List<int>();
			int lit = -1;
			Assert.True(Run(() =>
			{
				int on = Array.FindIndex(boss.m_signals, s => s.gameObject.activeSelf);
				if (on >= 0 && on != lit) colours.Add(on);
				lit = on;
				return boss.m_bossState == ControlBossW6.BossState.WaitForPlayer;
			}, 1200));
			Assert.Equal(2 + 4 - boss.m_curEnergy, colours.Count);
			// a jump at each button over the floor, in that order
			foreach (int colour in colours)
			{
				// once its doors are down in the floor again
				Assert.True(Run(() => boss.m_bossState == ControlBossW6.BossState.WaitForPlayer && boss.m_attackDoors.All(d => d.transform.position.y < boss.transform.position.y - 2.9f), 600));
				WalkTo(colour * 2 - 3);
				Hold(KeyCode.UpArrow, 2);
				Assert.True(Run(() => boss.m_bossState != ControlBossW6.BossState.WaitForPlayer, 60));
				Assert.NotEqual(ControlBossW6.BossState.Attack, boss.m_bossState);
				Run(Landed, 120);
			}
			// its head comes up once the doors are down again: the player keeps off the columns beside it while it
			// rises, and jumps onto it once it is up
			Assert.True(Run(() => boss.m_bossState == ControlBossW6.BossState.ShowHead, 600));
			float down = boss.m_head.position.y;
			if (Mathf.Abs(X) < 1.5f) WalkTo(X < 0f ? -2f : 2f);
			Assert.True(Run(() => boss.m_head.position.y > down + 1.25f, 600));
			Hit(() => { WalkTo(0f); Hold(KeyCode.UpArrow, 2); }, () => boss.m_bossState == ControlBossW6.BossState.ShowHead, 600);
		}
		// no door and no rising head caught the player on the way
		Assert.Equal(DieMode.Null, m_world.m_lastPlayerDeathMode);
		// the exit up over the fight's start
		Won(6, -2f, jump: true);
	}

	[Fact]
	public void World7TheHeadThatRisesOutOfTheLavaIsStompedFromOverTheFireballs()
	{
		var boss = (ControlBossW7)Start(7, Gadget.Wings);
		WalkTo(-2f);
		Fighting(7);
		while (boss && boss.m_curEnergy > 0)
		{
			// up under the roof of the gallery, out of the fireballs' reach, until the head rests with no fireball by it
			Assert.True(Run(() => m_world.m_cutsceneState == CutsceneState.None, 1200));
			Hold(KeyCode.UpArrow, 30);
			Assert.True(Run(() => boss.m_bossState == ControlBossW7.BossState.Waiting && !UnityEngine.Object.FindObjectsOfType<ControlBossW7Fireball>().Any(f => Mathf.Abs(f.transform.position.x) < 1.5f), 6000));
			WalkTo(0f);
			Hit(() => Hold(KeyCode.DownArrow, 30), () => boss.m_bossState == ControlBossW7.BossState.Waiting, 120);
		}
		Assert.Equal(DieMode.Null, m_world.m_lastPlayerDeathMode);
		Won(7, 2f);
	}

	[Fact]
	public void World7AFireballReachesThePlayerStandingInTheGallery()
	{
		Start(7, Gadget.Arrow);
		WalkTo(-2f);
		Fighting(7);
		WalkTo(-3f);
		Assert.True(Run(() => !Player || Player.m_isDead, 1200));
		Assert.Equal(DieMode.Fire, m_world.m_lastPlayerDeathMode);
	}

	[Fact]
	public void World8ASecondPartShotFliesFromTheEyeAndKillsThePlayerInItsWay()
	{
		var boss = (ControlBossW8Main)Start(8, Gadget.None);
		var part2 = (ControlBossW8Part2)boss.m_behaviors[1];
		WalkTo(-2f);
		Fighting(8);
		// the first part's two hits: its floor breaks, the player falls through the roof's opening into the second part
		Assert.True(Run(() => m_world.m_cutsceneState == CutsceneState.None, 1200));
		boss.OnCheatCodeKB();
		Run(() => false, 120);
		boss.OnCheatCodeKB();
		WalkTo(-3f);
		Assert.True(Run(() => part2.m_currentState == ControlBossW8Part2.PartState.Throw, 1200));
		// the player stands still where it landed
		Assert.True(Run(() => !Player || Player.m_isDead, 1200));
		Assert.Equal(DieMode.Shot, m_world.m_lastPlayerDeathMode);
	}

	[Fact]
	public void World8TheEyeIsStompedInTheFirstAndThirdPartsAsTheFloorsBreak()
	{
		var boss = (ControlBossW8Main)Start(8, Gadget.None);
		var part1 = (ControlBossW8Part1)boss.m_behaviors[0];
		var part2 = (ControlBossW8Part2)boss.m_behaviors[1];
		var part3 = (ControlBossW8Part3)boss.m_behaviors[2];
		WalkTo(-2f);
		Fighting(8);

		// the first part: under the roof while the rocks fall, a jump beside the eye while the rocks rest
		while (boss.m_currentPart == 0)
		{
			Assert.True(Run(() => boss.m_currentPart != 0 || part1.m_currentState == ControlBossW8Part1.PartState.WaitHit && boss.m_isVulnerable, 3000));
			if (boss.m_currentPart != 0) break;
			// the last rocks still fall: once they all lie still
			int still = 0;
			Assert.True(Run(() => (still = part1.m_rocks.All(r => !r.m_alive || r.m_move == TileMove.None) ? still + 1 : 0) > 40, 600));
			Hit(() => { WalkTo(0f); Hold(KeyCode.UpArrow, 2); }, () => part1.m_currentState == ControlBossW8Part1.PartState.WaitHit, 300);
			Assert.True(Run(Landed, 300));
			WalkTo(-3f);
		}
		// its floor breaks: down through the opening over the roof into the second part, its start
		Assert.True(Run(() => part2.m_currentState == ControlBossW8Part2.PartState.Throw && m_world.m_cutsceneState == CutsceneState.None, 600));

		// the second part, whose shots fly at the player (World8ASecondPartShotFliesFromTheEyeAndKillsThePlayerInItsWay):
		// its two hits are the cheat's, once its intro is over
		boss.OnCheatCodeKB();
		Run(() => false, 1);
		boss.OnCheatCodeKB();
		Assert.Equal(2, boss.m_curEnergy);
		// its floor breaks: down onto the ledge on the way to the third part, and off it
		Input.Press(KeyCode.LeftArrow);
		Run(() => X < -1.8f, 120);
		Input.Release(KeyCode.LeftArrow);
		Assert.True(Run(() => Landed() && Player.transform.position.y < -60f, 600));
		Run(() => false, 20);
		WalkOff(KeyCode.RightArrow);

		// the third part: beside the pit while the eye chases in it; once it stops in the way up, a jump beside it
		Assert.True(Run(() => Landed() && Player.transform.position.y < -70f, 600));
		// the second part is over: its eye neither sweeps nor fires again
		Assert.Equal(ControlBossW8Part2.PartState.Null, part2.m_currentState);
		while (boss.m_curEnergy > 0)
		{
			Assert.True(Run(() => part3.m_currentState == ControlBossW8Part3.PartState.WaitHit, 3000));
			Hit(() => Hold(KeyCode.UpArrow, 2), () => part3.m_currentState == ControlBossW8Part3.PartState.WaitHit, 300);
			Assert.True(Run(Landed, 300));
		}
		// the last floor breaks, the star waits at the bottom by the exit
		Won(8, 0f);
	}
}
