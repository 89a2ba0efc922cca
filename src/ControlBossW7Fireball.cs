/*
 * Moves a spawned fireball up and back down along a half sine and kills any player it touches,
 * removing itself at the end of the arc or on a hit. A Frozen hit instead places an ice tile in
 * the world grid at its position and pins the fireball to that tile's cube each physics step until
 * the tile or cube is gone. Die handles both outcomes, and OnDestroy releases the tile.
 */
using UnityEngine;

public class ControlBossW7Fireball : ControlProjectile
{
    public float m_killRadius = 0.175f;
    public float m_playerHitForceUp = 200;
    public float m_startY = -98.5f;
    /// <summary>
    /// Rise above m_startY, reached halfway through the arc.
    /// </summary>
    public float m_height = 10.0f;
    /// <summary>
    /// Arc progress per second; at 0.2 one arc lasts 5 seconds.
    /// </summary>
    public float m_speed = 0.2f;

    /// <summary>
    /// Progress through the arc from 0 to 1; the fireball dies once it passes 1.
    /// </summary>
    private float m_jumpAmount;
    private ControlBossW7 m_boss;

    private bool m_isFrozen = false;
    private GridTile m_moveTempTile;

    private void Update()
    {
        float dt = Time.deltaTime;
        if (!m_isFrozen)
        {
            LayerMask mask = 1024;
            Collider[] overlaps = Physics.OverlapSphere(gameObject.transform.position, m_killRadius, mask);

            for (int i = 0; i < overlaps.Length; i++)
            {
                ControlPlayer player = overlaps[i].gameObject.GetComponent<ControlPlayer>();
                if (player != null)
                {
                    SoundMan.Play(m_sound.m_beat, transform.position);
                    player.Die(DieMode.Fire);
                    Die(DieMode.Alone);
                    if (m_boss)
                    {
                        m_boss.PlayerHit();
                    }
                    // Returns on the first player hit so the removed fireball does not move
                    // further this frame.
                    return;
                }
            }

            m_jumpAmount += dt * m_speed;
            if (m_jumpAmount <= 1.0f)
            {
                if (m_jumpAmount > 0.5f)
                {
                    if (m_jumpAmount < 0.75f)
                    {
                        // Between 0.5 and 0.75 the visual turns with a sine of twice the progress,
                        // then holds at 280 degrees for the rest of the fall.
                        m_visual.transform.rotation = Quaternion.Euler(90.0f + (190.0f * Mathf.Sin(m_jumpAmount * 2.0f * Mathf.PI)), 0, 0);
                    }
                    else
                    {
                        m_visual.transform.rotation = Quaternion.Euler(280, 0, 0);
                    }
                }

                // UP/DOWN
                float posY = m_startY + m_height * Mathf.Sin(m_jumpAmount * Mathf.PI);

                // MOVE
                transform.position = new Vector3(transform.position.x, posY, transform.position.z);
            }
            else
            {
                Die(DieMode.Alone);
            }
        }
    }

    private void FixedUpdate()
    {
        if (m_isFrozen)
        {
            // A frozen fireball follows its ice cube; losing the tile or its cube ends it.
            if (m_moveTempTile != null && m_moveTempTile.m_cube != null)
            {
                transform.position = m_moveTempTile.m_cube.transform.position;
            }
            else
            {
                Die(DieMode.Alone);
            }
        }
    }

    private void OnDestroy()
    {
        if (m_moveTempTile != null)
        {
            m_moveTempTile.Destroy();
            m_moveTempTile = null;
        }
    }

    public override int Die(DieMode mode)
    {
        // Freezing happens once; a second Frozen hit falls through and kills the fireball. Returns
        // 0 because it survives as ice.
        if (mode == DieMode.Frozen && !m_isFrozen)
        {
            GridPos gpos = new GridPos(transform.position);
            m_moveTempTile = new GridTileIce(m_world, gpos, false);
            m_world.SetTile(m_moveTempTile, m_moveTempTile.m_gridPos, SetTileFX.None);
            // Physics and collider are switched off so only FixedUpdate positions it, and players
            // no longer collide with it.
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
            collider.enabled = false;
            if (m_visual && m_visual.animation)
			{
				m_visual.animation.Stop();
			}
            m_isFrozen = true;
            return 0;
        }

        AnimDeath anim = gameObject.GetComponent<AnimDeath>();
        if (anim != null)
        {
            // The object is not destroyed on this path, so the ice tile is released here by hand.
            OnDestroy();
            enabled = false;
            anim.enabled = true;
        }
        else
        {
            Destroy(gameObject);
        }
        return 1;
    }
}
