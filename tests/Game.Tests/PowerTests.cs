/*
 * Drives whole story levels frame by frame to check each suit's power, the water and the moving
 * level objects. Play starts the game, waits for the main menu, selects the world and level
 * through the same globals the map uses, and sets the suit in both SuitChoosePanel.suitIndex and
 * g_Globals.m_gadget. It then loads the world's game scene and runs 60 frames before tests read
 * the GridWorld off the main camera. Tests chain Hold calls as the player's moves, so each step
 * starts where the previous one left the player. Water and EnemyAlive read the scene's current
 * state for assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The suits' powers, the water and the moving level objects, in the story levels that hold them.</summary>
public class PowerTests
{
	/// <summary>Starts the story level from the map's selection with the suit, as the suit choice does.</summary>
	internal static GridWorld Play(int world, int level, Gadget gadget, bool super = false)
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		g_AllWorlds.SetSelWorldNum(world);
		// The level must be selectable and belong to the chosen world, or the scene loaded below
		// would not match the selection.
		Assert.True(g_AllWorlds.SetSelLevelNum(level) && g_AllLevels.GetSelLevel().m_worldNum == world);
		// Fails early when the level does not allow the suit, instead of running the level with a
		// power it forbids.
		Assert.Contains(gadget, g_AllLevels.GetSelLevel().m_allowedSuits);
		// The upgrade is saved before the scene loads, so the player can spawn already wearing the
		// super suit.
		if (super) g_SaveData.m_curPlayer.SuitUpgrade((int)gadget, "fromChristmasGift");
		SuitChoosePanel.suitIndex = (int)gadget;
		g_Globals.m_gadget = gadget;
		g_AllLevels.SetGameMode(GameMode.Story);
		// Game scenes follow the base scene in world order: world 3 loads m_sceneGameBase + 2.
		Engine.LoadSceneNow(g_Globals.m_sceneGameBase + world - 1);
		// A predicate that is never true makes RunUntil just advance the given number of frames;
		// its result is ignored.
		Player.RunUntil(() => false, 60);
		return Camera.main.GetComponent<GridWorld>();
	}

	/// <summary>
	/// Holds the key for frames frames, then idles for after frames; after = 0 lets the next wait
	/// start counting at once.
	/// </summary>
	internal static void Hold(KeyCode key, int frames, int after = 30)
	{
		Input.Press(key);
		Player.RunUntil(() => false, frames);
		Input.Release(key);
		Player.RunUntil(() => false, after);
	}

	static float Water()
	{
		// Cast<float> enumerates every cell of each area's liquid grid, and only positive cells
		// are summed, giving the scene's total liquid.
		return Object.FindObjectsOfType<WaterArea>().Sum(a => a.m_liquidGrid.Cast<float>().Where(v => v > 0f).Sum());
	}

	static bool EnemyAlive(GridWorld world)
	{
		// An enemy counts as alive while its ControlEnemy is enabled, so a disabled one left in
		// the hierarchy counts as taken down.
		return world.m_entitiesRoot.GetComponentsInChildren<ControlEnemy>().Any(e => e.enabled);
	}

	[Theory]
	[InlineData(1, 3, Gadget.Arrow)]
	[InlineData(1, 3, Gadget.Electric)]
	[InlineData(1, 3, Gadget.Hook)]
	[InlineData(3, 2, Gadget.Diving)]
	[InlineData(7, 2, Gadget.Dragon)]
	public void TheSuitsShotTakesDownTheEnemyAlongTheRow(int worldNum, int levelNum, Gadget gadget)
	{
		GridWorld world = Play(worldNum, levelNum, gadget);
		// Kept so the hook case can check the player was pulled more than 4 units right.
		float startX = world.m_playerInstance.transform.position.x;

		Hold(KeyCode.UpArrow, 2, 0);

		// shot down at once, or caught in a bubble or a lantern that floats to the player and bursts
		Assert.True(Player.RunUntil(() => !EnemyAlive(world), 600));
		// An open lower bound, so extra points gained on the same row do not fail the test.
		Assert.True(GridWorld.m_pointsCounter >= 100);
		Assert.False(world.m_playerInstance.m_isDead);
		// the hook flies on to the wall and pulls the player there
		if (gadget == Gadget.Hook) Assert.True(Player.RunUntil(() => world.m_playerInstance == null || world.m_playerInstance.transform.position.x > startX + 4f, 120));
	}

	[Fact]
	public void TheSuperSuitChargesWhileTheKeyIsHeldAndShootsOnRelease()
	{
		GridWorld world = Play(1, 3, Gadget.Arrow, super: true);
		ControlPlayer player = world.m_playerInstance;
		Assert.True(player.m_isSuperSuit);

		Input.Press(KeyCode.UpArrow);
		// After 30 held frames the charge has started but is not complete, and no shot has left
		// yet.
		Player.RunUntil(() => false, 30);
		Assert.True(player.m_superTimer > 0f && player.m_superTimer < player.m_superChargeTime);
		Assert.True(EnemyAlive(world));
		// 40 more frames make a 70-frame hold before the release fires the charged shot.
		Player.RunUntil(() => false, 40);
		Input.Release(KeyCode.UpArrow);

		Assert.True(Player.RunUntil(() => !EnemyAlive(world), 60));
		// Releasing resets the charge timer to exactly zero.
		Assert.Equal(0f, player.m_superTimer);
	}

	[Fact]
	public void TheSnowballFreezesTheEnemyIntoIceThatBreaksAgainstTheWall()
	{
		GridWorld world = Play(2, 2, Gadget.Snowball);
		ControlEnemy enemy = world.m_entitiesRoot.GetComponentInChildren<ControlEnemy>();

		Hold(KeyCode.UpArrow, 2);

		Assert.True(enemy.IsFrozen());
		// The frozen enemy sits inside an ice tile at its own grid cell, and freezing alone scores
		// nothing.
		Assert.IsType<GridTileIce>(world.GetTile(new GridPos(enemy.transform.position)));
		Assert.Equal(0, GridWorld.m_pointsCounter);
		// pushed along the row until the wall, where it is dug and breaks with the enemy in it
		Hold(KeyCode.RightArrow, 150);
		// Points arrive only once the ice breaks with the enemy in it.
		Assert.True(GridWorld.m_pointsCounter >= 100);
	}

	[Fact]
	public void TheBombBreaksTheTilesAroundItAndSparesThePlayerWhoWalkedAway()
	{
		GridWorld world = Play(1, 4, Gadget.Bomb);

		// Only 20 idle frames, so the player walks left for 40 frames and then waits 200 for the
		// blast away from the bomb.
		Hold(KeyCode.UpArrow, 2, 20);
		Assert.IsType<GridTileBomb>(world.GetTile(new GridPos(4, 1)));
		Hold(KeyCode.LeftArrow, 40, 200);

		// the crystal in front and the earth above break, the static floor stays
		Assert.Null(world.GetTile(new GridPos(5, 1)));
		Assert.Null(world.GetTile(new GridPos(4, 0)));
		Assert.NotNull(world.GetTile(new GridPos(4, 2)));
		// Exactly 50 points from the broken tiles.
		Assert.Equal(50, GridWorld.m_pointsCounter);
		Assert.False(world.m_playerInstance.m_isDead);
	}

	[Fact]
	public void FireBurnsTheTilesAroundThePlayer()
	{
		GridWorld world = Play(7, 2, Gadget.Fire);

		Hold(KeyCode.UpArrow, 2);

		Assert.Null(world.GetTile(new GridPos(1, 1)));
		// The burnt tile at (1, 1) is worth exactly 50 points.
		Assert.Equal(50, GridWorld.m_pointsCounter);
	}

	[Fact]
	public void AFireballThatExplodesSetsOffTheOneBesideItAndEachExplodesOnce()
	{
		GridWorld world = Play(7, 2, Gadget.Fire);
		ControlPlayer player = world.m_playerInstance;
		// Two fireballs one unit apart, starting at the player, parented to the entities root like
		// other level entities.
		ControlFireball[] fireballs = new[] { 0f, 1f }.Select(x =>
		{
			var fireball = (Transform)Object.Instantiate(world.m_fireball, player.transform.position + Vector3.right * x, Quaternion.identity);
			fireball.parent = world.m_entitiesRoot.transform;
			fireball.GetComponent<ControlFireball>().Launch(1, 0, player, world, Vector3.zero);
			return fireball.GetComponent<ControlFireball>();
		}).ToArray();

		// the first counts itself and the second, which exploded with it and does not again
		Assert.True(fireballs[0].Die(DieMode.Alone) >= 2);
		Assert.Equal(0, fireballs[1].Die(DieMode.Bomb));
		// Two frames let both objects be destroyed; a destroyed Unity object compares equal to
		// null through Unity's overloaded ==.
		Player.RunUntil(() => false, 2);
		Assert.All(fireballs, f => Assert.True(f == null));
	}

	[Fact]
	public void WingsFlyThePlayerUpTheShaft()
	{
		GridWorld world = Play(1, 5, Gadget.Wings);
		ControlPlayer player = world.m_playerInstance;
		// Precision 0 rounds both values to whole numbers, so a start at y = -4.3 still passes.
		Assert.Equal(-4f, player.transform.position.y, 0);

		Hold(KeyCode.UpArrow, 30, 10);

		Assert.True(player.m_isFlying);
		// Thirty frames of flight lift the player about three units, from -4 to -1.
		Assert.Equal(-1f, player.transform.position.y, 0);
		Hold(KeyCode.LeftArrow, 20);
		// Flying left from the top of the shaft picks up its gem.
		Assert.Equal(1, GridWorld.m_gemsCounter);
	}

	[Fact]
	public void TheDivingSuitDivesToThePoolsFloorWithoutLosingBreath()
	{
		GridWorld world = Play(3, 2, Gadget.Diving);
		ControlPlayer player = world.m_playerInstance;

		Hold(KeyCode.RightArrow, 40, 0);
		// The walk right ends in the pool; the dive waits until the player is in the water.
		Assert.True(Player.RunUntil(() => player.m_onWater));
		Hold(KeyCode.DownArrow, 90, 0);

		Assert.True(player.transform.position.y < -2.5f);
		// Below -2.5, in the water and not swimming means standing on the pool's floor; a diving
		// time of zero means the breath counter never ran.
		Assert.True(player.m_onWater && !player.m_isSwimming);
		Assert.Equal(0f, player.m_divingTime);
		Assert.Equal(1, GridWorld.m_gemsCounter);
	}

	[Theory]
	[InlineData(3, 3)]
	[InlineData(3, 4)]
	public void TheWaterOfAFloodedRoomRunsOutThroughTheEarthToTheDrainOrTheSponge(int worldNum, int levelNum)
	{
		// Gadget.None passes Play's check only if the level lists None among its allowed suits.
		GridWorld world = Play(worldNum, levelNum, Gadget.None);
		ControlPlayer player = world.m_playerInstance;
		// The flooded rooms start with 64 units of liquid, compared to three decimals.
		Assert.Equal(64f, Water(), 3);
		// under water from the start: the breath runs out
		Assert.True(player.m_onWater && !player.m_isSwimming && player.m_divingTime > 0.5f);

		// swims to the earth and digs through it
		Hold(KeyCode.RightArrow, 90, 120);

		// Under one unit left means the room drained; out of the water the breath counter is back
		// to zero and the player survived.
		Assert.True(Water() < 1f);
		Assert.False(player.m_onWater);
		Assert.Equal(0f, player.m_divingTime);
		Assert.False(player.m_isDead);
	}

	[Fact]
	public void TheFlowerGrowsInTheWaterThatPassesAndGivesThePower()
	{
		GridWorld world = Play(3, 3, Gadget.None);
		// Read before the walk, since after the flower gives its power its m_visual is null.
		var flower = world.m_entitiesRoot.GetComponentInChildren<ControlBonusFlower>();

		Hold(KeyCode.RightArrow, 150, 10);

		Assert.Null(flower.m_visual);
		// A positive m_isSuperTimer is the power the flower gave.
		Assert.True(world.m_playerInstance.m_isSuperTimer > 0f);
	}

	[Fact]
	public void FrozenWaterMeltsWhenItsWaterDrainsAwayAndTheIceBlockBreaksAgainstTheWall()
	{
		GridWorld world = Play(2, 3, Gadget.None);
		var frozen = new GridPos(1, 1);
		// After 200 frames the tile at (1, 1) has frozen.
		Player.RunUntil(() => false, 200);
		Assert.IsType<GridTileFrozenWater>(world.GetTile(frozen));

		Hold(KeyCode.RightArrow, 90, 0);

		// dug through the earth, and the ice block over the drain broken
		Assert.IsNotType<GridTileIce>(world.GetTile(new GridPos(6, 1)));
		// The frozen tile disappears within 600 frames, and the water then drains within 300.
		Assert.True(Player.RunUntil(() => world.GetTile(frozen) == null, 600));
		Assert.True(Player.RunUntil(() => Water() < 1f, 300));
	}
}
