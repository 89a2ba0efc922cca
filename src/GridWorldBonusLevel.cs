using UnityEngine;

public class GridWorldBonusLevel : GridWorld
{
	//************************************************************
	// Level
	//************************************************************
	protected override void	SelectCurrentLevel()
	{
		// No powerup in this level
		g_Globals.m_gadget = Gadget.None;
				
		// You won't die in this level
		g_AllLevels.SetGameMode(GameMode.BonusStage);
		
		// The bonus stage always plays the single bonus level; gadget and game mode must be set
		// before it is selected.
		g_AllLevels.SetSelLevelData(g_AllLevels.m_bonusLevel);
		
		m_playerSuit 		= ((GameObject)Resources.Load("Suits/Player")).transform;
	}
}
