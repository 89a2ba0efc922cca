/*
 * Forwards any Die on this part to the parent boss's Die.
 */
using UnityEngine;

public class ControlBossW2WeakPoint : ControlBase
{
    public override int Die(DieMode mode)
    {
        return transform.parent.GetComponent<ControlBossW2>().Die(mode);
    }
}
