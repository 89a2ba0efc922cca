// Ids of the level editor's tile categories that the code tests in the entities layer.
public static class LevelEditorCategoryID
{
	public const int StarGoal = (int)EntityType.ent_star_goal;
}
