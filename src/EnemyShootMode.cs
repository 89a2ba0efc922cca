/// <summary>
/// Selects the trigger rule ControlEnemy.UpdateIA uses for shots or attack jumps.
/// </summary>
public enum EnemyShootMode
{
	Never,
	PlayerOnSightColumn,
	PlayerOnSightLine,
	FireAtWill,
	PlayerAtLine,
	AttackJump,
	Shoot4AndRotate
}
