/*
 * Drives a projectile thrown by the boss. Each Update it kills players in a small sphere, and a
 * snowball in that sphere turns it into a frozen ice tile. While frozen, FixedUpdate pins it to
 * the tile's cube until that cube is gone. Collisions with anything but another projectile end it
 * while it is above m_levelLimitY, or anywhere once its seven-second bounce timeout has passed.
 */
using UnityEngine;

public class ControlBossW2Antler : ControlProjectile
{
    public AudioClip    m_sndHit;

    public float    m_killRadius			= 0.175f;
	public float	m_playerHitForceUp		= 200.0f;

    private float   m_hitSndTimer   = 0.0f;

    private bool    m_isFrozen      = false;

    private GridTile    m_moveTempTile = null;

	public float	m_levelLimitY	= -90.0f;

	private float	m_bouncingTimeOut	= 7.0f;

    void    OnCollisionEnter(Collision collision)
    {
        if(m_hitSndTimer <= 0)
        {
            // Hit sounds and rumble are limited to one per 0.25 s, however many contacts occur.
            m_hitSndTimer = 0.25f;
            SoundMan.Play(m_sndHit, transform.position);

            m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 0.5f);
        }
        if(collision.collider.GetComponent<ControlProjectile>() == null)
		{
			// Below m_levelLimitY the antler keeps bouncing until the timeout runs out.
			if(transform.position.y > m_levelLimitY || m_bouncingTimeOut <= 0)
				Die(DieMode.Alone);
		}
    }

    void    Update()
    {
		m_bouncingTimeOut -= Time.deltaTime;
        m_hitSndTimer -= Time.deltaTime;

        // Frozen antlers neither kill players nor react to snowballs.
        if(!m_isFrozen)
        {
            Collider[] list = Physics.OverlapSphere(gameObject.transform.position, m_killRadius, (1 << 10) | (1 << 13));

            for (int i = 0; i < list.Length; i++)
            {
                ControlPlayer ctrlPlayer = list[i].gameObject.GetComponent<ControlPlayer>();
                if (ctrlPlayer != null)
                {
                    SoundMan.Play(m_sound.m_beat, transform.position);
                    ctrlPlayer.Die(DieMode.SmashCharacter);
                }

                ControlSnowball ctrlSnowball = list[i].gameObject.GetComponent<ControlSnowball>();
                if (ctrlSnowball != null)
                {
                    SoundMan.Play(ctrlSnowball.m_sndHitEnemy, transform.position);
                    // The snowball is removed as well, and the antler freezes in place.
                    Die(DieMode.Frozen);
                    ctrlSnowball.Die(DieMode.Alone);
                }
            }
        }
    }

    void    LateUpdate()
    {
        if(rigidbody.velocity.magnitude > 0.01f)
        {
            Vector3     direction   = rigidbody.velocity.normalized;
            // Rotating by 90 degrees about X turns the model so its local up axis, the axis it was
            // thrown along, follows the velocity.
            transform.rotation  = Quaternion.LookRotation(direction) * Quaternion.Euler(90, 0, 0);
        }
    }

    void    FixedUpdate()
    {
        if(m_isFrozen)
        {
            if(m_moveTempTile != null && m_moveTempTile.m_cube != null)
            {
                transform.position = m_moveTempTile.m_cube.transform.position;
            }
            else
            {
                Die(DieMode.Alone);
            }
            return;
        }
    }

    void OnDestroy()
    {
        if (m_moveTempTile != null)
        {
            m_moveTempTile.Destroy();
            m_moveTempTile = null;
        }
    }

    public override int Die(DieMode mode)
    {
        // The first Frozen hit places an ice tile at the antler's grid cell and disables physics
        // and collision. It returns 0 and keeps the object alive.
        if(mode == DieMode.Frozen && !m_isFrozen)
        {
            GridPos         gridPos     = new GridPos(transform.position);

            m_moveTempTile = new GridTileIce(m_world, gridPos, false);

            m_world.SetTile(m_moveTempTile, m_moveTempTile.m_gridPos, SetTileFX.None);

            rigidbody.useGravity    = false;
            rigidbody.isKinematic   = true;
            collider.enabled        = false;
            if(m_visual && m_visual.animation)
                m_visual.animation.Stop();

            m_isFrozen      = true;
            return 0;
        }

        AnimDeath          ctrlDeath = gameObject.GetComponent<AnimDeath>();
        if (ctrlDeath != null)
        {
            // Called directly so the ice tile is removed while the object stays for AnimDeath; the
            // field is nulled, so the later engine call does nothing.
            OnDestroy();
            enabled = false;
            ctrlDeath.enabled = true;
        }
        else
        {
            Destroy(gameObject);
        }
        return 1;
    }
}
