/// <summary>
/// Describes one background-object animation: its kind, a speed and an amount. GetCopy duplicates
/// it and negates the speed for a mirrored copy, so speed 2 becomes -2 while the amount stays the
/// same.
/// </summary>
public class LevelObjAnim
{
    public enum Type
    {
        None            = 0,
        SlideH          = 1,
        SlideV          = 2,
        Scale           = 3,
        Rotate          = 4,
    }


    /// <summary>
    /// None is the default before the constructor assigns the kind.
    /// </summary>
    public        Type          m_type          =   Type.None;
    public        float         m_speed         =   1;
    public        float         m_amount        =   1;
    
    public LevelObjAnim (Type type, float speed, float amount)
    {
        m_type = type;
        m_speed = speed;
        m_amount = amount;
    }
    
    public LevelObjAnim GetCopy (bool isInverted = false)
    {
        if (isInverted != true)
        {
            return new LevelObjAnim (m_type, m_speed, m_amount);
        }
        return new LevelObjAnim (m_type, m_speed * -1, m_amount);
    }
}
