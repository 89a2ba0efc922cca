/*
 * Start loads the levels, zeroes the static counters and sets the starting hearts, then
 * SelectCurrentLevel chooses the level, the suit prefab and the background count before
 * CreateCurrentLevel resets the per-level state and builds the tiles, entities, backgrounds and
 * player. Each Update spawns queued bonuses and steps the cutscenes, the revive delay, the
 * end-of-level delay and the distance. FixedUpdate runs the movable tiles; LateUpdate moves the
 * camera, then switches tracked objects on or off by their height. Other scripts work through
 * public fields such as m_restartPlayer and m_waterFlowSound, and through GiveRewards and the
 * boss-fight calls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level engine, on the main camera of a level scene beside SoundMan. It builds the selected
/// level (the tile grid, the entities, the water and the backgrounds), keeps the game counters and
/// the player, runs the boss fight, the cutscene states and the end of the level, and moves the
/// camera.
/// </summary>
public class GridWorld : MonoBehaviour
{
	// game counters, read by the in-game UI
	public static int m_pointsCounter = 0;
	public static int m_gemsCounter = 0;
	/// <summary>
	/// Gem pickups, one per call of GiveRewards with gems, while m_gemsCounter holds their
	/// multiplied value.
	/// </summary>
	public static int m_gemsTaken = 0;
	public static int m_keysCounter = 0;
	public static int m_starsTaken = 0;			// one bit per star of the level
	/// <summary>
	/// AddStar raises it only on the first take of each star number, so it stays equal to the count
	/// of set bits in m_starsTaken.
	/// </summary>
	public static int m_starsTakenCount = 0;
	public static int m_openedChestsCounter = 0;
	public static bool m_isStampCollectedInGame = false;
	/// <summary>
	/// Highest value of m_distanceOffset plus the living player's grid row; Mathf.Max in Update
	/// keeps it from ever going down.
	/// </summary>
	public static int m_distanceCounter = 0;
	/// <summary>
	/// Added to the player's row when the distance is counted; ResetGameCounters sets it back to 0.
	/// </summary>
	public static int m_distanceOffset = 0;

	// what the level holds
	public static int m_gemsTotal = 0;
	/// <summary>
	/// SpawnEntity adds each gem's points, and an entity spawned again by RespawnLevel goes through
	/// SpawnEntity too.
	/// </summary>
	public static int m_gemsTotalPoints = 0;
	public static int m_enemiesTotalPoints = 0;
	/// <summary>
	/// One per blue or purple star tile, plus one more when WinBossFight drops the boss star.
	/// </summary>
	public static int m_starsTotal = 0;
	public static int m_keysTotal = 0;
	public static int m_chestsTotal = 0;
	public static int m_checkpointsTotal = 0;
	public static int m_stampsTotal = 0;

	// tiles
	public Transform m_cubeStatic;
	public Transform m_cubeEarth;
	public Transform m_cubeStone;
	public Transform m_cubeBoulder;
	public Transform m_cubeCrate;
	public Transform m_cubeCrystal;
	public Transform m_cubeSponge;
	public Transform m_cubeIce;
	public Transform m_cubeIcePlayer;
	public Transform m_cubeFrozenWater;
	public Transform m_cubeDrum;
	public Transform m_cubeDrain;
	public Transform m_cubeBonus;
	public Transform m_cubeSpikesUp;
	public Transform m_cubeSpikesDown;
	public Transform m_cubeTeleport;
	public Transform m_cubeTemp;

	public Transform m_tileStatic;
	public Transform m_tileEarth;
	public Transform m_tileStone;
	public Transform m_tileBoulder;
	public Transform m_tileCrate;
	public Transform m_tileCrystal;
	public Transform m_tileSponge;
	public Transform m_tileIce;
	public Transform m_tileIcePlayer;
	public Transform m_tileFrozenWater;
	public Transform m_tileDrum;
	public Transform m_tileDrain;
	public Transform m_tileBonus;
	public Transform m_tileSpikesUp;
	public Transform m_tileSpikesDown;
	/// <summary>
	/// One visual per teleport colour, sized by TeleportColor.Max.
	/// </summary>
	public Transform[] m_tileTeleport = new Transform[(int)TeleportColor.Max];

	public Transform m_fxTileDig;
	public Transform m_fxTileStone;
	public Transform m_fxTileBoulder;
	public Transform m_fxTileCrystal;
	public Transform m_fxTileIce;
	public Transform m_fxTileIcePlayer;
	public Transform m_fxTileFrozenWater;
	public Transform m_fxTileBonus;
	public Transform m_fxTileSpikeDown;

	// entities
	public Transform m_enemy;
	public Transform m_bonusGem;
	public Transform m_bonusStar;
	public Transform m_bonusStarGolden;
	public Transform m_bonusKey;
	public Transform m_bonusChest;
	public Transform m_bonusFlower;
	public Transform m_bonusToken;
	public Transform m_bonusStamps;
	public Transform m_checkpoint;
	public Transform m_plat;
	public Transform m_cloud;
	public Transform m_trapSaw;
	public Transform m_sarcophagus;
	public Transform m_boss;

	// shots of the suits
	public Transform m_arrow;
	public Transform m_arrowSuper;
	public Transform m_boomerang;
	public Transform m_snowball;
	public Transform m_snowballSuper;
	public Transform m_visualBomb;
	public Transform m_visualBombSuper;
	public Transform m_hook;
	public Transform m_fireball;
	public Transform m_lantern;
	public Transform m_bubble;

	// fx
	public Transform m_spawnPlayerFX;
	public Transform m_explosionFX;
	public Transform m_bubblesFX;
	public Transform m_bubbleCapturedFX;
	public Transform m_lanternCapturedFX;
	public Transform m_shockFX;
	public Transform m_landFX;
	public Transform m_landBigFX;

	// backgrounds
	public Transform m_prefabQuadBG;
	public Material m_backgroundMaterial;
	public Material m_backgroundMaterialAdd;
	/// <summary>
	/// World height of one repeated background quad; SelectCurrentLevel divides the level height by
	/// it.
	/// </summary>
	public float m_bgRepHeight = 16f;
	[HideInInspector]
	public int m_bgRepCount = 0;

	public GameObject m_userInterface;
	public GameObject m_gameHUD;
	public bool m_waterIsDeadly = false;
	public SuitType m_testSuitType = SuitType.Normal;
	/// <summary>
	/// Seconds the camera stays on the boss in C4_FocusBoss before C4_WaitBoss.
	/// </summary>
	public float m_cutsceneFocusBossTime = 2f;

	[HideInInspector]
	public SoundMan m_sound;
	[HideInInspector]
	public WaterSim m_waterSim;

	// the level
	[HideInInspector]
	public GridTile[,] m_grid = null;
	[HideInInspector]
	public int m_gridW = 0;
	[HideInInspector]
	public int m_gridH = 0;
	/// <summary>
	/// Parent of the four other roots, made again by each CreateCurrentLevel.
	/// </summary>
	[HideInInspector]
	public GameObject m_levelRoot;
	[HideInInspector]
	public GameObject m_sceneryRoot;
	[HideInInspector]
	public GameObject m_entitiesRoot;
	/// <summary>
	/// Holds the level's own background objects, while m_backgroundRoot holds the repeated quads.
	/// </summary>
	[HideInInspector]
	public GameObject m_surroundingsRoot;
	[HideInInspector]
	public GameObject m_backgroundRoot;

	// the player
	[HideInInspector]
	public Transform m_playerSuit;
	[HideInInspector]
	public ControlPlayer m_playerInstance;
	/// <summary>
	/// Where the player comes back: the ent_player tile, else the middle of row 0, then the last
	/// checkpoint once one is set.
	/// </summary>
	[HideInInspector]
	public Vector3 m_lastPlayerPos;
	[HideInInspector]
	public int m_restartPlayer = 0;			// set to 2 by the dying player
	[HideInInspector]
	public bool m_isPlayerDie = false;
	[HideInInspector]
	public Vector3 m_lastPlayerDeathPos;
	[HideInInspector]
	public DieMode m_lastPlayerDeathMode;
	/// <summary>
	/// UpdateRestartPlayer brings the player back only while this is above 0; otherwise the game is
	/// over.
	/// </summary>
	[HideInInspector]
	public int m_lifeCur = 0;
	[HideInInspector]
	public bool m_bonusLifeActive = true;
	/// <summary>
	/// Raised on each revival with effects; CreateCurrentLevel does not reset it.
	/// </summary>
	[HideInInspector]
	public int m_checkpointCounter = 0;

	[HideInInspector]
	public bool m_gameOver = false;
	/// <summary>
	/// Set once the end-of-level delay has run out, at the same time as the EndOfLevel message.
	/// </summary>
	[HideInInspector]
	public bool m_endOfLevel = false;
	/// <summary>
	/// While set, the distance stops counting and a dead player is not brought back.
	/// </summary>
	[HideInInspector]
	public bool m_endOfLevelActivated = false;
	/// <summary>
	/// Keeps the last non-empty text given to GiveRewards.
	/// </summary>
	[HideInInspector]
	public string m_comboMsg = string.Empty;
	[HideInInspector]
	public bool m_teleportsEnabled = true;
	/// <summary>
	/// Set by other scripts during a frame; Update plays the waterfall sound only on the frame it
	/// turns on, then clears it.
	/// </summary>
	[HideInInspector]
	public bool m_waterFlowSound = false;

	// camera
	[HideInInspector]
	public float m_camRumbleAmountHF = 0f;
	[HideInInspector]
	public float m_camRumbleAmountLF = 0f;
	[HideInInspector]
	public float m_camZoomTimer = 0f;
	[HideInInspector]
	public bool m_firstCamUpdate = true;

	// boss and cutscenes
	[HideInInspector]
	public ControlBoss m_bossFight;
	[HideInInspector]
	public bool m_isBossLevel = false;
	[HideInInspector]
	public bool m_inBossFight = false;
	/// <summary>
	/// Blocks a new StartBossFight and a second WinBossFight, and lets EndOfLevelActivated open a
	/// boss level's exit.
	/// </summary>
	[HideInInspector]
	public bool m_bossFightWon = false;
	[HideInInspector]
	public CutsceneState m_cutsceneState = CutsceneState.None;
	/// <summary>
	/// Seconds spent in the current cutscene state, reset by each EnterCutsceneState.
	/// </summary>
	[HideInInspector]
	public float m_cutsceneCurTime = 0f;
	/// <summary>
	/// Grid row of the player when the fight started or last moved on; ContinueBossFight compares
	/// the player's row with it.
	/// </summary>
	int m_bossFightRow = -1;

	[HideInInspector]
	public List<NewBonus> m_newBonuses = new List<NewBonus>();
	[HideInInspector]
	public List<RespawnEntity> m_respawnListEntities = new List<RespawnEntity>();
	[HideInInspector]
	public List<GridTile> m_respawnListTiles = new List<GridTile>();
	[HideInInspector]
	public List<ControlTeleport> m_teleInstances = new List<ControlTeleport>();
	[HideInInspector]
	public List<ControlCloud> m_cloudInstances = new List<ControlCloud>();
	[HideInInspector]
	public List<ControlPlat> m_platInstances = new List<ControlPlat>();
	[HideInInspector]
	public List<BgObjData> m_bgObj = new List<BgObjData>();

	/// <summary>
	/// The camera stands 14 units in front of its target, at z = -14.
	/// </summary>
	const float m_camDistance = 14f;
	/// <summary>
	/// Used as the Lerp factor dt * 4; at 60 frames a second the camera covers about 0.067 of the
	/// gap each frame.
	/// </summary>
	const float m_camFollowSpeed = 4f;
	/// <summary>
	/// Tracked objects more than 14 units above or below the camera are switched off.
	/// </summary>
	const float m_optimizerRows = 14f;
	/// <summary>
	/// Seconds between a death and the revival or game over, counted once UpdateRestartPlayer has
	/// seen the death.
	/// </summary>
	const float m_restartPlayerDelay = 2f;
	/// <summary>
	/// Seconds between EndOfLevelActivated and the EndOfLevel message.
	/// </summary>
	const float m_endOfLevelDelay = 1f;

	ControlCheckpoint m_lastCheckpoint;
	float m_restartTimer;
	/// <summary>
	/// Below 0 means no end-of-level countdown is running.
	/// </summary>
	float m_endOfLevelTimer = -1f;
	bool m_prevWaterFlowSound;
	/// <summary>
	/// Eased camera position, without the rumble that is added only to the transform.
	/// </summary>
	Vector3 m_camPos;
	/// <summary>
	/// The list gives the order for the backward pass and RemoveAt; the set makes the duplicate
	/// check cheap. Both must change together.
	/// </summary>
	List<GameObject> m_optimizerList = new List<GameObject>();
	HashSet<GameObject> m_optimizerSet = new HashSet<GameObject>();
	/// <summary>
	/// Reused on each FixedUpdate so no new collections are made per step.
	/// </summary>
	List<GridTile> m_updateTiles = new List<GridTile>();
	HashSet<GridTile> m_updateTilesSet = new HashSet<GridTile>();
	/// <summary>
	/// Three parallel lists: the same index gives a plane, its level data and its base position.
	/// </summary>
	List<Transform> m_bgAnimObjs = new List<Transform>();
	List<LevelObj> m_bgAnimData = new List<LevelObj>();
	List<Vector3> m_bgAnimPos = new List<Vector3>();

	//************************************************************
	// Life cycle
	//************************************************************
	public virtual void Start()
	{
		m_sound = GetComponent<SoundMan>();

		// The level list must be loaded before SelectCurrentLevel can read the selection.
		g_AllLevels.LoadLevels(false);
		// Only Start zeroes the counters; CreateCurrentLevel resets only the level totals, so
		// taken items and distance carry over into a next round.
		ResetGameCounters();
		m_lifeCur = g_Globals.InitialHearts();

		// SelectCurrentLevel must come first: it sets m_playerSuit and m_bgRepCount, which
		// CreateCurrentLevel uses.
		SelectCurrentLevel();
		CreateCurrentLevel();

		// the level opens behind the vignette, whose first animation spends a use of the suit
		ControlVignette vignette = (ControlVignette)FindObjectOfType(typeof(ControlVignette));
		if (vignette)
		{
			vignette.PlayVignette(0, false);
		}

		// The water starts only after the tiles stand; if StartWater returns false the simulator
		// is dropped, so SetTile leaves the water alone.
		m_waterSim = gameObject.GetComponent<WaterSim>();
		if (m_waterSim && !m_waterSim.StartWater(this))
		{
			m_waterSim = null;
		}

		if (m_sound)
		{
			m_sound.m_songType = SongType.Level;
		}
	}

	public virtual void Update()
	{
		float dt = Time.deltaTime;

		// Bonuses queued during the last frame appear before anything else runs this frame.
		SpawnNewBonuses();
		UpdateCutsceneState(dt);
		UpdateRestartPlayer(dt);

		// For example, EndOfLevelActivated sets 1 second; once the timer drops below 0, this
		// branch stops running, so the message is sent only once.
		if (m_endOfLevelTimer >= 0f)
		{
			m_endOfLevelTimer -= dt;
			if (m_endOfLevelTimer < 0f)
			{
				m_endOfLevel = true;
				m_userInterface.SendMessage("EndOfLevel", SendMessageOptions.DontRequireReceiver);
			}
		}

		// A dead player or an ended level leaves the distance as it is; for example, an offset of
		// 100 and row 12 give 112 if that beats the old value.
		if (m_playerInstance && !m_playerInstance.m_isDead && !m_endOfLevelActivated)
		{
			m_distanceCounter = Mathf.Max(m_distanceCounter, m_distanceOffset + new GridPos(m_playerInstance.transform.position).y);
		}

		// Sound only on the rising edge: the flag has to be set again on a later frame to count as
		// a new start.
		if (m_waterFlowSound && !m_prevWaterFlowSound && m_sound)
		{
			SoundMan.Play(m_sound.m_waterFall, transform.position);
		}
		m_prevWaterFlowSound = m_waterFlowSound;
		m_waterFlowSound = false;

		// Backgrounds are animated after the rest of the frame's state has changed.
		UpdateBackgrounds();
	}

	public virtual void FixedUpdate()
	{
		if (m_grid == null)
		{
			return;
		}
		// every moving tile once, even when it moves to a cell not yet visited
		m_updateTiles.Clear();
		m_updateTilesSet.Clear();
		// The same tile object found in several cells goes into the set only once, so it is
		// updated once per step.
		for (int y = 0; y < m_gridH; y++)
		{
			for (int x = 0; x < m_gridW; x++)
			{
				GridTile tile = m_grid[y, x];
				if (tile is GridTileMovable && m_updateTilesSet.Add(tile))
				{
					m_updateTiles.Add(tile);
				}
			}
		}
		foreach (GridTile tile in m_updateTiles)
		{
			// A tile that died earlier in this step is not updated.
			if (tile.m_alive)
			{
				tile.Update();
			}
		}
	}

	public virtual void LateUpdate()
	{
		// The camera moves first so the optimizer compares heights with this frame's camera.
		UpdateCamera(Time.deltaTime);
		UpdateOptimizer();
	}

	//************************************************************
	// Level
	//************************************************************
	protected virtual void SelectCurrentLevel()
	{
		// a level scene played on its own starts the first level
		if (g_AllLevels.GetSelLevel() == null && g_AllLevels.m_numLevels > 0)
		{
			// No level selected while some are loaded: the first one is chosen.
			g_AllLevels.SetSelLevelIndex(0);
		}

		// False without a current player, so the normal suit is used.
		bool isSuper = g_SaveData.m_curPlayer != null && g_SaveData.m_curPlayer.GetSuitType(g_Globals.m_gadgetChar[(int)g_Globals.m_gadget]) == SuitType.Super;
		// The prefab path joins "Suits/Player", the gadget's name unless it is Gadget.None, and
		// "Super" for a super suit; with no gadget and no super suit it is just "Suits/Player".
		m_playerSuit = ((GameObject)Resources.Load("Suits/Player" + (g_Globals.m_gadget != Gadget.None ? g_Globals.m_gadget.ToString() : string.Empty) + (isSuper ? "Super" : string.Empty))).transform;

		LevelData level = g_AllLevels.GetSelLevel();
		if (level != null)
		{
			// Two quads more than the level height holds whole, so the bottom of the level stays
			// covered.
			m_bgRepCount = (int)(level.GetSceneryLayer().m_height / m_bgRepHeight) + 2;
		}
	}

	protected virtual void CreateCurrentLevel()
	{
		LevelData level = g_AllLevels.GetSelLevel();

		// m_levelRoot must exist before NewRoot parents the other roots to it.
		m_levelRoot = new GameObject("Level");
		m_sceneryRoot = NewRoot("Scenery");
		m_entitiesRoot = NewRoot("Entities");
		m_surroundingsRoot = NewRoot("Surroundings");
		m_backgroundRoot = NewRoot("Background");

		// the water is started again once the level stands
		m_waterSim = null;

		// a next round leaves the end of the last one: its HUD comes back
		EnterCutsceneState(CutsceneState.None);
		m_endOfLevelActivated = false;
		m_endOfLevelTimer = -1f;
		m_bossFight = null;
		m_isBossLevel = false;
		m_inBossFight = false;
		m_bossFightWon = false;
		m_restartPlayer = 0;
		m_isPlayerDie = false;
		m_bonusLifeActive = true;
		m_lastCheckpoint = null;
		m_firstCamUpdate = true;
		m_newBonuses.Clear();
		m_teleInstances.Clear();
		m_cloudInstances.Clear();
		m_platInstances.Clear();
		m_bgObj.Clear();
		m_bgAnimObjs.Clear();
		m_bgAnimData.Clear();
		m_bgAnimPos.Clear();

		// Totals are counted again by CountEntity and SpawnEntity below.
		m_gemsTotal = 0;
		m_gemsTotalPoints = 0;
		m_enemiesTotalPoints = 0;
		m_starsTotal = 0;
		m_keysTotal = 0;
		m_chestsTotal = 0;
		m_checkpointsTotal = 0;
		m_stampsTotal = 0;

		// With a null grid, FixedUpdate, the camera and every grid lookup do nothing.
		if (level == null)
		{
			Debug.LogError("GridWorld: no level selected");
			m_grid = null;
			m_gridW = 0;
			m_gridH = 0;
			return;
		}

		LevelLayer scenery = level.GetSceneryLayer();
		LevelLayer entities = level.GetEntitiesLayer();
		LevelLayer ia = level.GetIALayer();
		LevelLayer respawn = level.GetRespawnLayer();

		// The scenery layer gives the grid size; the other layers are read through LayerTile,
		// which gives 0 for a missing layer.
		m_gridW = scenery.m_width;
		m_gridH = scenery.m_height;
		m_grid = new GridTile[m_gridH, m_gridW];
		// Start point used when the level has no ent_player tile: the middle column of row 0.
		m_lastPlayerPos = new GridPos(m_gridW / 2, 0).GridToVector3();

		// scenery
		for (int y = 0; y < m_gridH; y++)
		{
			for (int x = 0; x < m_gridW; x++)
			{
				GridPos gridPos = new GridPos(x, y);
				// The ia value is needed only by teleports, which pair on it.
				GridTile tile = CreateTile(scenery.m_tiles[y, x], LayerTile(ia, x, y), gridPos);
				if (tile == null)
				{
					continue;
				}
				// Cells marked in the respawn layer get the respawn flag on their tile.
				if (LayerTile(respawn, x, y) != 0)
				{
					tile.m_flags |= GridTile.FLAG_RESPAWN;
				}
				// The water simulator is still null here, so placing the tile changes no water.
				SetTile(tile, gridPos, SetTileFX.None);
				// Each cube goes under the scenery root and is switched on or off by height like
				// the entities.
				if (tile.m_cube != null)
				{
					tile.m_cube.parent = m_sceneryRoot.transform;
					OptimizerAdd(tile.m_cube.gameObject);
				}
			}
		}

		// each teleport finds its pair once all of them stand
		foreach (ControlTeleport tele in m_teleInstances)
		{
			tele.LinkTeleports();
		}

		// entities, stars numbered as LevelData lists them
		int starNum = 0;
		// A level without an entities layer gets no entities.
		for (int y = 0; y < m_gridH && entities != null; y++)
		{
			for (int x = 0; x < m_gridW; x++)
			{
				int id = LayerTile(entities, x, y);
				if (id <= 0)
				{
					continue;
				}
				GridPos gridPos = new GridPos(x, y);
				// The player is not spawned here; if several ent_player tiles exist, the last one
				// in row order wins.
				if (id == (int)EntityType.ent_player)
				{
					m_lastPlayerPos = gridPos.GridToVector3();
					continue;
				}

				bool isStar = id == (int)EntityType.ent_star_blue || id == (int)EntityType.ent_star_purple;
				int num = -1;
				// Stars are numbered in row-major order from 0; a star on row 0 gets -1, which
				// AddStar ignores. For example, stars at rows 2 and 5 get 0 and 1.
				if (isStar && y > 0)
				{
					num = starNum++;
				}
				// Everything is counted, including bonuses hidden in tiles and stars that got -1.
				CountEntity(id);

				// a bonus inside a tile comes out when the tile breaks
				GridTile tile = m_grid[y, x];
				if (tile != null && IsBonus(id))
				{
					// The tile keeps the prefab and star number and creates no entity now; such a
					// bonus is never put on the entity respawn list.
					tile.m_bonusPrefab = GetEntityPrefab(id);
					tile.m_bonusStarNum = num;
					continue;
				}

				// Ids with no prefab, such as ent_level_end or ent_suit, give null and are
				// skipped.
				Transform ent = SpawnEntity(id, gridPos);
				if (ent == null)
				{
					continue;
				}
				if (isStar)
				{
					ent.GetComponent<ControlBonusStar>().m_starNum = num;
				}
				if (LayerTile(respawn, x, y) != 0)
				{
					// The recorded prefab and start position let RespawnLevel spawn it again.
					m_respawnListEntities.Add(new RespawnEntity(ent, GetEntityPrefab(id), ent.position));
				}
			}
		}

		// Backgrounds are built once the grid size is known.
		CreateBackgrounds(level);

		// No effects on the first spawn, so no RespawnLevel, no checkpoint count and no spawn
		// sound.
		SpawnPlayer(m_lastPlayerPos, false);
	}

	GameObject NewRoot(string name)
	{
		GameObject root = new GameObject(name);
		root.transform.parent = m_levelRoot.transform;
		return root;
	}

	static int LayerTile(LevelLayer layer, int x, int y)
	{
		// Only a missing layer is turned into 0; the coordinates go to GetTile as they are.
		return layer != null ? layer.GetTile(x, y) : 0;
	}

	GridTile CreateTile(int id, int iaValue, GridPos gridPos)
	{
		// Each scenery id maps to a tile class; 0, entity ids and any id not listed give null, an
		// empty cell.
		switch ((EntityType)id)
		{
			case EntityType.bg_static:
			case EntityType.bg_left:
			case EntityType.bg_right:
				// Static ground and ground facing a side share the plain GridTile.
				return new GridTile(this, gridPos);
			case EntityType.bg_earth:
				return new GridTileEarth(this, gridPos);
			case EntityType.bg_stone:
				return new GridTileStone(this, gridPos);
			case EntityType.bg_boulder:
				return new GridTileBoulder(this, gridPos);
			case EntityType.bg_crate:
				return new GridTileCrate(this, gridPos);
			case EntityType.bg_crystal:
				return new GridTileCrystal(this, gridPos);
			case EntityType.bg_sponge:
				return new GridTileSponge(this, gridPos);
			case EntityType.bg_ice:
				return new GridTileIce(this, gridPos);
			case EntityType.bg_frozen_water:
				return new GridTileFrozenWater(this, gridPos);
			case EntityType.bg_drum:
				return new GridTileDrum(this, gridPos);
			case EntityType.bg_drain:
				return new GridTileDrain(this, gridPos);
			case EntityType.bg_bonus:
				return new GridTileBonus(this, gridPos);
			case EntityType.bg_spikes_up:
				return new GridTileSpikesUp(this, gridPos);
			case EntityType.bg_spikes_down:
				return new GridTileSpikesDown(this, gridPos);
			case EntityType.bg_spikes_down_fall:
				return new GridTileSpikesDownFall(this, gridPos);
			case EntityType.gm_switch:
			case EntityType.gm_switch_green:
			case EntityType.gm_switch_blue:
			case EntityType.gm_switch_yellow:
				// the ia cell holds the id that pairs the teleports
				return new GridTileTeleport(this, gridPos, (TeleportColor)(id - (int)EntityType.gm_switch), iaValue);
		}
		return null;
	}

	static bool IsBonus(int id)
	{
		// The bonuses that can hide inside a tile; chests, flowers and the rest always spawn as
		// entities.
		switch ((EntityType)id)
		{
			case EntityType.ent_gem:
			case EntityType.ent_star_blue:
			case EntityType.ent_star_purple:
			case EntityType.ent_key:
			case EntityType.ent_token:
			case EntityType.ent_stamps:
				return true;
		}
		return false;
	}

	void CountEntity(int id)
	{
		switch ((EntityType)id)
		{
			case EntityType.ent_gem:			m_gemsTotal++;			break;
			case EntityType.ent_star_blue:
			case EntityType.ent_star_purple:	m_starsTotal++;			break;
			case EntityType.ent_key:			m_keysTotal++;			break;
			case EntityType.ent_chest:			m_chestsTotal++;		break;
			case EntityType.ent_checkpoint:		m_checkpointsTotal++;	break;
			case EntityType.ent_stamps:			m_stampsTotal++;		break;
		}
	}

	Transform GetEntityPrefab(int id)
	{
		// Every id from 33 to 43 is an enemy and shares one prefab.
		if (id >= (int)EntityType.ent_enemy_simple_horiz && id <= (int)EntityType.ent_enemy_path_move_ghost)
		{
			return m_enemy;
		}
		switch ((EntityType)id)
		{
			case EntityType.ent_gem:			return m_bonusGem;
			case EntityType.ent_star_blue:		return m_bonusStar;
			case EntityType.ent_star_purple:	return m_bonusStarGolden;
			case EntityType.ent_key:			return m_bonusKey;
			case EntityType.ent_chest:			return m_bonusChest;
			case EntityType.ent_flower:			return m_bonusFlower;
			case EntityType.ent_token:			return m_bonusToken;
			case EntityType.ent_stamps:			return m_bonusStamps;
			case EntityType.ent_checkpoint:		return m_checkpoint;
			case EntityType.ent_plat:			return m_plat;
			case EntityType.ent_cloud:			return m_cloud;
			case EntityType.ent_trap_saw:		return m_trapSaw;
			case EntityType.ent_sarcophagus:	return m_sarcophagus;
			case EntityType.ent_boss:			return m_boss;
		}
		return null;
	}

	Transform SpawnEntity(int id, GridPos gridPos)
	{
		Transform prefab = GetEntityPrefab(id);
		if (prefab == null)
		{
			return null;
		}
		Transform ent = (Transform)Instantiate(prefab, gridPos.GridToVector3(), prefab.rotation);
		ent.parent = m_entitiesRoot.transform;

		if (prefab == m_enemy)
		{
			ControlEnemy enemy = ent.GetComponent<ControlEnemy>();
			// The behavior is the offset in the enemy range: id 33 gives 0, id 43 gives 10.
			enemy.m_behavior = (EnemyBehavior)(id - (int)EntityType.ent_enemy_simple_horiz);
			m_enemiesTotalPoints += enemy.m_givePoints;
		}
		switch ((EntityType)id)
		{
			case EntityType.ent_gem:
				m_gemsTotalPoints += ent.GetComponent<ControlBonusGem>().m_givePoints;
				break;
			// Platforms, clouds and the boss return before OptimizerAdd, so they are never
			// switched off by height.
			case EntityType.ent_plat:
				m_platInstances.Add(ent.GetComponent<ControlPlat>());
				return ent;
			case EntityType.ent_trap_saw:
				InitTrapSaw(ent.GetComponent<ControlTrapSaw>(), gridPos);
				break;
			case EntityType.ent_cloud:
				// the ia marker under the cloud gives its way, as for the platforms
				int mark = LayerTile(g_AllLevels.GetSelLevel().GetIALayer(), gridPos.x, gridPos.y);
				ent.GetComponent<ControlCloud>().InitCloud(mark == (int)EntityType.switch_right ? 1 : mark == (int)EntityType.switch_left ? -1 : (int?)null);
				m_cloudInstances.Add(ent.GetComponent<ControlCloud>());
				return ent;
			case EntityType.ent_boss:
				m_bossFight = ent.GetComponent<ControlBoss>();
				m_isBossLevel = true;
				return ent;
		}
		OptimizerAdd(ent.gameObject);
		return ent;
	}

	// a saw sits on the side of its cell that a tile holds (the floor first) and runs round the tiles
	// clockwise, or counter-clockwise where its ia marker points left
	void InitTrapSaw(ControlTrapSaw saw, GridPos gridPos)
	{
		// Sides are tried in this order, each with the offset to its neighbour cell.
		TrapSide[] sides = { TrapSide.Bottom, TrapSide.Left, TrapSide.Top, TrapSide.Right };
		Vector3[] offsets = { Vector3.down, Vector3.left, Vector3.up, Vector3.right };
		int mark = LayerTile(g_AllLevels.GetSelLevel().GetIALayer(), gridPos.x, gridPos.y);
		for (int i = 0; i < sides.Length; i++)
		{
			// The first neighbour holding a tile decides the side.
			if (GetTile(new GridPos(saw.transform.position + offsets[i])) != null)
			{
				saw.InitSaw(mark == (int)EntityType.switch_left ? TrapRot.CounterClockWise : TrapRot.ClockWise, sides[i]);
				// The saw moves half a cell onto the border it runs along; with no neighbouring
				// tile it stays centred and InitSaw is not called.
				saw.transform.position += offsets[i] * 0.5f;
				return;
			}
		}
	}

	void SpawnNewBonuses()
	{
		if (m_newBonuses.Count == 0)
		{
			return;
		}
		// Copying and clearing first means a bonus queued while these are created waits for the
		// next frame instead of changing the list being read.
		NewBonus[] bonuses = m_newBonuses.ToArray();
		m_newBonuses.Clear();
		foreach (NewBonus bonus in bonuses)
		{
			Transform ent = (Transform)Instantiate(bonus.m_bonusPrefab, bonus.m_pos, bonus.m_bonusPrefab.rotation);
			ent.parent = m_entitiesRoot.transform;
			// Only stars carry a number of 0 or more.
			if (bonus.m_bonusStarNum >= 0)
			{
				ent.GetComponent<ControlBonusStar>().m_starNum = bonus.m_bonusStarNum;
			}
			OptimizerAdd(ent.gameObject);
		}
	}

	void CreateBackgrounds(LevelData level)
	{
		// the world's background, repeated down the level
		for (int i = 0; i < m_bgRepCount; i++)
		{
			GameObject plane = (GameObject)Instantiate(m_prefabQuadBG.gameObject, Vector3.zero, Quaternion.identity);
			plane.name = "BackRepeat_" + (i + 1);
			// The quads stack downward from y = 0.5; for 9 columns and height 16, the first is
			// centred at x = 0, y = -7.5, behind the level at z = 10.
			plane.transform.position = new Vector3((m_gridW - 1) * 0.5f - 4f, 0.5f - (i + 0.5f) * m_bgRepHeight, 10f);
			plane.transform.localScale = new Vector3(m_gridW, m_bgRepHeight, 1f);
			plane.renderer.material = m_backgroundMaterial;
			plane.transform.parent = m_backgroundRoot.transform;
		}

		// the level's own objects
		foreach (LevelBG bg in level.m_BGs)
		{
			foreach (LevelObj obj in bg.m_objs)
			{
				// An inverted object is mirrored across the level width: width 20, x 2 and size 4
				// give 14.
				float posX = obj.m_isInverted ? m_gridW - obj.m_pos.x - obj.m_size.x : obj.m_pos.x;
				// The position is the object's centre, with y going down from the level's top; the
				// x shift matches the -4 used for the camera's centre column.
				Vector3 pos = new Vector3(posX + obj.m_size.x * 0.5f - 4.5f, 0.5f - obj.m_pos.y - obj.m_size.y * 0.5f, bg.m_z);

				// The angle is negated because the level's y runs downward.
				GameObject plane = (GameObject)Instantiate(m_prefabQuadBG.gameObject, pos, Quaternion.Euler(0f, 0f, -obj.m_angle));
				plane.name = obj.m_name;
				// A negative scale flips the quad.
				plane.transform.localScale = new Vector3(obj.m_size.x * (obj.m_flip ? -1f : 1f), obj.m_size.y * (obj.m_flipv ? -1f : 1f), 1f);
				// Each object gets its own material copy, so setting its texture and colour leaves
				// the shared background material unchanged.
				plane.renderer.material = new Material(obj.m_additive ? m_backgroundMaterialAdd : m_backgroundMaterial);
				plane.renderer.material.mainTexture = Resources.Load("Backgrounds/" + obj.m_name) as Texture;
				plane.renderer.material.color = obj.m_color;
				plane.transform.parent = m_surroundingsRoot.transform;

				m_bgObj.Add(new BgObjData(plane, obj.m_color));
				// Only objects with animations are tracked, along with their unmoved base
				// position.
				if (obj.m_anims.Count > 0)
				{
					m_bgAnimObjs.Add(plane.transform);
					m_bgAnimData.Add(obj);
					m_bgAnimPos.Add(pos);
				}
			}
		}
	}

	void UpdateBackgrounds()
	{
		float t = Time.time;
		for (int i = 0; i < m_bgAnimObjs.Count; i++)
		{
			Transform plane = m_bgAnimObjs[i];
			if (plane == null)
			{
				continue;
			}
			LevelObj obj = m_bgAnimData[i];
			Vector3 pos = m_bgAnimPos[i];
			// Every frame starts again from the base position, scale and angle, so the animations
			// never build up.
			float scale = 1f;
			float angle = -obj.m_angle;
			foreach (LevelObjAnim anim in obj.m_anims)
			{
				// For example, speed 2 and amount 0.5 move the object between -0.5 and +0.5 around
				// its base.
				float wave = Mathf.Sin(t * anim.m_speed) * anim.m_amount;
				switch (anim.m_type)
				{
					case LevelObjAnim.Type.SlideH:	pos.x += wave;						break;
					case LevelObjAnim.Type.SlideV:	pos.y += wave;						break;
					case LevelObjAnim.Type.Scale:	scale += wave;						break;
					// Rotation ignores the amount and turns the object speed × 360 degrees each
					// second, so 0.5 gives 180 degrees a second.
					case LevelObjAnim.Type.Rotate:	angle += t * anim.m_speed * 360f;	break;
				}
			}
			plane.position = pos;
			plane.rotation = Quaternion.Euler(0f, 0f, angle);
			// Flips and the animated scale combine on each axis.
			plane.localScale = new Vector3(obj.m_size.x * (obj.m_flip ? -1f : 1f) * scale, obj.m_size.y * (obj.m_flipv ? -1f : 1f) * scale, 1f);
		}
	}

	//************************************************************
	// Grid
	//************************************************************
	public bool TestTilePos(GridPos gridPos)
	{
		// False before a grid exists, so every grid lookup is safe to call at any time.
		return m_grid != null && gridPos.x >= 0 && gridPos.x < m_gridW && gridPos.y >= 0 && gridPos.y < m_gridH;
	}

	public GridTile GetTile(GridPos gridPos)
	{
		return TestTilePos(gridPos) ? m_grid[gridPos.y, gridPos.x] : null;
	}

	/// <summary>
	/// Puts the tile in the cell (null empties it) and builds its visual. Returns false outside
	/// the grid.
	/// </summary>
	public bool SetTile(GridTile tile, GridPos gridPos, SetTileFX setTileFX = SetTileFX.None)
	{
		if (!TestTilePos(gridPos))
		{
			return false;
		}
		// The previous tile is kept to compare how both of them treat water.
		GridTile prev = m_grid[gridPos.y, gridPos.x];
		m_grid[gridPos.y, gridPos.x] = tile;
		if (tile != null)
		{
			// The tile's position must be set before CreateSolid builds its visual.
			tile.m_gridPos = gridPos;
			tile.CreateSolid();
		}

		// the water flows into an opened cell and out of a closed one
		if (m_waterSim)
		{
			// For example, breaking a crate sets null over a blocking tile and opens air; the dig
			// sound plays only when CreateAir returns true.
			bool block = tile != null && tile.BlockWater();
			bool prevBlock = prev != null && prev.BlockWater();
			if (block && !prevBlock)
			{
				m_waterSim.RemoveAir(gridPos, setTileFX);
			}
			else if (!block && prevBlock)
			{
				if (m_waterSim.CreateAir(gridPos, setTileFX))
				{
					SoundMan.Play(m_sound.m_waterDig, gridPos.GridToVector3());
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The tile whose cube is the transform (or holds it).
	/// </summary>
	public GridTile FindTile(Transform cube)
	{
		if (cube == null || m_grid == null)
		{
			return null;
		}
		// The 3×3 cells around the cube's position are searched first; the full scan covers a cube
		// that is now far from its cell.
		GridPos gridPos = new GridPos(cube.position);
		for (int dy = -1; dy <= 1; dy++)
		{
			for (int dx = -1; dx <= 1; dx++)
			{
				GridTile tile = GetTile(new GridPos(gridPos.x + dx, gridPos.y + dy));
				if (IsTileOf(tile, cube))
				{
					return tile;
				}
			}
		}
		for (int y = 0; y < m_gridH; y++)
		{
			for (int x = 0; x < m_gridW; x++)
			{
				if (IsTileOf(m_grid[y, x], cube))
				{
					return m_grid[y, x];
				}
			}
		}
		return null;
	}

	static bool IsTileOf(GridTile tile, Transform cube)
	{
		// A collider on a child of the cube also finds its tile.
		return tile != null && tile.m_cube != null && (tile.m_cube == cube || cube.IsChildOf(tile.m_cube));
	}

	/// <summary>
	/// The level file's scenery id of a cell that still holds a tile, 0 for an empty cell.
	/// </summary>
	public int GetTileIndex(GridPos gridPos)
	{
		if (GetTile(gridPos) == null)
		{
			return 0;
		}
		// The id is read from the level file at that cell, not from the tile object now in it.
		return g_AllLevels.GetSelLevel().GetSceneryLayer().GetTile(gridPos.x, gridPos.y);
	}

	public void DestroySuperIce()
	{
		if (m_grid == null)
		{
			return;
		}
		// The ices are gathered before any explodes, so exploding cannot change the grid being
		// scanned; Contains keeps each tile once.
		List<GridTileIce> ices = new List<GridTileIce>();
		for (int y = 0; y < m_gridH; y++)
		{
			for (int x = 0; x < m_gridW; x++)
			{
				GridTileIce ice = m_grid[y, x] as GridTileIce;
				if (ice != null && ice.m_isSuperIce && !ices.Contains(ice))
				{
					ices.Add(ice);
				}
			}
		}
		foreach (GridTileIce ice in ices)
		{
			ice.DoExplode();
		}
	}

	//************************************************************
	// Entities
	//************************************************************
	public void RemoveAllEntities<T>(bool includeInactive, GameObject root) where T : Component
	{
		if (root == null)
		{
			return;
		}
		// includeInactive finds entities the optimizer has switched off.
		foreach (T entity in root.GetComponentsInChildren<T>(includeInactive))
		{
			// Taken out of the optimizer before Destroy so its lists drop the object at once.
			OptimizerDel(entity.gameObject);
			Destroy(entity.gameObject);
		}
	}

	public void AddToRespawnListTiles(GridTile tile)
	{
		if (!m_respawnListTiles.Contains(tile))
		{
			m_respawnListTiles.Add(tile);
		}
	}

	public void UnrefInstanceFromRespawnListEntities(Transform instance)
	{
		foreach (RespawnEntity entity in m_respawnListEntities)
		{
			// An unlinked entry is recreated by the next RespawnLevel.
			if (entity.m_currInstance == instance)
			{
				entity.m_currInstance = null;
			}
		}
	}

	// what the player destroyed since the last checkpoint comes back
	void RespawnLevel()
	{
		// The list is copied and cleared first, so tiles added again during Respawn are kept for
		// the next revival.
		GridTile[] tiles = m_respawnListTiles.ToArray();
		m_respawnListTiles.Clear();
		foreach (GridTile tile in tiles)
		{
			tile.Respawn();
		}

		LevelLayer entities = g_AllLevels.GetSelLevel().GetEntitiesLayer();
		foreach (RespawnEntity entity in m_respawnListEntities)
		{
			if (entity.m_currInstance == null)
			{
				GridPos gridPos = new GridPos(entity.m_initPos);
				// The entity id is read again from the level file at the recorded start position.
				entity.m_currInstance = SpawnEntity(entities.GetTile(gridPos.x, gridPos.y), gridPos);
			}
		}
	}

	//************************************************************
	// Player
	//************************************************************
	public void SpawnPlayer(Vector3 playerPos, bool doFX)
	{
		// Only one player exists: the old one is removed first.
		if (m_playerInstance != null)
		{
			OptimizerDel(m_playerInstance.gameObject);
			Destroy(m_playerInstance.gameObject);
			m_playerInstance = null;
		}

		// doFX marks a revival: destroyed things come back and the checkpoint counter rises before
		// the new player is made.
		if (doFX)
		{
			RespawnLevel();
			m_checkpointCounter++;
			// clears the spawn point before the player stands there
			if (m_lastCheckpoint)
			{
				m_lastCheckpoint.CheckpointSpawn();
			}
		}

		m_playerInstance = ((Transform)Instantiate(m_playerSuit, playerPos, Quaternion.identity)).GetComponent<ControlPlayer>();
		m_playerInstance.m_isDead = false;
		OptimizerAdd(m_playerInstance.gameObject);

		if (m_sound)
		{
			// During a boss fight the boss song plays again.
			m_sound.m_songType = m_inBossFight ? SongType.Boss : SongType.Level;
		}

		if (doFX)
		{
			SoundMan.Play(m_sound.m_checkpointSpawn, playerPos);
			if (m_spawnPlayerFX != null)
			{
				Transform fx = (Transform)Instantiate(m_spawnPlayerFX, playerPos + new Vector3(0, 0, -1), Quaternion.identity);
				// The effect removes itself after 5 seconds.
				Destroy(fx.gameObject, 5f);
			}
		}
	}

	public void SetLastCheckpoint(ControlCheckpoint checkpoint)
	{
		m_lastCheckpoint = checkpoint;
		// Next revivals happen at the checkpoint.
		m_lastPlayerPos = checkpoint.transform.position;
	}

	// the dying player sets m_restartPlayer; after its death the player comes back or the game is over
	void UpdateRestartPlayer(float dt)
	{
		if (m_restartPlayer <= 0)
		{
			return;
		}
		// A value of 2 means a fresh death: it becomes 1 and the 2-second delay starts, so the
		// countdown begins on the next frame.
		if (m_restartPlayer > 1)
		{
			m_restartPlayer = 1;
			m_restartTimer = m_restartPlayerDelay;
			return;
		}
		m_restartTimer -= dt;
		if (m_restartTimer > 0f)
		{
			return;
		}
		m_restartPlayer = 0;
		// After the level has ended, the player is not brought back and there is no game over.
		if (m_endOfLevel || m_endOfLevelActivated)
		{
			return;
		}
		if (m_lifeCur > 0)
		{
			SpawnPlayer(m_lastPlayerPos, true);
		}
		else
		{
			m_gameOver = true;
			m_userInterface.SendMessage("GameOver", SendMessageOptions.DontRequireReceiver);
		}
	}

	//************************************************************
	// Rewards
	//************************************************************
	public static void ResetGameCounters()
	{
		// Static fields keep their values from one GridWorld to the next until they are reset
		// here.
		m_pointsCounter = 0;
		m_gemsCounter = 0;
		m_gemsTaken = 0;
		m_keysCounter = 0;
		m_starsTaken = 0;
		m_starsTakenCount = 0;
		m_openedChestsCounter = 0;
		m_isStampCollectedInGame = false;
		m_distanceCounter = 0;
		m_distanceOffset = 0;
	}

	/// <summary>
	/// Counts a reward taken at the transform; points and gems are multiplied by the combo, and a
	/// text goes to the combo message of the HUD.
	/// </summary>
	public void GiveRewards(PlumeType type, int amount, Transform where, int multiplier, string text)
	{
		// A multiplier below 1 counts as 1: 10 points at combo 3 give 30, and at combo 0 they give
		// 10.
		int value = amount * Mathf.Max(1, multiplier);
		switch (type)
		{
			case PlumeType.Points:
				m_pointsCounter += value;
				break;
			case PlumeType.Gems:
				m_gemsCounter += value;
				m_gemsTaken++;
				break;
			case PlumeType.Stamps:
				m_isStampCollectedInGame = true;
				break;
			case PlumeType.Key:
				// Keys ignore the multiplier and always add at least one.
				m_keysCounter += Mathf.Max(1, amount);
				break;
			case PlumeType.Chest:
				m_openedChestsCounter++;
				break;
			case PlumeType.Token:
				// Tokens go straight into the current player's save data.
				g_SaveData.m_curPlayer.AddTokens(Mathf.Max(1, amount));
				break;
		}
		// An empty text leaves the previous combo message.
		if (!string.IsNullOrEmpty(text))
		{
			m_comboMsg = text;
		}
	}

	public void GiveKey(Transform where)
	{
		GiveRewards(PlumeType.Key, 1, where, 1, string.Empty);
	}

	public void GiveStamps(int stamps, Transform where)
	{
		GiveRewards(PlumeType.Stamps, stamps, where, 1, string.Empty);
	}

	// a chest takes one key
	public void OpenChest(GameObject chest)
	{
		// A chest opened without a key leaves the count at 0.
		m_keysCounter = Mathf.Max(0, m_keysCounter - 1);
		GiveRewards(PlumeType.Chest, 1, chest.transform, 1, string.Empty);
	}

	public virtual void AddStar(int num)
	{
		if (num < 0)
		{
			return;
		}
		// Star 2 is bit 4; taking it again changes nothing.
		if ((m_starsTaken & (1 << num)) == 0)
		{
			m_starsTaken |= 1 << num;
			m_starsTakenCount++;
		}
	}

	//************************************************************
	// Boss fight
	//************************************************************
	public bool StartBossFight()
	{
		// Refused on a level without a boss, during a fight or after a win.
		if (m_bossFight == null || m_inBossFight || m_bossFightWon)
		{
			return false;
		}
		m_inBossFight = true;
		// The row where the fight starts is stored for ContinueBossFight; -1 without a player.
		m_bossFightRow = m_playerInstance != null ? new GridPos(m_playerInstance.transform.position).y : -1;
		if (m_sound)
		{
			m_sound.m_songType = SongType.Boss;
		}
		// The boss is reset before the intro cutscene starts and the boss HUD is shown.
		m_bossFight.InitBoss();
		EnterCutsceneState(CutsceneState.C4_WaitPlayer);
		m_userInterface.SendMessage("ShowBossHUD", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	public void ContinueBossFight()
	{
		if (m_bossFight != null && m_inBossFight)
		{
			m_bossFight.SendMessage("ContinueBossFight", SendMessageOptions.DontRequireReceiver);
			// the bar that the player's death hid comes back
			m_userInterface.SendMessage("ShowBossHUD", SendMessageOptions.DontRequireReceiver);
			// a fight start further down the level opens the boss's next part with its intro
			int row = m_playerInstance != null ? new GridPos(m_playerInstance.transform.position).y : m_bossFightRow;
			// A player who comes back at the same row gets no new intro, and none starts while
			// another cutscene runs.
			if (row != m_bossFightRow && m_cutsceneState == CutsceneState.None)
			{
				m_bossFightRow = row;
				EnterCutsceneState(CutsceneState.C4_WaitPlayer);
			}
		}
	}

	/// <summary>
	/// The boss is beaten: its star (the one past the level's stars) appears at the position.
	/// </summary>
	public void WinBossFight(Vector3 starPos)
	{
		if (m_bossFightWon)
		{
			return;
		}
		m_bossFightWon = true;
		m_inBossFight = false;
		if (m_sound)
		{
			m_sound.m_songType = SongType.Level;
		}
		if (m_bossFight != null)
		{
			m_bossFight.FinishBoss();
		}

		LevelData level = g_AllLevels.GetSelLevel();
		// The boss star comes after the level's stars: with 3 listed stars it is number 3, the
		// fourth.
		int starNum = level.m_stars != null ? level.m_stars.Length : 0;
		// Created on the next Update by SpawnNewBonuses; GetStarAt decides whether it is golden.
		m_newBonuses.Add(new NewBonus(level.GetStarAt(starNum) == StarType.Golden ? m_bonusStarGolden : m_bonusStar, starNum, starPos));
		m_starsTotal++;

		EnterCutsceneState(CutsceneState.C3_Victory);
	}

	//************************************************************
	// End of level
	//************************************************************
	public virtual bool EndOfLevelActivated()
	{
		// a boss level's exit opens once the fight is won
		if (m_endOfLevelActivated || m_gameOver || (m_isBossLevel && !m_bossFightWon))
		{
			return false;
		}
		m_endOfLevelActivated = true;
		// Update counts this down and sends EndOfLevel when it runs out.
		m_endOfLevelTimer = m_endOfLevelDelay;
		if (m_sound)
		{
			m_sound.m_songType = SongType.None;
		}
		return true;
	}

	//************************************************************
	// Cutscenes
	//************************************************************
	public void EnterCutsceneState(CutsceneState state)
	{
		// The HUD is hidden only when a cutscene starts from none and shown only when one ends;
		// moving between two states sends nothing.
		if (m_cutsceneState == CutsceneState.None && state != CutsceneState.None)
		{
			m_userInterface.SendMessage("HideInGameHUD", SendMessageOptions.DontRequireReceiver);
		}
		else if (m_cutsceneState != CutsceneState.None && state == CutsceneState.None)
		{
			m_userInterface.SendMessage("ShowInGameHUD", SendMessageOptions.DontRequireReceiver);
		}
		m_cutsceneState = state;
		m_cutsceneCurTime = 0f;

		// Reaching C2_End asks for the end of the level, which EndOfLevelActivated may still
		// refuse.
		if (state == CutsceneState.C2_End)
		{
			EndOfLevelActivated();
		}
	}

	void UpdateCutsceneState(float dt)
	{
		if (m_cutsceneState == CutsceneState.None)
		{
			return;
		}
		m_cutsceneCurTime += dt;
		switch (m_cutsceneState)
		{
			// the end of the last level: the player walks out
			case CutsceneState.C2_Move:
				// Move 1 s, dig 1 s, open 1.5 s, then C2_End for one frame; C2_Wait has no case
				// and stays until another state is entered.
				if (m_cutsceneCurTime > 1f) EnterCutsceneState(CutsceneState.C2_Dig);
				break;
			case CutsceneState.C2_Dig:
				if (m_cutsceneCurTime > 1f) EnterCutsceneState(CutsceneState.C2_Open);
				break;
			case CutsceneState.C2_Open:
				if (m_cutsceneCurTime > 1.5f) EnterCutsceneState(CutsceneState.C2_End);
				break;
			case CutsceneState.C2_End:
				EnterCutsceneState(CutsceneState.C2_Wait);
				break;

			// the boss is beaten
			case CutsceneState.C3_Victory:
				// The victory lasts 2 s and the wait 0.5 s before the HUD comes back.
				if (m_cutsceneCurTime > 2f) EnterCutsceneState(CutsceneState.C3_Wait);
				break;
			case CutsceneState.C3_Wait:
				if (m_cutsceneCurTime > 0.5f) EnterCutsceneState(CutsceneState.None);
				break;

			// the boss comes in: the camera shows the boss and comes back to the player
			case CutsceneState.C4_WaitPlayer:
				// With the default 2 s focus, the intro lasts about 0.5 + 2 + 0.5 + 1 = 4 s, a
				// little more because each step waits for a frame past its time.
				if (m_cutsceneCurTime > 0.5f) EnterCutsceneState(CutsceneState.C4_FocusBoss);
				break;
			case CutsceneState.C4_FocusBoss:
				if (m_cutsceneCurTime > m_cutsceneFocusBossTime) EnterCutsceneState(CutsceneState.C4_WaitBoss);
				break;
			case CutsceneState.C4_WaitBoss:
				if (m_cutsceneCurTime > 0.5f) EnterCutsceneState(CutsceneState.C4_FocusPlayer);
				break;
			case CutsceneState.C4_FocusPlayer:
				if (m_cutsceneCurTime > 1f) EnterCutsceneState(CutsceneState.None);
				break;
		}
	}

	//************************************************************
	// Camera
	//************************************************************
	void UpdateCamera(float dt)
	{
		if (m_grid == null)
		{
			return;
		}
		Vector3 target;
		float distance = m_camDistance;
		// During the boss focus and wait, the target is the boss plus its offset, and the offset's
		// z brings the camera closer: a z of 4 gives a distance of 10.
		if ((m_cutsceneState == CutsceneState.C4_FocusBoss || m_cutsceneState == CutsceneState.C4_WaitBoss) && m_bossFight != null && m_bossFight.m_bossCharacter != null)
		{
			target = m_bossFight.m_bossCharacter.transform.position + m_bossFight.m_bossFocusDeltaPos;
			distance -= m_bossFight.m_bossFocusDeltaPos.z;
		}
		else if (m_playerInstance != null)
		{
			// Only the height follows the player; x stays at the middle column, for 9 columns x =
			// 0.
			target = new Vector3((m_gridW - 1) * 0.5f - 4f, m_playerInstance.transform.position.y, 0f);
		}
		else if (m_firstCamUpdate)
		{
			// Before the first player exists, the camera starts at the spawn height.
			target = new Vector3((m_gridW - 1) * 0.5f - 4f, m_lastPlayerPos.y, 0f);
		}
		else
		{
			// With no player, the camera holds its place.
			target = new Vector3(m_camPos.x, m_camPos.y, 0f);
		}

		// the sleeping player is looked at closer
		if (m_camZoomTimer > 0f)
		{
			m_camZoomTimer -= dt;
			distance *= 0.75f;
		}

		Vector3 camPos = new Vector3(target.x, target.y, -distance);
		if (m_firstCamUpdate)
		{
			// The first update snaps so the level does not open with a long pan.
			m_camPos = camPos;
			m_firstCamUpdate = false;
		}
		else
		{
			// Mathf.Min keeps the factor at most 1 on a long frame, so the camera never passes its
			// target.
			m_camPos = Vector3.Lerp(m_camPos, camPos, Mathf.Min(1f, dt * m_camFollowSpeed));
		}

		// rumble: high frequency shakes, low frequency sways
		Vector3 rumble = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * (m_camRumbleAmountHF * 0.1f)
			+ new Vector3(Mathf.Sin(Time.time * 7f), Mathf.Sin(Time.time * 5f), 0f) * (m_camRumbleAmountLF * 0.15f);
		// Shake of 1 dies out in 0.5 s; sway of 1 in 1 s.
		m_camRumbleAmountHF = Mathf.Max(0f, m_camRumbleAmountHF - dt * 2f);
		m_camRumbleAmountLF = Mathf.Max(0f, m_camRumbleAmountLF - dt);

		// Rumble is added only to the transform, so it never builds up in the eased position.
		transform.position = m_camPos + rumble;
	}

	//************************************************************
	// Optimizer: objects far from the camera are switched off
	//************************************************************
	public void OptimizerAdd(GameObject obj)
	{
		// Adding an object twice does nothing.
		if (obj != null && m_optimizerSet.Add(obj))
		{
			m_optimizerList.Add(obj);
		}
	}

	public void OptimizerDel(GameObject obj)
	{
		if (obj != null && m_optimizerSet.Remove(obj))
		{
			m_optimizerList.Remove(obj);
		}
	}

	// the level is reloaded: what the optimizer tracks goes with it (the endless power-ups have no other root)
	public void OptimizerClear()
	{
		// Every tracked object is destroyed, including those not under m_levelRoot.
		foreach (GameObject obj in m_optimizerList)
		{
			if (obj != null)
			{
				Destroy(obj);
			}
		}
		m_optimizerSet.Clear();
		m_optimizerList.Clear();
	}

	void UpdateOptimizer()
	{
		float camY = transform.position.y;
		// Walking backward lets RemoveAt drop entries without skipping the next one.
		for (int i = m_optimizerList.Count - 1; i >= 0; i--)
		{
			GameObject obj = m_optimizerList[i];
			// Destroyed objects compare equal to null and are dropped from both collections.
			if (obj == null)
			{
				m_optimizerSet.Remove(obj);
				m_optimizerList.RemoveAt(i);
				continue;
			}
			// Only the height difference counts, as the level scrolls vertically.
			bool near = Mathf.Abs(obj.transform.position.y - camY) <= m_optimizerRows;
			// SetActive is called only when the state changes.
			if (obj.activeSelf != near)
			{
				obj.SetActive(near);
			}
		}
	}
}
