using UnityEngine;

public class ControlBossW3WeakPoint : ControlBase
{
    /// <summary>
    /// Forwards to the boss three levels up, so energy lives in one place.
    /// </summary>
    public override int Die(DieMode mode)
    {
        // pass on message to boss
        return transform.parent.parent.parent.GetComponent<ControlBossW3>().Die(mode);
    }
}
