/*
 * Builds endless-mode levels by joining a begin block, random suit blocks each preceded by a
 * power-up glue, optional bonus and key glues, and an ender block into one LevelData, then spawns
 * suit power-ups from its tiles. Start sorts each suit's block list by difficulty, and BlockInfo
 * picks an index from a window of that list set by the static difficulty level.
 * EndOfLevelActivated starts a cutscene and a 1.5 second timer that Update counts down before
 * calling LoadNextLevel. LoadNextLevel raises the difficulty, destroys the scene roots, clears the
 * tracking lists and rebuilds through SelectCurrentLevel then CreateCurrentLevel, which also lays
 * sky columns and background planes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// world with infinit played generation

// difficulty 0 new blocks are easier
// difficulty 1 new blocks are harder

public class GridWorldEndless : GridWorld 
{
	/// <summary>
	/// Added to the difficulty on each LoadNextLevel and capped at 1.0, so starting from 0 the cap
	/// is reached after about ten loads.
	/// </summary>
	public const float m_endlessDifficultyInc 	= 0.1f;
	/// <summary>
	/// Width of the slice of a sorted block list, as a fraction, that one random pick may land in;
	/// BlockInfo shows the arithmetic.
	/// </summary>
	public const float m_endlessDifficultyWindow = 0.5f;	// window of new block difficulty
	
	/// <summary>
	/// Static, so the value is shared by all instances and outlives a single level; in this file
	/// only LoadNextLevel changes it.
	/// </summary>
	public static float m_endlessDifficultyLevel = 0.0f;
	
	public Transform			m_bonusSuitPower;
	/// <summary>
	/// Compared with the summed scenery heights of added pieces; the check runs before each piece
	/// is added, so the final height can exceed it.
	/// </summary>
	public int					m_levelSizeBudget		= 100;
	
	// bg
	public Texture2D 			m_worldBackground;
	/// <summary>
	/// Grid position of the background planes' top-left corner, converted in createBackgroundSky
	/// with the same offsets GridPos uses.
	/// </summary>
	public Vector3				m_worldBackgroundPosition;
	public Vector2				m_worldBackgroundSize;
	/// <summary>
	/// Chooses m_backgroundMaterialAdd over m_backgroundMaterial for each background plane.
	/// </summary>
	public bool					m_worldBackgroundIsAdditive;
	
	/// <summary>
	/// Upper bound on suit blocks per level, and also the stride that keeps glue IDs (i plus this)
	/// and key IDs (i plus twice this) apart from block IDs.
	/// </summary>
	public int					m_numberOfBlocks;	
	
	// backgrounds..
	public Transform[]    		m_endlessBackgrounds = null;
	
	// test block code
	[HideInInspector]
	public	 GridWorldEndlessTest	m_testBlock		= null;
	
	[HideInInspector]
	public	 GridWorldEndlessSettings	m_settings		= null;
		
	// suts..
	[HideInInspector]
	public Transform[]		m_suits		= null;
	
	/// <summary>
	/// Filled from the player's selection in SelectCurrentLevel; it limits both the random suit of
	/// each block and the suits a glue may offer.
	/// </summary>
	[HideInInspector]
	public Gadget[]			m_selectedSuits	= null;
	
	private bool			m_createdBackground;
	/// <summary>
	/// Seconds left before LoadNextLevel; EndOfLevelActivated sets it to 1.5 and Update counts it
	/// down, while zero or below means nothing is pending.
	/// </summary>
	private float			m_nextLevelTimer;
	
	/// <summary>
	/// One random block choice; duplicate checks compare all three fields, so an inverted copy of a
	/// used block counts as different.
	/// </summary>
	private struct BlockInfo
	{
		public int m_suitIndex;
		public int m_blockIndex;
		public bool m_inverted;
		
		/// <summary>
		/// Picks a suit, then a block index within the difficulty window of that suit's sorted
		/// list, then an optional horizontal flip.
		/// </summary>
		public BlockInfo(bool canInvert, Gadget[] possibleSuits, float difficultyLevel, float difficultyWindow)
		{
			if(possibleSuits != null)
			{
				// Uniform choice among the allowed suits, cast from Gadget to an index into
				// m_endlessBlocks.
				m_suitIndex = (int)possibleSuits[UnityEngine.Random.Range(0, possibleSuits.Length)];
			}
			else
			{
				// pick one suit
				m_suitIndex = UnityEngine.Random.Range(0, 8);
			}
			
			
			
			// Worked example with difficulty 0.4, window 0.5 and 11 blocks: min is 0.2 and max
			// 0.7, giving Range(round(2.0), round(7.7)) = Range(2, 8), so indices 2 to 7; at
			// difficulty 1.0 the range is Range(5, 11), which reaches the last index because the
			// integer Range excludes its upper bound.
			float minDifficultyIndex = difficultyLevel * (1.0f - difficultyWindow);
			float maxDifficultyIndex = minDifficultyIndex + difficultyWindow;
			m_blockIndex = UnityEngine.Random.Range((int)Mathf.Round(minDifficultyIndex * (g_AllLevels.m_endlessBlocks[m_suitIndex].Count - 1)),(int)Mathf.Round(maxDifficultyIndex * (g_AllLevels.m_endlessBlocks[m_suitIndex].Count - 0)));
			
			// maybe invert horizontal
			if(canInvert)
			{
				// Even odds of flipping when inversion is allowed.
				m_inverted = UnityEngine.Random.Range(0, 2) == 0 ? false : true;
			}
			else
			{
				m_inverted = false;
			}
		}
	};
	
	public override void	Start()
	{		
		// debug here for testmode..
		m_cubeFrozenWater	= null;
		
		// Clearing these here means the test-block branch of SelectCurrentLevel sees no test
		// component.
		m_testBlock			= null;
		
		m_settings			= null;
		
		
		
		// sort allowed blocks..
		bool filterBlocks = true;
		if(filterBlocks)
		{
			// for every suit..
			for(int i = 0; i < 10; ++i)
			{
				// An in-place ascending sort by m_difficulty of the first ten shared suit lists,
				// so a list index becomes a difficulty rank for BlockInfo's window; empty lists
				// are skipped.
				if(g_AllLevels.m_endlessBlocks[i].Count > 0)
				{
					// sort
					g_AllLevels.m_endlessBlocks[i].Sort((LevelData levelA, LevelData levelB) => levelA.m_difficulty.CompareTo(levelB.m_difficulty));
				}
			}
		}
		
		
		

		// GUI
		base.Start();
		
		// Record tabs are built once here; LoadNextLevel does not rebuild them.
		CreateRecordTabs();
		
		// bon
		m_suits = new Transform[g_Globals.m_gadgetChar.Length];
		
		// and  suits
		for(int i = 0; i < g_Globals.m_gadgetChar.Length; ++i)
		{
			Gadget suitType = (Gadget)i;
			
			// Prefab name is "Suits/Player", plus the gadget name unless it is None, plus "Super"
			// when the player owns the super version of that suit.
			string suitName = "Suits/Player" + (suitType != Gadget.None ? suitType.ToString() : string.Empty) + (g_SaveData.m_curPlayer.GetSuitType(i) == SuitType.Super ? "Super" : string.Empty);
			
			// The array index equals the Gadget value, which lets ChangePlayerSuit index it with
			// (int)suit.
			m_suits[i] 		= ((GameObject)Resources.Load(suitName)).transform;
		}
	}
	
	/// <summary>
	/// Returns true only on the first call while m_endOfLevelActivated is unset; later calls return
	/// false and do not restart the timer.
	/// </summary>
	public override bool	EndOfLevelActivated()
	{		
		// already inited the switch?
		if(m_endOfLevelActivated)
		{
			return false;
		}
		
		m_endOfLevelActivated = true;
		EnterCutsceneState(CutsceneState.CE2_EndlessEnd);
		
		// Update calls LoadNextLevel once this reaches zero, giving the end cutscene 1.5 seconds.
		m_nextLevelTimer = 1.5f;
		
		
		
		return true;
	}	
	
	/// <summary>
	/// Assembles the level as a list of LevelData pieces in vertical order, merges them into one
	/// LevelData, makes it the selected level and spawns suit power-ups from its tile layers.
	/// </summary>
	protected override void	SelectCurrentLevel()
	{
		Console.Log("GridWorldEndless: SelectCurrentLevel");
		
		// our level/blocks
		List<LevelData> levels = new List<LevelData>();
		
		// begin block
		levels.Add(g_AllLevels.m_endlessBegin);
		
		// endless mode
		g_AllLevels.SetGameMode(GameMode.Endless);
		
		// for debug..
		bool useEndlessTestBlock = false;
		
		// get selected gadgets
		m_selectedSuits = g_SaveData.m_curPlayer.GetSelectedSuits().ToArray();
		
		// for all current suits
		m_playerSuit = ((GameObject)Resources.Load( "Suits/Player" + (g_Globals.m_gadget != Gadget.None ? g_Globals.m_gadget.ToString() : string.Empty) + (m_testSuitType == SuitType.Normal ? string.Empty : m_testSuitType.ToString()))).transform;
		
		// dummy add from debug..
		if(useEndlessTestBlock && m_testBlock != null && m_testBlock.enabled)
		{
			// Test path: the chosen block with optional glues before and after it, and with
			// m_getAll every later block of that suit, each followed by a copy of the first glue
			// of type 1.
			LevelData block = null;
			
			// get test block ::: need to load level..
			Gadget suitName = m_testBlock.m_suitName;
			// An index past the end falls back to the suit's last block after logging the valid
			// maximum.
			if(g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName].Count > m_testBlock.m_blockIndex && g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName][m_testBlock.m_blockIndex] != null)
			{
				block = g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName][m_testBlock.m_blockIndex].GetCopy(m_testBlock.m_isInverted);
			}
			else
			{
				Console.LogError("Test Block Error: Block Invalid index! Max index = " + (g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName].Count-1));
				Console.LogWarning("Loading Block Index" + (g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName].Count-1));
				block = g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName][g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName].Count-1].GetCopy(m_testBlock.m_isInverted);
			}
			
			// Set IDs			
			block.SetBlockID(1);
			
			// maybe pre-glue ::: FIRST
			if(m_testBlock.m_preGlue)
			{
				LevelData preGlue = null;
				// An invalid glue index only logs an error; the glue is left out and the block is
				// still added.
				if(m_testBlock.m_preGlueIndex < g_AllLevels.m_endlessGlues[(int)m_testBlock.m_preGlueType].Count && g_AllLevels.m_endlessGlues[(int)m_testBlock.m_preGlueType][m_testBlock.m_preGlueIndex] != null)
				{
					preGlue = g_AllLevels.m_endlessGlues[(int)m_testBlock.m_preGlueType][m_testBlock.m_preGlueIndex].GetCopy(false);
					
					// adjust suits
					List<Gadget> possibleSuits = GetPossibleSuits(block);
					
					// only use suits we selected...
					List<Gadget> selectedSuits = new List<Gadget>();
					// The pre-glue offers only the selected suits the block allows, while the
					// post-glue further down gets every allowed suit unfiltered.
					for(int i = 0; i < m_selectedSuits.Length; ++i)
					{
						if(possibleSuits.Contains(m_selectedSuits[i]))
						{
							selectedSuits.Add(m_selectedSuits[i]);
						}
					}
					
					// sets available suits
					preGlue.SetSuitsPower(suitName, selectedSuits);
					
					// append
					levels.Add(preGlue);
				}
				else
				{
					Console.LogError("Test Block Error: Pre-Glue Invalid index!");
				}
				
			}
			
			// add block
			if(block != null)
			{
				levels.Add(block);
			}
			
			// maybe post-glue
			if(m_testBlock.m_postGlue)
			{
				LevelData postGlue = null;
				if(m_testBlock.m_postGlueIndex < g_AllLevels.m_endlessGlues[(int)m_testBlock.m_postGlueType].Count && g_AllLevels.m_endlessGlues[(int)m_testBlock.m_postGlueType][m_testBlock.m_postGlueIndex] != null)
				{
					postGlue = g_AllLevels.m_endlessGlues[(int)m_testBlock.m_postGlueType][m_testBlock.m_postGlueIndex].GetCopy(false);
					
					List<Gadget> possibleSuits = GetPossibleSuits(block);
					
					// sets available suits
					postGlue.SetSuitsPower(suitName, possibleSuits);
					
					// append
					levels.Add(postGlue);
				}
				else
				{
					Console.LogError("Test Block Error: Pos-Glue Invalid index!");
				}
			}
			
			// all following...
			if(m_testBlock.m_getAll)
			{
				if(g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName].Count > m_testBlock.m_blockIndex && g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName][m_testBlock.m_blockIndex] != null)
				{
					// Starts just after m_blockIndex, and each block's ID equals its list index.
					for(int i = m_testBlock.m_blockIndex + 1; i < g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName].Count; ++i)
					{
						block = g_AllLevels.m_endlessBlocks[(int)m_testBlock.m_suitName][i].GetCopy(m_testBlock.m_isInverted);
				
						// Set IDs			
						block.SetBlockID(i);
						
						// add glue with type one.
						LevelData testGlue = g_AllLevels.m_endlessGlues[1][0].GetCopy(false);
						// A null suit list is passed, so this glue gets no suit choices.
						testGlue.SetSuitsPower(suitName, null);
						
						levels.Add(block);
						levels.Add(testGlue);
					}
				}
			}
		}
		else
		{		
			// dummy generation
			LevelData previousGlulz		= null;
			LevelData currentGlulz		= null;
			
			// keep track!
			List<BlockInfo> usedBlocks = new List<BlockInfo>();
			
			// Sum of scenery heights of the pieces added in this loop; the begin and ender blocks
			// are not counted.
			int currentLevelHeight = 0;
			
			// append..
			for(int i = 0; i < m_numberOfBlocks; ++i)
			{
				// wwen budget is used
				if(currentLevelHeight > m_levelSizeBudget)
				{
					// Worked example: with a budget of 100 and height 95, a 20-tall block still
					// goes in, height becomes 115 and the loop stops at the next iteration.
					break;
				}
				
				// Take current level dificulty into consideratio..
				BlockInfo difficultyBlock = new BlockInfo(true, m_selectedSuits, m_endlessDifficultyLevel, m_endlessDifficultyWindow);
								
				// add some randomness
				LevelData permaGlueBlock = null;
				bool permaGlueUp = false;
				// Half of all blocks may get a bonus glue; it is dropped if it alone would push
				// the current height past the budget.
				bool permaGlueMightAdd = UnityEngine.Random.Range(0, 2) == 0 ? false : true;
				if(permaGlueMightAdd)
				{
					// which glue				
					int rndPerma = UnityEngine.Random.Range(0, g_AllLevels.m_endlessGlues[(int)EndlessGlueType.Bonus].Count);
					
					// bottom or top..
					bool invertPerma = UnityEngine.Random.Range(0, 2) == 0 ? false : true;
					
					// append...
					permaGlueBlock = g_AllLevels.m_endlessGlues[(int)EndlessGlueType.Bonus][rndPerma].GetCopy(invertPerma);
					
					// can is be added?
					if(currentLevelHeight + permaGlueBlock.GetSceneryLayer().m_height > m_levelSizeBudget)
					{
						// set null
						permaGlueBlock = null;
					}
					
					// bot or up?
					permaGlueUp = UnityEngine.Random.Range(0, 2) == 0 ? false : true;
				}
				
				// check duplicates..
				int maxTries = 4;
				// Each candidate is rerolled while it matches a used one, but once currentTries
				// exceeds 4 it is accepted anyway, so at most five rerolls happen and a duplicate
				// may still be used.
				int currentTries = 0;
				while(true)
				{
					bool isDifferent = true;
					foreach(BlockInfo used in usedBlocks)
					{
						if(used.m_blockIndex == difficultyBlock.m_blockIndex && used.m_suitIndex == difficultyBlock.m_suitIndex && used.m_inverted == difficultyBlock.m_inverted)
						{	
							// twice in the same scene, malus!
							isDifferent = false;
						}
					}
					
					// The accepted candidate is recorded even when it is a duplicate.
					if(isDifferent || currentTries > maxTries)
					{
						// well..
						usedBlocks.Add(difficultyBlock);
						break;
					}
					
					// new random one
					difficultyBlock = new BlockInfo(true, m_selectedSuits, m_endlessDifficultyLevel, m_endlessDifficultyWindow);
					
					currentTries++;
				}
				
				// something must be available
				if(g_AllLevels.m_endlessBlocks[difficultyBlock.m_suitIndex].Count <= 0)
				{
					// A suit with no blocks uses up this iteration, so fewer than m_numberOfBlocks
					// blocks can result.
					continue;
				}
				
				// tell me about it
				Console.Log("NewBlock - Suit: " + (Gadget)difficultyBlock.m_suitIndex + " Index: " + difficultyBlock.m_blockIndex + " Difficulty: " + g_AllLevels.m_endlessBlocks[difficultyBlock.m_suitIndex][difficultyBlock.m_blockIndex].m_difficulty);
				
				// grab
				currentGlulz = g_AllLevels.m_endlessBlocks[difficultyBlock.m_suitIndex][difficultyBlock.m_blockIndex].GetCopy(difficultyBlock.m_inverted);
				
				// Set IDs
				currentGlulz.SetBlockID(i+1);
				
				// generate dual glue(left/right) glue for every level block
				LevelData newGlulz	= GenerateGlueBlock(currentGlulz,(Gadget)difficultyBlock.m_suitIndex);			
				// Worked example with m_numberOfBlocks 10 and i 2: block ID 3, glue ID 12, key ID
				// 22.
				newGlulz.SetBlockID(i+m_numberOfBlocks);
				
				// will a permaglue be added..
				if(permaGlueBlock != null && permaGlueUp)
				{
					// add above..
					levels.Add(permaGlueBlock);
					// permaGlueUp only decides whether the bonus glue comes before or after the
					// power-up glue; both always come before the block in the list.
					currentLevelHeight += permaGlueBlock.GetSceneryLayer().m_height;
				
					// add new glue above
					levels.Add(newGlulz);
					currentLevelHeight += newGlulz.GetSceneryLayer().m_height;
				}
				else if(permaGlueBlock != null && !permaGlueUp)
				{
					// add standard glue..
					levels.Add(newGlulz);
					currentLevelHeight += newGlulz.GetSceneryLayer().m_height;
				
					// add glue
					levels.Add(permaGlueBlock);
					currentLevelHeight += permaGlueBlock.GetSceneryLayer().m_height;
				}
				else
				{
					// just add as is
					levels.Add(newGlulz);
					currentLevelHeight += newGlulz.GetSceneryLayer().m_height;
				}

				// The block follows its glue, so the glue's suit choices sit ahead of the block
				// that needs them.
				levels.Add(currentGlulz);
				currentLevelHeight += currentGlulz.GetSceneryLayer().m_height;

				// maybe add key
				if(currentGlulz.m_hasKey)
				{
					// Only blocks flagged m_hasKey get a random key piece from glue list 4, added
					// right after the block with a random flip.
					int keyBlock 		= UnityEngine.Random.Range(0, g_AllLevels.m_endlessGlues[4].Count);	// 4 for keys!
					LevelData newKey	= g_AllLevels.m_endlessGlues[4][keyBlock].GetCopy(UnityEngine.Random.Range(0, 2) == 0 ?  false : true);			
					newKey.SetBlockID(i+m_numberOfBlocks*2);
					
					// add this too
					levels.Add(newKey);
					currentLevelHeight += newKey.GetSceneryLayer().m_height;
				}
							
			}			
		}
				
		// exit block			
		levels.Add(g_AllLevels.m_endlessEnder);
		
		// actual level
		LevelData selectedLevel = new LevelData(levels);
		
		// create mass background items
		m_bgRepCount = (int)(selectedLevel.GetSceneryLayer().m_tiles.GetLength(0) / m_bgRepHeight) + 2 ;
		
		// set the level
		g_AllLevels.SetSelLevelData(selectedLevel);
		
		// generate power up spawns
		LevelData levelData	= g_AllLevels.GetSelLevel();
		// Layers of the merged level share one grid, so the same tileY, tileX index refers to the
		// same cell in each.
		LevelLayer entLayer = levelData.GetEntitiesLayer();
		LevelLayer sceLayer	= levelData.GetSceneryLayer();
		LevelLayer liqLayer	= levelData.GetLiquidLayer();		
		LevelLayer truLayer = levelData.GetIALayer();		
		
		// Iterate Level and search for tiles
		for(int tileY = 0; tileY < entLayer.m_tiles.GetLength(0); ++tileY)
		{
			// Tiles are indexed [row, column], so dimension 0 is height and dimension 1 is width.
			for(int tileX = 0; tileX < entLayer.m_tiles.GetLength(1); ++tileX)
			{					
				// Converted with GridToVector3, so cell (tileX, tileY) spawns at world (tileX - 4,
				// -tileY, 0).
				GridPos gridPos = new GridPos(tileX, tileY);
					
				// PowerUps
				if(entLayer.m_tiles[tileY,tileX] == (int)TileMapping.Gadget)
				{
					// are we allowed to spawn a new one?
					if(sceLayer.m_tiles[tileY, tileX] == (int)TileMapping.Air)
					{
						// instantiate in game..
						Transform gadget = (Transform)GameObject.Instantiate(m_bonusSuitPower, gridPos.GridToVector3(), Quaternion.identity);
					
						// The IA layer tile minus 80 is cast to Gadget, so 83 gives (Gadget)3; a
						// tile of 0 is forced to None instead of a negative cast.
						Gadget gadgetType =  (Gadget)(truLayer.m_tiles[tileY, tileX] - 80);
						if(truLayer.m_tiles[tileY, tileX] == 0)
						{
							gadgetType = Gadget.None;
						}
						 
						gadget.GetComponent<ControlSuitsPower>().m_suit			= gadgetType;
						// Floating unless the cell below holds a tile between GroundLeft and
						// GroundDown; the bounds test keeps the bottom row from reading past the
						// layer and makes it float.
						gadget.GetComponent<ControlSuitsPower>().m_isFloating 	= tileY < sceLayer.m_tiles.GetLength(0) - 1 && sceLayer.m_tiles[tileY + 1, tileX] >= (int)TileMapping.GroundLeft && sceLayer.m_tiles[tileY + 1, tileX] <= (int)TileMapping.GroundDown ? false : true;
						
						// for later reload..
						OptimizerAdd(gadget.gameObject);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Continues the run: the distance counter becomes the new offset, difficulty rises, every
	/// scene root is destroyed and the level is rebuilt in the same component.
	/// </summary>
	public void	LoadNextLevel()
	{
		GridWorld.m_distanceOffset = GridWorld.m_distanceCounter;
					
		// NextRenderSettings
		WorldEndlessRenderSettings.NextRenderSettingsIndex();
		
		// Increase Diffiulty Level
		m_endlessDifficultyLevel = Mathf.Min(m_endlessDifficultyInc + m_endlessDifficultyLevel, 1.0f);
		
		
		int num = 0;
		m_cloudInstances.Clear();
		m_platInstances.Clear();
		m_teleInstances.Clear();
		m_newBonuses.Clear();
		m_bgObj.Clear();
			
		// ...bg
		num = m_backgroundRoot.transform.childCount;
		// Children are visited from last to first by index, then the root is destroyed; Unity's
		// Destroy takes effect at the end of the frame.
		for (int i = num-1;  i >= 0; i--)
        {
            Destroy(m_backgroundRoot.transform.GetChild(i).gameObject);
		}
		Destroy(m_backgroundRoot.gameObject);
		
		// ..scenery
		num = m_sceneryRoot.transform.childCount;
		for (int i = num-1;  i >= 0; i--)
        {
            Destroy(m_sceneryRoot.transform.GetChild(i).gameObject);
		}
		Destroy(m_sceneryRoot.gameObject);
		
		// .. entities, including spawned ones.
		num = m_entitiesRoot.transform.childCount;
		for (int i = num-1;  i >= 0; i--)
        {
            Destroy(m_entitiesRoot.transform.GetChild(i).gameObject);
		}	
		Destroy(m_entitiesRoot.gameObject);
		
		// ...surroundings
		num = m_surroundingsRoot.transform.childCount;
		for (int i = num-1;  i >= 0; i--)
        {
            Destroy(m_surroundingsRoot.transform.GetChild(i).gameObject);
		}		
		Destroy(m_surroundingsRoot.gameObject);
		
		// level
		Destroy(m_levelRoot.gameObject);		
		
		// Cleared before SelectCurrentLevel, which registers freshly spawned power-ups with
		// OptimizerAdd; clearing afterwards would drop them.
		OptimizerClear();
		m_respawnListEntities.Clear();		
		m_respawnListTiles.Clear();
		
		SelectCurrentLevel();
		CreateCurrentLevel();
		
		// Setup Scenery
		m_waterSim = gameObject.GetComponent<WaterSim>();
		// If the water simulation fails to start it is dropped, so later code sees no water.
		if(m_waterSim && !m_waterSim.StartWater(this))
		{
			m_waterSim = null;
		}
			
		// free globals
		GridWorld.m_isStampCollectedInGame				= false;
		
		// Freigeben
		m_gameOver								= false;
		// Reset together so the new level starts playable and camera tracking restarts on the next
		// update.
		m_endOfLevel							= false;
													
		// Bonus Item
		m_bonusLifeActive						= true;
		
		// Set Cam
		m_firstCamUpdate		= true;
	}
	
	
	/// <summary>
	/// Backgrounds are created after base creation, using the selected level's scenery height that
	/// SelectCurrentLevel set.
	/// </summary>
	protected override void CreateCurrentLevel()
	{
		// create all other stuffs
		base.CreateCurrentLevel();
		
		CreateBackgrounds();
	}
	
	public	void	ChangePlayerSuit(Gadget suit, Vector3 playerPos)
	{
		// Indexes the suit prefabs built in Start by Gadget value and sets the global gadget
		// before respawning with effects.
		m_playerSuit			= m_suits[(int)suit];
		g_Globals.m_gadget	= suit;
		
		SpawnPlayerSuit(playerPos, true);	
	}
	
	/// <summary>
	/// Replaces any existing player instance with a fresh, living one of m_playerSuit and registers
	/// it with the optimizer.
	/// </summary>
	public void SpawnPlayerSuit(Vector3 playerPos, bool doFX)
	{
		// delete
		if(m_playerInstance != null)
		{
			Destroy(m_playerInstance.gameObject);
			m_playerInstance = null;
		}
			
		// spawn another one.
		m_playerInstance = (GameObject.Instantiate(m_playerSuit, playerPos, Quaternion.identity) as Transform).GetComponent<ControlPlayer>();
		m_playerInstance.m_isDead = false;
		
		OptimizerAdd(m_playerInstance.gameObject);				
		
		// spawn effect
		if(doFX && m_spawnPlayerFX != null)
		{
			// sound
			SoundMan.Play(m_sound.m_checkpointSpawn, playerPos);					
			
			// fx
			Transform checkpointFX =  (GameObject.Instantiate(m_spawnPlayerFX, playerPos + new Vector3(0, 0, -1), Quaternion.identity) as Transform);
			// The effect spawns one unit nearer the camera on z and is destroyed after five
			// seconds.
			Destroy(checkpointFX.gameObject, 5f);
		}
	}
	
	// +Logic:
	
	public List<Gadget> GetPossibleSuits(LevelData block)
	{
		// Returns the block's allowed suits only when the first entry is not None, otherwise an
		// empty list; the block's m_allowedSuits needs at least one entry.
		List<Gadget> possibleSuits = new List<Gadget>();
		
		// but are there allowedSuits?
		if(block.m_allowedSuits[0] != Gadget.None)
		{
			// can only use this suits
			for(int i = 0; i < block.m_allowedSuits.Length; ++i)
			{
				// just in case of None/No Suit Change..
				possibleSuits.Add(block.m_allowedSuits[i]);
			}
		}
		
		return possibleSuits;
	}
	
	/// <summary>
	/// Intersects the player's selected suits with those the block allows, shuffles them, picks a
	/// glue type by how many remain and returns a randomly flipped copy of a random glue of that
	/// type.
	/// </summary>
	public	LevelData GenerateGlueBlock(LevelData block, Gadget blockSuit)
	{
		// dual power up only is possible..
		List<Gadget> possibleSuits = GetPossibleSuits(block);
		
		// maybe others are selected also..
		List<Gadget> selectedSuits = new List<Gadget>();
				
		// take all selected and check availability..
		foreach(Gadget suit in m_selectedSuits)
		{
			if(possibleSuits.Contains(suit))
			{
				selectedSuits.Add(suit);
			}
		}
		
		// GetGadgetPower
		Gadget suitType = Gadget.None;
		suitType = blockSuit;
				
		// shuffle
		for(int i = 0; i < selectedSuits.Count; ++i)
		{
			// Fisher-Yates shuffle: position i swaps with a random index from i to Count - 1,
			// since the integer Range excludes its upper bound.
			int rIndex = i + UnityEngine.Random.Range(0, selectedSuits.Count - i);
			Gadget temp = selectedSuits[rIndex];
			selectedSuits[rIndex] = selectedSuits[i];
			selectedSuits[i] = temp;
		}
		
		// which type?
		EndlessGlueType glueType;
		// No matching suit gives PowerUp; one gives PowerUp or PowerUp2 at even odds; two or more
		// give PowerUp 25%, PowerUp2 40% and PowerUp3 35%, and an rnd of exactly 1.0 falls to the
		// last branch.
		if(selectedSuits.Count > 0)
		{
			float rnd = UnityEngine.Random.Range(0.0f, 1.0f);
			if(selectedSuits.Count < 2)
			{
				if(rnd >= 0.0f && rnd < 0.5f)
				{
					glueType = EndlessGlueType.PowerUp;
				}
				else
				{
					glueType = EndlessGlueType.PowerUp2;
				}
			}
			else if(rnd >= 0.0f && rnd < 0.25f)
			{
				glueType = EndlessGlueType.PowerUp;
			}
			else if(rnd >= 0.25f && rnd < 0.65f)
			{
				glueType = EndlessGlueType.PowerUp2;
			}
			else
			{
				glueType = EndlessGlueType.PowerUp3;
			}
		}
		else
		{
			glueType = EndlessGlueType.PowerUp;
		}	
		
		int gIndex 		= UnityEngine.Random.Range(0, g_AllLevels.m_endlessGlues[(int)glueType].Count);
		LevelData gBlock	= g_AllLevels.m_endlessGlues[(int)glueType][gIndex].GetCopy(UnityEngine.Random.Range(0, 2) == 0 ?  false : true);
		// The block's own suit and the shuffled intersection are handed to the glue to set its
		// suit power-ups.
		gBlock.SetSuitsPower(suitType, selectedSuits);
		
		return gBlock;
	}
			
	/// <summary>
	/// Stacks random sky prefabs downward under m_surroundingsRoot until they cover the scenery
	/// height plus 10, then lays the textured background planes when render settings exist.
	/// </summary>
	public void CreateBackgrounds()
	{		
		// catch if no level available..
		if(g_AllLevels.GetSelLevel() == null)
		{
			return;
		}
		
		LevelData selLevel	= g_AllLevels.GetSelLevel();
		LevelLayer sceLayer = selLevel.GetSceneryLayer();
				
		float height		= sceLayer.m_height + 10;
		
		// overlap
		float offsetX		= -10;
		
		float sizeCorrect	= 0;
		
		// Worked example: height 100 and columns of size 40 place skies at y 10, -30, -70 and
		// -110, stopping once offsetX reaches 110; a zero-sized prefab would never advance
		// offsetX.
		while(offsetX <=  height)
		{
			// choose random sky
			Transform copySky = m_endlessBackgrounds[UnityEngine.Random.Range(0, m_endlessBackgrounds.Length)];
			
			// new column			
			float renderSizeX = copySky.renderer.bounds.extents.y * 2;
			float different = renderSizeX;
			if(sizeCorrect == 0)
			{
				// The first column does not move, so it sits at y 10 and the second starts one
				// column size below it.
				different = 0;
			}
			
			sizeCorrect++;
			
			// already moved
			Transform mySky 	= (GameObject.Instantiate(copySky
			, new Vector3(0, -1 * (offsetX+different), 0), Quaternion.Euler(-90,180,0))) as Transform;		
			mySky.gameObject.isStatic = true;
			mySky.parent 		= m_surroundingsRoot.transform;
			
			// offset
			offsetX				+= different;
		}
		
		// check if sky textures are set..
		if(WorldEndlessRenderSettings.m_instance != null)
		{			
			// change things..
			Texture[] skyTextures = WorldEndlessRenderSettings.m_instance.GetBackgroundTextures();
				
			createBackgroundSky(skyTextures);
		}
	}
	
	/// <summary>
	/// Replaces the background planes: the old children are destroyed, then enough quads are
	/// stacked downward, each with a random texture from the non-empty array.
	/// </summary>
	public void createBackgroundSky(Texture[] textures)
	{
		if(g_AllLevels.GetSelLevel() == null)
		{
			return;
		}
		
		// destroy all childs
		int num = m_backgroundRoot.transform.childCount;
		for(int i = num-1; i >= 0; --i)
		{
			Destroy(m_backgroundRoot.transform.GetChild(i).gameObject);	
		}
		
		LevelData selLevel	= g_AllLevels.GetSelLevel();
		LevelLayer sceLayer = selLevel.GetSceneryLayer();
				
		int height 			= sceLayer.m_height;
		// Worked example: height 100 and size.x 20 give 5 + 2 = 7, and the inclusive loop creates
		// 8 planes.
		int repWidth		= (int)(height/m_worldBackgroundSize.x) + 2;
		
		for(int i = 0; i <= repWidth; ++i)
		{				
			GameObject BGplane 	= (GameObject) GameObject.Instantiate(m_prefabQuadBG.gameObject, Vector3.zero, Quaternion.identity);
	
			// remove collider
			if (BGplane.collider != null)
			{
				UnityEngine.Object.Destroy(BGplane.collider);
			}			
			
			BGplane.name 							= "BackPlane_" + (i+1);
			
			// move according to gridpos..
			BGplane.transform.position 				= new Vector3(m_worldBackgroundPosition.x + m_worldBackgroundSize.x*0.5f - 4.5f, -m_worldBackgroundPosition.y - m_worldBackgroundSize.y*0.5f + 0.5f - (i) * m_worldBackgroundSize.y, m_worldBackgroundPosition.z);
			BGplane.transform.localRotation 		= Quaternion.Euler(0, 0, 0);
			BGplane.transform.localScale 			= new Vector3(m_worldBackgroundSize.x, m_worldBackgroundSize.y, 1);
			
			if(!m_worldBackgroundIsAdditive)
			{
				BGplane.renderer.material				= m_backgroundMaterial;
			}
			else
			{
				BGplane.renderer.material				= m_backgroundMaterialAdd;
			}
			
			// copy texture
			BGplane.renderer.material.mainTexture			= textures[UnityEngine.Random.Range(0, textures.Length)];
			
			
			BGplane.transform.parent					= m_backgroundRoot.transform;
		}
		
		
	}
	
	/// <summary>
	/// Moves to the next render settings and rebuilds only the background planes; the sky columns
	/// stay as they are.
	/// </summary>
	public virtual void	OnCheatCodeNextRS()
	{
		// get next index for sky..
		if(WorldEndlessRenderSettings.m_instance != null)
		{
			WorldEndlessRenderSettings.NextRenderSettingsIndex();
			
			// change things..
			Texture[] skyTextures = WorldEndlessRenderSettings.m_instance.GetBackgroundTextures();
				
			createBackgroundSky(skyTextures);
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		// LoadNextLevel runs once, on the frame the timer crosses zero, because the timer then
		// stays at or below zero until set again.
		if(m_nextLevelTimer > 0.0f)
		{
			m_nextLevelTimer -= Time.deltaTime;
			
			if(m_nextLevelTimer <= 0.0f)
			{
				LoadNextLevel();
			}
		}
	}
	
	/// <summary>
	/// Endless levels ignore stars.
	/// </summary>
	public override void AddStar(int num)
	{			
		// an endless doesnt collect stars...
		return;
	}
	
	public override void LateUpdate()
	{
		base.LateUpdate();
	}
	
	public override void FixedUpdate()
	{
		base.FixedUpdate();
	}
	
	// .. GUI
	public Transform			m_recordTabPrefab;
	
	/// <summary>
	/// Shows tabs for saved players whose endless record lies between m_distanceOffset and
	/// m_distanceOffset + m_gridH, in ascending order.
	/// </summary>
	public void	CreateRecordTabs()
	{		
		// our borders on the right side..
		int leftBorderX	= m_distanceOffset;	// spawn will be at PrevCounter
		int rightBorderX = m_distanceOffset + m_gridH;
		
		// get players that match our current scene..
		List<PlayerSaveData> sortedPlayers = new List<PlayerSaveData>();
		foreach(PlayerSaveData psd in g_SaveData.m_allPlayers)
		{
			if(psd.GetEndlessRecord() >= leftBorderX && psd.GetEndlessRecord() <= rightBorderX)
			{
				// add..
				sortedPlayers.Add(psd); 
			}
		}
		
		// sort list
		sortedPlayers.Sort((PlayerSaveData p1,  PlayerSaveData p2) => p1.GetEndlessRecord().CompareTo(p2.GetEndlessRecord()));
		
		// The -999 start lets the first record through the spacing test.
		int	prevEndlessPos = -999;
		
		// iterate
		foreach(PlayerSaveData psd in sortedPlayers)
		{
			// add to visual debug..
			if(Mathf.Abs(psd.GetEndlessRecord()) > 0 && Mathf.Abs(psd.GetEndlessRecord() - prevEndlessPos) > 5)
			{
				// tab for our player...
				{
					prevEndlessPos = psd.GetEndlessRecord();
					
					// show gamesnetwork player ids??
					AddRecordTab(RecordTabType.PlayerRecord, psd.GetEndlessRecord(), psd.GetFacebook().IsConnected() ? psd : null);
				}
			}
		}
	}
	
	public void		AddRecordTab(RecordTabType type, int recordValue, PlayerSaveData psd = null)
	{		
		// would prefere "UIAnchor" instead of direct child, but nonono!
		Transform tab = NGUITools.AddChild(m_gameHUD, m_recordTabPrefab.gameObject).transform;
		// Copies the prefab's scale onto the new HUD child, then configures it with the main
		// camera and the user interface camera.
		tab.transform.localScale = m_recordTabPrefab.transform.localScale;
						
		// DoScale
		tab.GetComponent<AnimRecordTab>().Config(type, recordValue, psd, Camera.main, m_userInterface.GetComponent<Camera>());
	}
}
