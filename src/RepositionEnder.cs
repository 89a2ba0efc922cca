using UnityEngine;

// the tab that closes a refilled list: once added, the list's grid lays its tabs out again, the
// ender last
public class RepositionEnder : MonoBehaviour
{
	public void repositionEnder()
	{
		UIGrid grid = NGUITools.FindInParents<UIGrid>(transform.parent != null ? transform.parent.gameObject : gameObject);
		grid.repositionNow = true;
	}
}
