/// <summary>
/// Progress of a world or level save block. Clean is the zero value of WorldState and LevelState
/// (Locked): a block that was never reached, left out when saving.
/// </summary>
public enum CompletionState
{
	Clean = 0,
}
