/*
 * Maps world position (-4, -3) to grid column 0 and row 3, and maps the grid position back to the
 * same vector.
 */
using UnityEngine;
using Xunit;

public class GridPosTests
{
	[Fact]
	public void WorldAndGridPositionsMapBothWays()
	{
		var pos = new GridPos(new Vector3(-4f, -3f, 0f));

		Assert.Equal(0, pos.x);
		Assert.Equal(3, pos.y);
		Assert.Equal(new Vector3(-4f, -3f, 0f), pos.GridToVector3());
	}
}
