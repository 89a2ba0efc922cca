/*
 * A weak point childed to the boss stomp-checks players each physics step while the parent
 * ControlBossW7 is open and out of its grace period, and forwards all damage to it.
 */
using UnityEngine;

public class ControlBossW7WeakPoint : ControlBase
{
    public Transform m_visual;

    private void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;

        if (!transform.parent.GetComponent<ControlBossW7>().m_bossInvulnerable
            && (transform.parent.GetComponent<ControlBossW7>().m_bossInvulnerableTime <= 0))
        {
            float killRadius = 0.25f;
            LayerMask mask = 1024;
            Collider[] overlaps = Physics.OverlapSphere(transform.position, killRadius, mask);

            for (int i = 0; i < overlaps.Length; i++)
            {
                ControlPlayer player = overlaps[i].gameObject.GetComponent<ControlPlayer>();
                if (player != null)
                {
                    // An airborne player more than 0.5 above the point is bounced with a stronger
                    // push than the body stomp and damages the boss; a player at or below that
                    // height dies, while a grounded one above it is left alone.
                    if (!player.m_onGround && player.transform.position.y > transform.position.y + 0.5f)
                    {
                        player.rigidbody.AddRelativeForce(new Vector3(0, 2500, 0));
                        transform.parent.GetComponent<ControlBossW7>().Die(DieMode.SmashCharacter);
						continue;
                    }

                    if (player.transform.position.y <= transform.position.y + 0.5f)
                    {
                        player.Die(DieMode.Alone);
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Console.Log("WEAK POINT ON TRIGGER ENTER");
    }

    public override int Die(DieMode mode)
    {
        Console.Log("WEAK POINT DIE");

        // Damage from any source goes to the parent boss, and its 0 or 1 result is returned.
        return transform.parent.GetComponent<ControlBossW7>().Die(mode);
    }
}
