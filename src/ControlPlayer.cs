/*
 * Drives the player character on a grid level. FixedUpdate applies the physics forces for walking,
 * snapping to whole columns, swimming, flying and jumping, and checks for hazards. Update reads
 * keyboard and touch input, pushes and digs tiles, tracks breath and runs the gadget action
 * buttons. An action runs in two stages: PrepareForAction plays an animation and sets
 * m_actionTrigger, and once that countdown drops below zero Update calls PerformAction to spawn
 * the projectile, bomb, bubble or shock. LateUpdate then picks the visual's animation and turns
 * the model. A placeholder tile follows the player so the world grid sees the player's cell as
 * taken, and super mode and the fire suit swap child materials until they end.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlPlayer : ControlBase {
	//Movement
	public float m_force = 100;
	/// <summary>
	/// Written into the global Physics.gravity in Start, so it affects every rigidbody in the
	/// scene, not only the player.
	/// </summary>
	public float m_gravity = 100;
	/// <summary>
	/// Horizontal speed cap applied at the end of each FixedUpdate; also the divisor that turns
	/// body speed into walk-animation speed.
	/// </summary>
	public float m_maxVel = 4;
	/// <summary>
	/// Full velocity magnitude stored each physics step; LateUpdate compares it with 0.5 to choose
	/// walk or idle, and Update uses it to choose between the idle and moving flight sounds.
	/// </summary>
	public float m_currVel;
	[HideInInspector]
	public int m_maxFlyY = -1;
	public float m_animSpeed = 2;
	
	//Others
	AudioSource m_srcCharge;
	public AudioClip m_sndCharge;
    public AudioClip m_sndExplode;
	public AudioClip m_sndJump;
	public AudioClip m_sndShockLong;
	public AudioClip m_sndShockShort;
	public Transform m_prefabShockFX;
	public Transform m_prefabPlaneShock;
	public Material m_matLightning;
	public Transform m_dieFireFX;
    [HideInInspector]
	public float m_rot;
    [HideInInspector]
    public int m_onGroundCounter;
    [HideInInspector]
    public bool m_onGround;
    [HideInInspector]
    public bool m_headHit;
    [HideInInspector]
    public bool m_onWater;
    [HideInInspector]
    public bool m_isSwimming;
    [HideInInspector]
    public bool m_isFlying;
    [HideInInspector]
    public bool m_isDead;
    public Transform m_dieFX;
	
	//Input
    [HideInInspector]
    public bool m_touchAction;
    [HideInInspector]
    public bool m_touchDig;
    [HideInInspector]
    public bool m_touchRight;
    [HideInInspector]
    public bool m_touchLeft;
    [HideInInspector]
    public bool m_currAction;
    [HideInInspector]
    public bool m_currDig;
    [HideInInspector]
    public bool m_currRight;
    [HideInInspector]
    public bool m_currLeft;
    [HideInInspector]
    public bool m_prevAction;
    [HideInInspector]
    public bool m_prevDig;
    [HideInInspector]
    public bool m_prevRight;
    [HideInInspector]
    public bool m_prevLeft;
	[HideInInspector]
	public bool m_playVictory;
	[HideInInspector]
	public bool m_prevCloud;
	/// <summary>
	/// Block flags are cleared at the end of Update whenever the matching button is up.
	/// </summary>
	bool m_blockAction;
	bool m_blockDig;
    [HideInInspector]
	public bool m_blockRight;
    [HideInInspector]
	public bool m_blockLeft;
	/// <summary>
	/// Hold timers for side push and dig; when one reaches m_autoKeyTime the ray test repeats and
	/// the timer restarts, giving auto-repeat while the button is held.
	/// </summary>
	float m_autoAction;
	float m_autoDig;
	float m_autoRight;
	float m_autoLeft;
    [HideInInspector]
	public float m_autoKeyTime = 0.25f;
	
	//General States
    [HideInInspector]
	public int m_dir = 1;
	public static int m_dir2 = 1;
    [HideInInspector]
	public GridTile m_moveTempTile = null;
	/// <summary>
	/// Whether the world grid currently holds the placeholder, so only a cell it really owns is
	/// cleared when the player moves.
	/// </summary>
	bool m_moveTempOnGrid = false;
	/// <summary>
	/// Reserves the cell where a bomb or super ice block will appear, between PrepareForAction and
	/// PerformAction; only one reservation exists at a time.
	/// </summary>
	GridTileTemp m_bombTempTile = null;
	/// <summary>
	/// Set by the bomb preparation when the cell in front holds a real tile; the bomb then drops on
	/// the player's own column.
	/// </summary>
	bool m_bombDropOverPlayer = false;
    [HideInInspector]
	public Transform m_visual;
	public GameObject m_sleepFX;
	public GameObject m_superFX;
	/// <summary>
	/// Backing field of m_actionTimer, the action cooldown: it counts down each Update and a normal
	/// action starts only once it is below zero.
	/// </summary>
	float m_actionTimer2 = -1;
	/// <summary>
	/// Pending-action countdown: -1 means none; while it is 0 or more, no input is read, and
	/// PerformAction runs when it falls below zero.
	/// </summary>
	float m_actionTrigger = -1;
    [HideInInspector]
	public float m_divingTime = 0;
	public int m_divingMinSeconds = 3;
	public int m_divingMaxSeconds = 10;
	public int m_divingExtraSeconds = 1;
	/// <summary>
	/// Set to m_pushAirTime after a push outside a water block; while positive it delays the breath
	/// reset on leaving water and, for super or Diving players, delays the reset under water.
	/// </summary>
	float m_pushAirTimer = 0;
	public float m_pushAirTime = 0.5f;
	
	float m_actionTimer {
		get {
			return m_actionTimer2;
		}
		set {
			m_actionTimer2 = value;
		}
	}
	
	//Super States
	Renderer[] m_superRenderers;
	Material[] m_superMaterials;
	public Material m_superMaterialFX;
    [HideInInspector]
	public float m_isSuperTimer = -1;
	[HideInInspector]
	public float m_isTelefragTimer = -1;
	float m_testDir = 0;
	public float m_superScrollTime = 0;
	public float m_superTotalTime = 10;
	/// <summary>
	/// Texture offset advance per unit of scroll time: 4 along U, none along V.
	/// </summary>
	Vector2 m_superScrollUV = new Vector2(4, 0);
	
	Renderer[] m_fireRenderers;
	Material[] m_fireMaterials;
	public Material m_fireMaterialFX;
	public ParticleSystem m_fireParticleFX;
	
	bool m_hasFireFX = false;
	
	float m_fireScrollTime = 0;
	Vector2 m_fireScrollUV = new Vector2(4, 0);
	
	/// <summary>
	/// Seconds left in the ice after a frozen death; while positive the three update methods only
	/// handle the freeze.
	/// </summary>
	float m_frozenDieTimer;
	
	/// <summary>
	/// Refreshed to 0.15 while the swim animation is chosen, so Fall cannot start until 0.15 s
	/// after the last swim frame.
	/// </summary>
	float m_stopSwimAnimTimer = 0;
	
	[HideInInspector]
	bool m_waterAreaIsDeadly = false;
	
	//Suit states
	public bool m_isSuperSuit;
	/// <summary>
	/// -1 when idle, else seconds since the jump began; while it runs, an extra upward force is
	/// added each step.
	/// </summary>
	float m_jumpTimer = -1;
	/// <summary>
	/// Jump cooldown: set to 0.25 after a jump and reset to 0 on landing.
	/// </summary>
	float m_canJumpTimer;
	public bool m_canCharge;
	[HideInInspector]
	public float m_superTimer;
	public float m_superChargeTime = 1;
	/// <summary>
	/// Set once the charge reaches m_superChargeTime; PerformAction(true) clears it.
	/// </summary>
	bool m_doSuper;
	/// <summary>
	/// Backing field of m_didSuper: it follows m_doSuper while the button is held and keeps the
	/// charge sound playing after release; the super tutorial also reads it.
	/// </summary>
	bool m_didSuper2;
	public ParticleSystem[] m_chargeParticles;
	bool m_burstParticlePlayed;
	public ParticleSystem m_flySuperAttack;
	[HideInInspector]
	public bool m_inBubble;
	[HideInInspector]
	public Transform m_bubbleCapturedFX;
	public AudioClip m_soundCreateBubble;
	public Transform m_bubbleSelfParticles;
	public Transform m_electricRangeFX;
	/// <summary>
	/// Target scale for the electric range effect: 7.5 when charged, 0 after release or discharge.
	/// </summary>
	float m_electricRangeFXScale;
	/// <summary>
	/// Jump request from PerformAction or charging; FixedUpdate acts on it when the player is
	/// grounded.
	/// </summary>
	bool m_activateJump;
	public ParticleSystem m_hookSuperParticles;
	[HideInInspector]
	public float m_hookJumpKillTimer = -1;
	/// <summary>
	/// Seconds an idle animation has been playing; from 15 on, Sleep is chosen.
	/// </summary>
	float m_idleTime;
	/// <summary>
	/// Countdown before buoyancy starts in water.
	/// </summary>
	float m_waterFloatTimer;
	/// <summary>
	/// Dive strength 0..1, ramped up at 2 per second while dig is held under water.
	/// </summary>
	float m_waterDiveAmount;
	/// <summary>
	/// Buoyancy strength 0..1, ramped up at 1 per second once the float countdown ends.
	/// </summary>
	float m_waterFloatAmount;
	/// <summary>
	/// Cooldown after a water auto-jump or drop.
	/// </summary>
	float m_jumpOutOfWaterTimer;
	
	bool m_didSuper {
		get {
			return m_didSuper2;
		}
		set {
			m_didSuper2 = value;
		}
	}

	/// <summary>
	/// Has no effect during a boss fight. If super is already running it only refills the timer;
	/// otherwise it first restores any fire-suit materials, so that the fire material is not saved
	/// as the "original" and put back when super ends.
	/// </summary>
	public void StartSuper() {
		if(m_world.m_inBossFight) return;
		
		if(m_isSuperTimer >= 0) {
			m_isSuperTimer = m_superTotalTime;
			return;
		}
		
		StopFireSuitFX();
		
		m_isSuperTimer = m_superTotalTime;
		
		m_superRenderers = GetComponentsInChildren<Renderer>();
		m_superMaterials = new Material[m_superRenderers.Length];
		// Only non-particle renderers whose shader queue is 2000 or lower get the super material;
		// every other slot stores null so StopSuper and UpdateSuper skip it.
		for (int m = 0; m < m_superRenderers.Length; m++) {
			if(m_superRenderers[m].GetComponent<ParticleSystem>() == null &&
				m_superRenderers[m].material.shader.renderQueue <= 2000) {
				m_superMaterials[m] = m_superRenderers[m].material;
				m_superRenderers[m].material = m_superMaterialFX;
			} else {
				m_superMaterials[m] = null;
			}
		}
	}
	
	/// <summary>
	/// Always turns the timer off; materials are restored only if a swap was recorded, and then the
	/// arrays are cleared so a second call does nothing more.
	/// </summary>
	void StopSuper(){
		m_isSuperTimer = -1;
		
		if(m_superRenderers != null && m_superMaterials != null) {
			for (int m = 0; m < m_superRenderers.Length; m++) {
				if(m_superMaterials[m] != null) {
					m_superRenderers[m].material = m_superMaterials[m];
				}
			}
			m_superMaterials = null;
			m_superRenderers = null;
		}
	}
	
	void UpdateSuper(float dt){
		if(m_isSuperTimer >= 0) {
			// Scroll speed falls from 1.0 at a full timer to 0.1 at the end: with m_superTotalTime
			// 10 and 5 s left, the factor is 0.1 + 0.9 * 0.5 = 0.55.
			m_superScrollTime += dt * (0.1f + 0.9f * m_isSuperTimer/m_superTotalTime);
			// (time * speed) % 1 keeps the offset within one texture repeat: time 0.3 with speed 4
			// gives 1.2 % 1 = 0.2.
			Vector2 offset = new Vector2(m_superScrollTime * m_superScrollUV.x % 1, m_superScrollTime * m_superScrollUV.y % 1);
			
			for (int m = 0; m < m_superRenderers.Length; m++) {
				if(m_superMaterials[m] != null) {
					m_superRenderers[m].material.SetTextureOffset("_MainTex", offset);
				}
			}
			
			m_isSuperTimer -= dt;
			
			// Runs after this frame's offset update; the pitch and effect logic below still run
			// this frame in the active branch.
			if(m_isSuperTimer < 0) {
				StopSuper();
			}
			
			// Level music pitch moves 2 units per second toward 2 while super is on and back
			// toward 1 afterwards, so going from 1 to 2 takes 0.5 s.
			if(m_sound.m_srcSongLevelLoop.pitch < 2.0f) {
				m_sound.m_srcSongLevelLoop.pitch = Mathf.Min(m_sound.m_srcSongLevelLoop.pitch + dt * 2, 2.0f);
			}
			
			if(m_superFX) m_superFX.SetActive(true);
		} else {
			if(m_sound.m_srcSongLevelLoop.pitch > 1.0f) {
				m_sound.m_srcSongLevelLoop.pitch = Mathf.Max(m_sound.m_srcSongLevelLoop.pitch - dt * 2, 1.0f);
			}
			if(m_superFX) m_superFX.SetActive(false);
		}
	}
	
	/// <summary>
	/// Skipped during super, which owns the same renderers. Update calls it only while
	/// m_fireRenderers is null, because a second call would save the fire material as the original.
	/// </summary>
	public void StartFireSuitFX() {
		if(m_isSuperTimer >= 0) return;
		
		if(m_fireParticleFX) {
			m_fireParticleFX.Play();
		}

        m_fireRenderers = GetComponentsInChildren<Renderer>();
        m_fireMaterials = new Material[m_fireRenderers.Length];
        for (int m = 0; m < m_fireRenderers.Length; m++) {
            if(m_fireRenderers[m].GetComponent<ParticleSystem>() == null &&
                m_fireRenderers[m].material.shader.renderQueue <= 2000) {
                m_fireMaterials[m] = m_fireRenderers[m].material;
                m_fireRenderers[m].material = m_fireMaterialFX;
            } else {
                m_fireMaterials[m] = null;
            }
        }
	}
	
	/// <summary>
	/// Stops the particles and restores saved materials; after the arrays are cleared,
	/// UpdateFireSuitFX and the caller's null checks treat the fire suit as off.
	/// </summary>
	void StopFireSuitFX() {
		if(m_fireParticleFX) {
			m_fireParticleFX.Stop();
		}
		
		if(m_fireRenderers != null && m_fireMaterials != null) {
            for (int m = 0; m < m_fireRenderers.Length; m++) {
				if(m_fireMaterials[m] != null) {
					m_fireRenderers[m].material = m_fireMaterials[m];
				}
			}
            m_fireMaterials = null;
            m_fireRenderers = null;
		}
	}
	
	void UpdateFireSuitFX(float dt){
		if(m_fireRenderers != null) {
			// Unlike super, the fire scroll advances at a constant rate, and its time keeps
			// growing between activations.
			m_fireScrollTime += dt;
			Vector2 offset = new Vector2(m_fireScrollTime * m_fireScrollUV.x % 1, m_fireScrollTime * m_fireScrollUV.y % 1);
			
            for (int m = 0; m < m_fireRenderers.Length; m++) {
				if(m_fireMaterials[m] != null) {
					m_fireRenderers[m].material.SetTextureOffset("_MainTex", offset);
				}
			}
		}
	}
	
	/// <summary>
	/// Seconds of no buoyancy after diving, moving sideways or hitting the head in water.
	/// </summary>
	float m_waterFloatDelayTime = 0.25f;

    public override void Start() {
        base.Start();

        // Gravity points straight down with size m_gravity; gravity is turned off per body in
        // FixedUpdate when flying, swimming or in a bubble.
        Physics.gravity = new Vector3(0, -m_gravity, 0);

        // The placeholder starts at the spawn cell but goes onto the grid only once UpdateTempTile
        // finds that cell empty.
        m_moveTempTile = new GridTileTemp(m_world, new GridPos(transform.position), false, this);

        //New simpler character art
        m_visual = FindTransform("Visual");

        //Create the charge audio source
        if(m_sndCharge != null){
            // A separate one-shot source so the charge sound can be started and stopped without
            // cutting off other player sounds.
            m_srcCharge = gameObject.AddComponent<AudioSource>();
			m_srcCharge.clip = m_sndCharge;
			m_srcCharge.loop = false;
			m_srcCharge.volume = 1;
			m_srcCharge.Stop();
        }
    }
	
	/// <summary>
	/// Called on landing when m_playVictory is set.
	/// </summary>
	public void PlayVictory() {
		if(m_visual && m_visual.animation) {
			m_visual.animation.Play("Celebrate");
		}
	}
	
	/// <summary>
	/// Starts far from any real cell so the first grid position always counts as a new footstep
	/// cell.
	/// </summary>
	GridPos m_lastFootstepPos = new GridPos(666, 666);
	
	void LateUpdate() {
		// While frozen the model keeps its pose inside the ice.
		if(m_frozenDieTimer > 0) return;
		
		float dt = Time.deltaTime;

		if(m_visual != null) {
			//Update visual anim
			if(m_visual.animation) {
				float realAnimSpeed = m_animSpeed;
				
				float movingSpeed;
				// In water or flying, total speed drives the animation; on land only horizontal
				// speed does. With m_animSpeed 2, m_maxVel 4 and vx -2, the walk speed is 2 * 2 /
				// 4 = 1.
				if(m_onWater || m_isFlying) {
					movingSpeed = rigidbody.velocity.magnitude;
				} else {
					movingSpeed = rigidbody.velocity.x;
				}
				
				float newWalkSpeed = realAnimSpeed * Mathf.Abs(movingSpeed) / m_maxVel;
				
				bool idle = true, sleep = false, fall = false, swim = false, action = false;
				
				// Sets each clip's speed. The swim, fall, sleep and action flags only record that
				// the clip exists; any other clip that is enabled (still playing, such as a dig or
				// land) sets idle false, so the selection below waits until it finishes.
				foreach (AnimationState state in m_visual.animation) {
					if(state.name == "Walk"){
						state.speed = newWalkSpeed;
					} else if(state.name == "Swim"){
						swim = true;
						// Swim plays at least at speed 1 (0.5 * 2), even when the body is almost
						// still.
						state.speed = Mathf.Max(newWalkSpeed, 0.5f) * 2;
					} else if(state.name == "Fall"){
						fall = true;
						state.speed = realAnimSpeed;
					} else if(state.name == "Action" && g_Globals.m_gadget == Gadget.Wings){
						action = true;
						state.speed = 1 + newWalkSpeed * 0.25f;
					} else if(state.name == "Idle" || state.name == "Idle2" || state.name == "Sleep"){
						sleep = true;
						state.speed = realAnimSpeed;
					} else if(state.enabled){
						idle = false;
						state.speed = realAnimSpeed;
					}
				}
				
				m_stopSwimAnimTimer -= dt;
				if(m_stopSwimAnimTimer < 0) m_stopSwimAnimTimer = 0;

				if(idle) {
					if(!m_onWater) {
						if(m_onGround || m_snapObject != null) {
							if(sleep) {
								// Standing with idle clips present: walk when moving faster than
								// 0.5 and not snapped, otherwise keep or start an idle clip.
								if(m_currVel > 0.5f && m_snapObject == null) {
									if(!m_visual.animation.IsPlaying("Walk")) {
										m_visual.animation.Play("Walk");
									}
								} else {
									if(!(m_visual.animation.IsPlaying("Idle") || 
										m_visual.animation.IsPlaying("Idle2") || 
										m_visual.animation.IsPlaying("Sleep"))
									) {
										// Random.Range(0, 8) with ints gives 0..7, so Idle is
										// chosen 7 times in 8 and Idle2 otherwise; after 15 s of
										// idling, Sleep is chosen instead.
										if(m_idleTime < 15) {
											if(Random.Range(0, 8) > 0) {
												m_visual.animation.Play("Idle");
											} else {
												m_visual.animation.Play("Idle2");
											}
										} else {
											m_visual.animation.Play("Sleep");
										}
									}
								}
							} else {
								if(!m_visual.animation.IsPlaying("Walk")) {
									m_visual.animation.Play("Walk");
								}
							}
						} else if(fall) {
							// In the air: flying with wings loops Action; otherwise Fall, but not
							// until the swim cooldown has ended, so short exits from water do not
							// flicker between clips.
							if(action && m_isFlying) {
								if(!m_visual.animation.IsPlaying("Action")) {
									m_visual.animation.Play("Action");
								}
							} else if(m_stopSwimAnimTimer <= 0 && !m_visual.animation.IsPlaying("Fall")) {
								m_visual.animation.Play("Fall");
							}
						} else {
							if(!m_visual.animation.IsPlaying("Walk")) {
								m_visual.animation.Play("Walk");
							}
						}
					} else {
						if(swim) {
							m_stopSwimAnimTimer = 0.15f;
							
							if(!m_visual.animation.IsPlaying("Swim")) {
								m_visual.animation.Play("Swim");
							}
						} else if(fall) {
							if(!m_visual.animation.IsPlaying("Fall")) {
								m_visual.animation.Play("Fall");
							}
						} else {
							if(!m_visual.animation.IsPlaying("Walk")) {
								m_visual.animation.Play("Walk");
							}
						}
					}
				}
				
				// Boss fights, level end, game over and snapping reset idle time, so Sleep can
				// never be reached then.
				if(m_world.m_inBossFight || m_world.m_bossFightWon || m_world.m_endOfLevel || m_world.m_gameOver || m_snapObject != null) {
					m_idleTime = 0;
				} else if(m_visual.animation.IsPlaying("Idle") || m_visual.animation.IsPlaying("Idle2") || m_visual.animation.IsPlaying("Sleep")) {
					m_idleTime += dt;
				} else {
					m_idleTime = 0;
				}
				
				bool is_sleep = m_visual.animation.IsPlaying("Sleep");
				
				if(m_sleepFX) {
					m_sleepFX.SetActive(is_sleep);
				}
				
				if(is_sleep) {
					// Each frame of Sleep keeps the world's m_camZoomTimer at 0.1 or more.
					m_world.m_camZoomTimer = Mathf.Max(m_world.m_camZoomTimer, 0.1f);
				}
			}
						
			// The model sits half a unit below the body centre and is repositioned every frame,
			// which also undoes any local offset set elsewhere.
			m_visual.position = transform.position + new Vector3(0, -0.5f, 0);
			// Maps m_rot from -1..1 to 0..1, then to a yaw between 330 and 210: facing right (1)
			// gives 210, facing left gives 330, and Sleep or Celebrate force the midpoint, 270.
			float rot01 = (m_rot + 1) * 0.5f;
			
			if(m_visual.animation.IsPlaying("Sleep") || m_visual.animation.IsPlaying("Celebrate")) {
				rot01 = 0.5f;
			}
			m_visual.rotation = Quaternion.Euler(0, Mathf.Lerp(330, 210, rot01), 0);
		}
    }
	
	/// <summary>
	/// Destroys the placeholder and drops the reference, so later UpdateTempTile calls do nothing.
	/// </summary>
	void DestroyTempTile(){
		if(m_moveTempTile != null) {
			m_moveTempTile.Destroy();
			m_moveTempTile = null;
		}
	}
	
	void UpdateTempTile(GridPos gridPos){
		if(m_moveTempTile != null) {
			// On a cell change the old cell is cleared only if the placeholder owned it; the tile
			// then moves and m_prevCloud resets.
			if(m_moveTempTile.m_gridPos.x != gridPos.x || m_moveTempTile.m_gridPos.y != gridPos.y) {
				if(m_moveTempOnGrid) {
					m_moveTempOnGrid = false;
					m_world.SetTile(null, m_moveTempTile.m_gridPos);
				}
				
				m_moveTempTile.m_gridPos = gridPos;
				
				if(m_prevCloud) {
					m_prevCloud = false;
				}
			}
			
			// The cell is claimed only if empty; if another tile is there, the placeholder stays
			// off-grid and retries every step until the cell frees up.
			if(!m_moveTempOnGrid && m_world.GetTile(gridPos) == null) {
				m_moveTempOnGrid = m_world.SetTile(m_moveTempTile, m_moveTempTile.m_gridPos);
			}
		}
	}

    /// <summary>
    /// Also called directly from Die when an AnimDeath component takes over; it removes the
    /// placeholder, any bomb reservation and all ControlProjectile entities.
    /// </summary>
    void OnDestroy() {
        m_world.OptimizerDel(this.gameObject);
		
		DestroyTempTile();
		
		if(m_bombTempTile != null) {
			m_bombTempTile.Destroy();
			m_bombTempTile = null;
		}
		
		m_world.RemoveAllEntities<ControlProjectile>(true, m_world.m_entitiesRoot);
    }

	[HideInInspector]
	public Transform m_snapObject = null;
	[HideInInspector]
	public Vector3 m_snapObjectOffset;
	[HideInInspector]
	public bool m_snapFinished = false;
	float m_snapSpeed = 0;
	
	public bool IsSnappedToObject(){
		// True while the player is attached to a snap target.
		return (m_snapObject == null) ? false : true;
	}
	
	/// <summary>
	/// Any earlier snap is released first so that object gets its PlayerReleased message. The body
	/// turns kinematic because FixedUpdate sets its position directly, and the approach speed
	/// starts at snapSpeed and grows from there.
	/// </summary>
	public void SnapToObject(Transform obj, Vector3 offset, float snapSpeed = 10) {
		if(m_snapObject != null) {
			ReleaseFromObject(Vector3.zero);
		}
		
		rigidbody.isKinematic = true;
		
		m_snapObject = obj;
		m_snapObjectOffset = offset;
		m_snapFinished = false;
		m_snapSpeed = snapSpeed;
		
		m_isFlying = false;
	}
	
	/// <summary>
	/// Does nothing unless snapped. Velocity is zeroed before the force is added, so the given
	/// force alone decides the motion after release; Die passes a zero force.
	/// </summary>
	public void ReleaseFromObject(Vector3 addForceFX){
		if(m_snapObject != null) {
			// A looping hook animation would otherwise keep playing after release.
			if(m_visual && m_visual.animation && m_visual.animation.IsPlaying("ActionCycle")) {
				m_visual.animation.Stop();
			}
		
			m_onGround = false;
			rigidbody.isKinematic = false;
			rigidbody.velocity = new Vector3(0, 0, 0);
			rigidbody.AddForce(addForceFX);
			m_snapObject.SendMessage ("PlayerReleased", this, SendMessageOptions.DontRequireReceiver);
			m_snapObject = null;
		}
	}
	
	[HideInInspector]
	public float m_lastTimePressRight;
	[HideInInspector]
	public float m_lastTimePressLeft;
	[HideInInspector]
	public int m_lastPressDir;
	/// <summary>
	/// Physics steps since the last input read; Update reads input only when it is above zero, so a
	/// button edge is not overwritten before FixedUpdate has seen it.
	/// </summary>
	int m_updateInput;
	
    void FixedUpdate() {
		// The playfield wraps horizontally: past ±3.99 the body jumps 8 units to the other side,
		// so x = 4.1 becomes -3.9.
		if(transform.position.x < -3.99f) {
			transform.position = transform.position + new Vector3(8, 0, 0);
		} else if(transform.position.x > 3.99f) {
			transform.position = transform.position - new Vector3(8, 0, 0);
		}
		
		if(m_frozenDieTimer > 0) {
			// While frozen the body follows the ice cube; if the cube is gone, the player dies at
			// once.
			if(m_moveTempTile != null && m_moveTempTile.m_cube != null) {
				transform.position = m_moveTempTile.m_cube.transform.position;
			} else {
				Die(DieMode.Alone);
			}
			return;
		}
		
		if(rigidbody.IsSleeping()) {
			rigidbody.WakeUp();
		}

        float dt = Time.fixedDeltaTime;
		
		//Electric range FX
		if(g_Globals.m_gadget == Gadget.Electric && m_isSuperSuit) {
			if(m_electricRangeFX != null) {
				float out_time;
				// Eases the range ring toward its target scale at rate 10.
				m_electricRangeFX.transform.localScale = g_Misc.InterpolVector3WithFixedTime(m_electricRangeFX.transform.localScale, Vector3.one * m_electricRangeFXScale, 10.0f, out out_time);
			}
		}
		
        //Interpolate player visual rotation
		int lastDir = m_dir;
        m_rot = g_Misc.InterpolRealWithFixedTime(m_rot, m_dir, 12.0f);

		//Test waterness
		bool head_water = m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(0, 0.15f, 0));

		bool head_water1 = m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(0, 0.05f, 0));


        bool feet_water = m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position - new Vector3(0, 0.15f, 0));
		m_onWater = feet_water;
		
		m_waterAreaIsDeadly = m_world.m_waterSim && m_world.m_waterSim.TestDeadlyAtPosition(transform.position - new Vector3(0, 0.15f, 0));
		
		if(m_onWater) {
			// Deadly water, for the whole level or this area, burns the player unless super has
			// time left above zero or the Fire gadget is worn.
			if(m_world.m_waterIsDeadly || m_waterAreaIsDeadly) {
				if (m_isSuperTimer <= 0 && g_Globals.m_gadget!=Gadget.Fire) {
					Die(DieMode.Fire);
					return;
				}
			}
		}

        //Test swimming
        m_isSwimming = m_onWater && !head_water;

        //If snapped to an object
        if (m_snapObject != null) {
            if (m_snapFinished) {
                transform.position = m_snapObject.position + m_snapObjectOffset;
                m_onGround = true;
				m_prevCloud = false;
            } else {
                float out_movedDist;
                // Moves toward the target and reports the distance moved; once a step moves less
                // than 0.05 the snap locks. Speed grows by 50 per second up to 200, so from 10 it
                // reaches the cap after 3.8 s.
                transform.position = g_Misc.InterpolVector3WithFixedTime(transform.position, m_snapObject.position + m_snapObjectOffset, m_snapSpeed, out out_movedDist);

                if (out_movedDist < 0.05f) {
                    m_snapFinished = true;
                } else {
                    m_snapSpeed += dt * 50;
                    if (m_snapSpeed > 200) m_snapSpeed = 200;
                }

                m_onGround = false;
            }

            UpdateTempTile(new GridPos(transform.position));
            m_updateInput++;
            return;
        }
		
		GridTile tileFront = GetDeltaTile(m_dir, 0);
		
		// Flying, water and bubbles run without gravity; their vertical motion comes only from the
		// forces below.
		rigidbody.useGravity = (m_isFlying || m_onWater || m_inBubble) ? false : true;
		
		if(m_onWater) {
			
			if(m_currDig) {
				// Dive acceleration grows from -40 to -80 as m_waterDiveAmount ramps from 0 to 1
				// over 0.5 s; holding dig also keeps buoyancy delayed and at zero strength.
				rigidbody.AddForce(0, Mathf.Lerp(-40, -80, m_waterDiveAmount), 0, ForceMode.Acceleration);
				
				m_waterFloatTimer = m_waterFloatDelayTime;
				m_waterDiveAmount += dt * 2;
				if(m_waterDiveAmount > 1) m_waterDiveAmount = 1;
				
				m_waterFloatAmount = 0;
			} else {
				m_waterDiveAmount -= dt * 2;
				if(m_waterDiveAmount < 0) m_waterDiveAmount = 0;
				
				if(g_Globals.m_gadget != Gadget.Wings) {
					// Without wings, action or moving toward a free cell (or the player's own
					// placeholder) restarts the float delay and cancels diving.
					if(m_currAction || ((m_currLeft || m_currRight) && (tileFront == null || tileFront == m_moveTempTile))) {
						m_waterFloatTimer = m_waterFloatDelayTime;
						m_waterDiveAmount = 0;
					}
				} else {
					// With wings, action gives full buoyancy at once.
					if(m_currAction) {
						m_waterFloatTimer = 0;
						m_waterFloatAmount = 1;
					} else if(m_currLeft || m_currRight) {
						if(tileFront == null || tileFront == m_moveTempTile) {
							m_waterFloatTimer = m_waterFloatDelayTime;
							m_waterDiveAmount = 0;
						}
					}
				}
				
				// Buoyancy rises from 10 to 40 as m_waterFloatAmount grows over 1 s, and acts only
				// while the probe just above centre is still under water.
				if(m_waterFloatTimer <= 0) {
					if(head_water1) {
						rigidbody.AddForce(0, Mathf.Lerp(10, 40, m_waterFloatAmount), 0, ForceMode.Acceleration);
					}
					
					m_waterFloatAmount += dt * 1;
					if(m_waterFloatAmount > 1) m_waterFloatAmount = 1;
				} else {
					m_waterFloatTimer -= dt;
				}
			}
			
			// A ceiling above the swimmer holds buoyancy off for at least the delay time.
			if(m_headHit) {
				m_waterFloatTimer = Mathf.Max(m_waterFloatDelayTime, m_waterFloatTimer);
				m_waterFloatAmount = 0;
			}
		} else {
			m_waterDiveAmount = 0;
			m_waterFloatAmount = 0;
		}

        //Test onGround
        bool wasOnGround = m_onGround;
        if (rigidbody.useGravity) {
            //Ground check
            Vector3 down = new Vector3(0, -1, 0);
            RaycastHit hit;
            // 0.501 reaches just past the half-unit to the feet, so only ground that is touching
            // counts.
            if (Physics.Raycast(gameObject.transform.position, down, out hit, 0.501f, 6291713)) {
                if (!m_onGround) {
                    m_onGround = true;
					m_onGroundCounter++;
					m_prevCloud = false;
                }
            } else {
                m_onGround = false;
            }

            // Landing effects play only on the step the player becomes grounded, out of water, not
            // snapped, and never on the first landing.
            if (m_onGround && !wasOnGround && !m_onWater && m_onGroundCounter > 1 && m_snapObject == null) {
                SoundMan.Play(m_sound.m_landCharacter, transform.position);
                
				if(m_visual && m_visual.animation && m_visual.animation["Land"]) {
					m_visual.animation.Play("Land");
				}
				
				if(m_playVictory) {
					PlayVictory();
				}
				
				if(m_world.m_landFX != null) {
                    Transform fx = (Transform)Instantiate(m_world.m_landFX, transform.position + new Vector3(0, -0.5f, 0), m_world.m_landFX.transform.rotation);
                    Object.Destroy(fx.gameObject, 3);
                }
            }
        } else {
            m_onGround = false;
        }

		//Test spikes
		Vector3 testDown = new Vector3(0, -1, 0);
		RaycastHit testHit;
		// Floor spikes kill only when the floor is hit within 0.456, closer than the 0.5 resting
		// distance, meaning the body has sunk onto the spikes.
		if (Physics.Raycast(gameObject.transform.position, testDown, out testHit, 1, 6291713)) {
			GridTile spikesCube = GetDeltaTile(0, -1);
			if(spikesCube != null && spikesCube is GridTileSpikesUp) {
				if(testHit.distance <= 0.456f) {
					Die(DieMode.GroundSpikes);
				}
			}
		}
		
		Vector3 testUp = new Vector3(0, 1, 0);
		RaycastHit testHitUp;
		if (Physics.Raycast(gameObject.transform.position, testUp, out testHitUp, 0.48f, 6291713)) {
			GridTile spikesCube = GetDeltaTile(0, 1);
			if(spikesCube != null) {
				// Roof spikes kill within 0.455. Any other ceiling tile pops a bubble when the
				// player is out of water, or is dug by a flying super wings player who is moving
				// and holding action; in boss fights, tiles with flag bit 2 are not dug.
				if((spikesCube is GridTileSpikesDown || spikesCube is GridTileSpikesDownFall) && testHitUp.distance <= 0.455f) {
					Die(DieMode.RoofSpikes);
				} else {
					if(m_inBubble && !m_world.m_waterSim.TestWaterAtPosition(gameObject.transform.position)) {
						DestroyBubble();
					} else if(m_isSuperSuit && g_Globals.m_gadget == Gadget.Wings && m_isFlying && m_currVel >= 0.5f && m_currAction && spikesCube.CanDig()) {
						if(m_world.m_inBossFight == false || (m_world.m_inBossFight == true && (spikesCube.m_flags & 2) == 0)) {
							spikesCube.DoDig();
						}
					}
				}
			}
			
			m_headHit = true;
		} else {
			m_headHit = false;
		}

        //Test action input
		bool hadForceAdded = false;
		// Both directions add m_rot * m_force. The sign comes from m_rot, which eases toward
		// m_dir, so after turning, the force crosses zero over a few steps before pushing the new
		// way.
		if(m_currRight && !m_blockRight && !m_currLeft) {
			rigidbody.AddForce(m_rot * m_force, 0, 0);
			m_dir = 1;
			m_dir2 = 1;
			
			hadForceAdded = true;
		}

		if (m_currLeft && !m_blockLeft && !m_currRight) {
			rigidbody.AddForce(m_rot * m_force, 0, 0);
			m_dir = -1;
			m_dir2 = -1;
			hadForceAdded = true;
		}
		
		if(!hadForceAdded) {
			// With no side input, the body is pulled toward the nearest column in -3..3, or one
			// further if a side tap within m_autoKeyTime matches m_lastPressDir. Example: x = 0.7
			// after a recent right tap gives target 2 and distance 1.3, so the force is 1.3^1.5 *
			// 1.25 ≈ 1.85 * m_force.
			float addX = 0;
			
			if(m_lastPressDir == 1 && m_lastTimePressRight > m_lastTimePressLeft && 
				Time.time - m_lastTimePressRight < m_autoKeyTime) {
				addX += 1;
			}
			
			if(m_lastPressDir == -1 && m_lastTimePressLeft > m_lastTimePressRight &&
				Time.time - m_lastTimePressLeft < m_autoKeyTime) {
				addX -= 1;
			}
			
			float posH = Mathf.Clamp(Mathf.Round(transform.position.x), -3, 3);
			float posDist = (posH + addX) - transform.position.x;
			
			if(posDist > 0.01f) {
				rigidbody.AddForce(Mathf.Pow(Mathf.Abs(posDist), 1.5f) * m_force * 1.25f, 0, 0);
			} else if(posDist < -0.01f) {
				rigidbody.AddForce(-Mathf.Pow(Mathf.Abs(posDist), 1.5f) * m_force * 1.25f, 0, 0);
			}
		} else {
			m_testDir = lastDir;
			
			//Auto-jump for water
			if(m_isSwimming && lastDir == m_dir && m_jumpOutOfWaterTimer <= 0) {
				Vector3 dir = new Vector3(m_dir, 0, 0);
				RaycastHit hit;
				
				if (!Physics.Raycast(gameObject.transform.position + new Vector3(0, 0.35f, 0), dir, out hit, 0.501f, 6291713)) {
					if(Physics.Raycast(gameObject.transform.position - new Vector3(0, 0.25f, 0), dir, out hit, 0.501f, 6291713)) {
						rigidbody.AddForce(0, m_force * 10, 0);
						m_jumpOutOfWaterTimer = 1.0f;
					}
				} else {
					if(!Physics.Raycast(gameObject.transform.position - new Vector3(0, 0.45f, 0), dir, out hit, 0.501f, 6291713)) {
						rigidbody.AddForce(0, -m_force * 7.5f, 0);
						SoundMan.Play(m_sound.m_waterJumpOut, transform.position);
						
						Transform splash = m_world.m_waterSim.GetWaterSplashTransform(transform.position);
						if(splash) {
							Transform fx = (Transform)Instantiate(splash, transform.position + new Vector3(0, 0.25f, 0), Quaternion.identity);
							Destroy(fx.gameObject, 5);
						}
						
						m_jumpOutOfWaterTimer = 1.0f;
					}
				}
			}
		}
		
		if (g_Globals.m_gadget == Gadget.Wings) {
			bool hasAdded = false;
			// Wings give only a quarter of their thrust in water.
			float wingsForce = m_onWater ? m_force * 0.25f : m_force;
			
			if(m_onWater == false) {
				if (m_isFlying) {
					//Play animation
					if(!m_currAction) {
						if(m_isSuperSuit && m_flySuperAttack && m_flySuperAttack.isPlaying) {
							m_flySuperAttack.Stop();
							m_flySuperAttack.Clear();
						}
						
						if(m_isSuperSuit && !m_visual.animation.IsPlaying("Action")) {
							m_visual.animation.Play("Action");
						}
					}
					
					if (m_currAction && !m_blockAction && !m_currDig) {
						// hasAdded is set even when the ceiling limit blocks thrust, so the y
						// auto-correction below stays off while action is held.
						if(m_maxFlyY <= -1 || transform.position.y * -1 >= m_maxFlyY) {
							rigidbody.AddForce(0, wingsForce, 0);
							
							if(m_isSuperSuit && m_flySuperAttack && m_flySuperAttack.isPlaying == false) {
								m_flySuperAttack.Play();
							}
							
							if(m_isSuperSuit && m_visual.animation.GetClip("Super") != null && m_visual.animation.IsPlaying("Super") == false) {
								m_visual.animation.Play("Super");
							}
						}
						hasAdded = true;
					} else if (m_currDig && !m_blockDig && !m_currAction) {
						//Play animation
						if(m_isSuperSuit && m_flySuperAttack && m_flySuperAttack.isPlaying) {
							m_flySuperAttack.Stop();
							m_flySuperAttack.Clear();
						}
						
						//Test spikes
						Vector3 down = new Vector3(0, -1, 0);
						RaycastHit hit;
						// Diving with ground within 1.5 units: if GetDeltaTile(0, -3) is upward
						// spikes, the descent is slowed to 0.8 of wing force; otherwise flight
						// ends and the player drops under gravity.
						if (Physics.Raycast(gameObject.transform.position, down, out hit, 1.5f, 6291713)) {
							GridTile spikesCube = GetDeltaTile(0, -3);
							if(spikesCube != null && spikesCube is GridTileSpikesUp) {
								rigidbody.AddForce(0, -wingsForce * 0.8f, 0);
							} else {
								m_isFlying = false;
								hasAdded = true;
							}
						} else {
							rigidbody.AddForce(0, -wingsForce, 0);
						}
					}
				} else if(m_currAction && !m_prevAction && !m_blockAction && !m_currDig && (m_onWater == false || (m_onWater == true && m_isSwimming == true))) {
					m_isFlying = true;
					hasAdded = true;
					
					if(m_isSuperSuit && m_flySuperAttack && m_flySuperAttack.isPlaying == false) {
						m_flySuperAttack.Play();
					}
				}
				
				//Auto-correct y
				if(m_isFlying && !hasAdded) {
					float posH = Mathf.Round(transform.position.y);
					float posDist = posH - transform.position.y;
					
					if(posDist > 0.01f) {
						rigidbody.AddForce(0, Mathf.Pow(Mathf.Abs(posDist), 1.5f) * m_force * 1.25f, 0);
					} else if(posDist < -0.01f) {
						rigidbody.AddForce(0, -Mathf.Pow(Mathf.Abs(posDist), 1.5f) * m_force * 1.25f, 0);
					}
				}
			} else {
				// In water, action thrusts up; once the head probe is dry, an extra 2.5 * m_force
				// launches the player into flight.
				if (m_currAction) {
					rigidbody.AddForce(0, wingsForce, 0);
					
					//Check if there is water above
					bool is_water = m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(0, 0.15f, 0));
					if(is_water == false) {
						rigidbody.AddForce(0, m_force * 2.5f, 0);
						m_isFlying = true;
						m_onWater = false;
					}
				}
			}
		}
		
        if (g_Globals.m_gadget == Gadget.None) {
			// After a jump impulse, m_force is added each step for 0.25 s, or until the head hits
			// something, so holding the button does not change the height.
			if(m_jumpTimer >= 0) {
				m_jumpTimer += dt;
				if(m_jumpTimer >= 0.25f || m_headHit) {
					m_jumpTimer = -1;
				} else {
					rigidbody.AddForce(0, m_force, 0);
				}
			}
			
			// Both jump paths need the player grounded on the previous and the current step, with
			// the cooldown over.
			if(
				// Normal player jump
				(!m_isSuperSuit && wasOnGround == true && m_onGround == true && 
					m_currAction == true && m_canJumpTimer <= 0) ||
				// Player forced jump
				(m_activateJump == true && wasOnGround == true && m_onGround == true && m_canJumpTimer <= 0)
			) {
				// Zeroing velocity first makes every jump start the same: an impulse of 0.2 *
				// m_force.
				rigidbody.velocity = Vector3.zero;
                rigidbody.AddForce(0, m_force * 0.2f, 0, ForceMode.Impulse);
				
				if(m_sndJump) {
					SoundMan.Play(m_sndJump, transform.position);
				}
				
				m_jumpTimer = 0;
				m_canJumpTimer = 0.25f;
			}
			// The request is used or dropped here each step, so a request made in the air never
			// turns into a jump.
			m_activateJump = false;
			
			m_canJumpTimer -= dt;
			
			if(wasOnGround == false && m_onGround == true) {
				m_canJumpTimer = 0;
			}
		}
        if (g_Globals.m_gadget == Gadget.Hook && m_isSuperSuit) {
			if(m_jumpTimer >= 0) {
				m_jumpTimer += Time.fixedDeltaTime;
				
				// The hook super jump pushes for up to 0.45 s; its particles show only during the
				// first 0.20 s.
				if(m_jumpTimer >= 0.45f || m_headHit) {
					m_jumpTimer = -1;
				} else {
					if(m_jumpTimer >= 0.20f || m_headHit) {
						if(m_hookSuperParticles != null && m_hookSuperParticles.isPlaying) {
							m_hookSuperParticles.Stop();
							m_hookSuperParticles.Clear();
						}
					} else {
						if(m_hookSuperParticles != null && m_hookSuperParticles.isPlaying == false) {
							m_hookSuperParticles.Play();
						}
					}
					
					rigidbody.AddForce(0, m_force, 0);
				}
			}
			
			if(m_activateJump && !m_onWater) {
				if(wasOnGround && m_onGround && m_canJumpTimer <= 0) {
					rigidbody.velocity = Vector3.zero;
					rigidbody.AddForce(0, m_force * 0.35f, 0, ForceMode.Impulse);

					m_jumpTimer = 0;
					m_canJumpTimer = 0.25f;
					m_hookJumpKillTimer = 0.2f;
					
					if(m_visual.animation.GetClip("Super") != null && m_visual.animation.IsPlaying("Super") == false) {
						m_visual.animation.Play("Super");
					}
					if(m_sndJump) {
						SoundMan.Play(m_sndJump, transform.position);
					}
				}
				// Cleared only out of water; a request made while swimming stays set until a
				// grounded step outside water.
				m_activateJump = false;
			}
			
			m_canJumpTimer -= dt;
			m_hookJumpKillTimer -= dt;
			
			if(wasOnGround == false && m_onGround == true) {
				m_canJumpTimer = 0;
			}
		}
		
		//Check if is on bubble
		if(m_inBubble) {
			m_onWater = false;
			
			//Test if should destroy it
			bool isInWater = m_world.m_waterSim.TestWaterAtPosition(gameObject.transform.position);
			float bubbleForce = isInWater ? m_force * 2 : m_force;
			
			if(m_currDig) {
				DestroyBubble();
			} else {
				rigidbody.AddForce(0, m_force * 0.15f, 0);
			}
		} 
		
		//Jump out of water timer
		if(m_jumpOutOfWaterTimer > 0) {
			m_jumpOutOfWaterTimer -= dt;
		}
		
        //Limit speed
		m_currVel = rigidbody.velocity.magnitude;
        // Only horizontal speed is capped; vertical speed is left to forces and gravity.
        if (Mathf.Abs(rigidbody.velocity.x) > m_maxVel) {
            if (rigidbody.velocity.x > 0) {
                rigidbody.velocity = new Vector3(m_maxVel, rigidbody.velocity.y, rigidbody.velocity.z);
            } else {
                rigidbody.velocity = new Vector3(-m_maxVel, rigidbody.velocity.y, rigidbody.velocity.z);
            }
        }

        //Test end of level
        GridPos posPlayerOnGrid = new GridPos(transform.position);
        LevelData levelData = g_AllLevels.GetSelLevel();
        LevelLayer layer = levelData.GetEntitiesLayer();

		// Reads the level's entity layer at the player's cell. On value 14, StartBossFight is
		// tried: if it returns true, super ends and projectiles are cleared, otherwise
		// ContinueBossFight runs. Value 15 clears them as well once EndOfLevelActivated holds,
		// except in bonus stages.
		if(layer.GetTile(posPlayerOnGrid.x, posPlayerOnGrid.y) == 14) {
			if(m_world.StartBossFight()) {
				StopSuper();
				m_world.RemoveAllEntities<ControlProjectile>(true, m_world.m_entitiesRoot);
			} else {
				m_world.ContinueBossFight();
			}
		} else if (layer.GetTile(posPlayerOnGrid.x, posPlayerOnGrid.y) == 15 && m_world.EndOfLevelActivated() && g_AllLevels.GetGameMode() != GameMode.BonusStage) { 
			StopSuper();
			m_world.RemoveAllEntities<ControlProjectile>(true, m_world.m_entitiesRoot);
		}
		
		// Runs last so the placeholder follows the position after all of this step's forces and
		// checks.
		UpdateTempTile(posPlayerOnGrid);
		
		m_updateInput++;
    }

	/// <summary>
	/// Undoes the enclosing bubble: the collider comes back on and the model returns under the body
	/// at unit scale. LateUpdate sets the model's world position again each frame.
	/// </summary>
	public void DestroyBubble(){
		m_inBubble = false;
		
		collider.enabled = true;
		
		m_visual.localScale = Vector3.one;
		m_visual.localPosition = Vector3.one;
		m_visual.parent = transform;
		
		SoundMan.Play(m_sound.m_bubbleExplode, transform.position);
		
		Destroy(m_bubbleCapturedFX.gameObject);
		m_bubbleCapturedFX = null;
		
		Transform explosion = (Transform)Instantiate(m_bubbleSelfParticles, transform.position, Quaternion.identity);
		explosion.GetComponentInChildren<ParticleSystem>().Play();
		Destroy(explosion.gameObject, 3);
	}
	
	/// <summary>
	/// Starts super only when it is not already running, so an active super's timer is not
	/// refilled.
	/// </summary>
	void OnCheatCodeDS () {
        if(m_isSuperTimer < 0)
            StartSuper();
	}

	bool m_showStats;
	/// <summary>
	/// Toggles the stats label drawn in OnGUI.
	/// </summary>
	void OnCheatCodeSTS () {
		m_showStats = !m_showStats;
	}

	[HideInInspector]
    public int m_floatingBombs = 0;

	/// <summary>
	/// Draws the static GridWorld totals in the top-left corner while stats are on.
	/// </summary>
	void OnGUI() {
		if(m_showStats == false) return;
		
		GUI.Label(new Rect(10.0f, 75, 150, 150), 
			"Gems: " + GridWorld.m_gemsTotalPoints + 
			"\nEnemy Pts: " + GridWorld.m_enemiesTotalPoints + 
			"\nStars: " + GridWorld.m_starsTotal + 
			"\nKeys: " + GridWorld.m_keysTotal + 
			"\nChests: " + GridWorld.m_chestsTotal + 
			"\nCheckpoints: " + GridWorld.m_checkpointsTotal + 
			"\nStamps: " + GridWorld.m_stampsTotal
		);
	}

	/// <summary>
	/// Alternates the two electric attack animations.
	/// </summary>
	int m_actionCount = 0;
	/// <summary>
	/// Each electric discharge has its own value of this counter. Every entity stores the value it
	/// was last shocked with, so one discharge hits each entity at most once, even across chains
	/// and wrapped shots.
	/// </summary>
	static int m_globalShockCounter = 0;
	
	bool m_prevWaterFallSnd;
	float m_waterSplashFXTimerIn;
	float m_waterSplashFXTimerOut;
	int m_prevDivingSecond;

    void Update() {
        float dt = Time.deltaTime;
		
		if(m_frozenDieTimer > 0) {
			// When the ice timer runs out, the ice tile takes a hit if it can die, and the player
			// dies alone; nothing else in Update runs while frozen.
			m_frozenDieTimer -= dt;
			
			if(m_frozenDieTimer <= 0) {
				if(m_moveTempTile != null && m_moveTempTile.CanDie()) {
					m_moveTempTile.DoHit();
				}
				
				Die(DieMode.Alone);
			}
			return;
		}
		
		m_isTelefragTimer -= dt;

		UpdateSuper(dt);
		
		// Drowning check: with a max of 10 and 1 extra second, death comes after 11 s fully
		// underwater.
		if (m_divingTime >= m_divingMaxSeconds + m_divingExtraSeconds) {
			Die(DieMode.Water);
			return;
		}
		
		// Fully submerged means in water but not swimming at the surface.
		bool onlyInWater = !m_isSwimming && m_onWater;
		
		m_sound.m_sndSwimming = m_isSwimming;
		m_sound.m_sndUnderwater = onlyInWater;
		
		m_sound.m_sndFlyingIdle = (m_isFlying == true && m_currVel < 0.5f);
		m_sound.m_sndFlyingMove = (m_isFlying == true && m_sound.m_sndFlyingIdle == false);

        //Fire
        if (g_Globals.m_gadget == Gadget.Fire) {
			// The fire suit shows its effect while the action cooldown is running and the player
			// is out of water; when it ends, an extinguish sound plays if it had been active.
			if(m_actionTimer > 0 && !m_onWater) {
				m_hasFireFX = true;
				if(m_fireRenderers == null) {
					StartFireSuitFX();
				}
			} else if (m_fireRenderers != null) {
				if(m_hasFireFX == true) {
					SoundMan.Play(m_sound.m_fireEstingish, transform.position);
				}
				StopFireSuitFX();
				m_hasFireFX = false;
			}
		}
		UpdateFireSuitFX(dt);
		
		if(onlyInWater) {
			m_pushAirTimer -= dt;
			
			// Breath runs out only for non-super players without the Diving gadget; for the
			// others, once the push-air timer has run out, diving time resets to zero.
			if(m_isSuperTimer < 0 && g_Globals.m_gadget != Gadget.Diving) {
				m_divingTime += dt;
			} else  if(m_pushAirTimer > 0) {
				m_pushAirTimer -= dt;
			} else {
				m_pushAirTimer = 0;
				m_divingTime = 0;
			}
			
			int time = Mathf.FloorToInt(m_divingTime);
			// A tick plays once per whole second from m_divingMinSeconds up to just below the max:
			// with 3 and 10, at seconds 3 to 9.
			if(time >= m_divingMinSeconds && time < m_divingMaxSeconds && time != m_prevDivingSecond) {
				m_prevDivingSecond = time;
				SoundMan.Play(m_sound.m_waterTimeTick, transform.position);
			}
		} else {
			m_pushAirTimer -= dt;
			// After leaving water, and once any push-air delay has passed, breath resets; the
			// breath sound plays only if the dive lasted at least the minimum.
			if(m_pushAirTimer <= 0) {
				m_prevDivingSecond = 0;
				if(m_divingTime >= m_divingMinSeconds) {
					SoundMan.Play(m_sound.m_waterBreath, transform.position);
				}
				m_divingTime = 0;
				m_pushAirTimer = 0;
			}
		}
		
		//Water splash FX
		if(m_onWater && !m_prevWaterFallSnd) {
			if(m_waterSplashFXTimerIn <= 0) {
				m_waterSplashFXTimerIn = 0.5f;
				
				SoundMan.Play(m_sound.m_waterFall, transform.position);
				Transform splash = m_world.m_waterSim.GetWaterSplashTransform(transform.position);
				if(splash) {
					Transform fx = (Transform)Instantiate(splash, transform.position + new Vector3(0, 0.25f, 0), Quaternion.identity);
					Destroy(fx.gameObject, 5);
				}
			}
		} else if(!m_onWater && m_prevWaterFallSnd && m_waterSplashFXTimerOut <= 0) {
			m_waterSplashFXTimerOut = 0.5f;
			
			SoundMan.Play(m_sound.m_waterJumpOut, transform.position);
			Transform splash = m_world.m_waterSim.GetWaterSplashTransform(transform.position);
			if(splash) {
				Transform fx = (Transform)Instantiate(splash, transform.position + new Vector3(0, 0.25f, 0), Quaternion.identity);
				Destroy(fx.gameObject, 5);
			}
		}
		
		m_waterSplashFXTimerIn -= dt;
		m_waterSplashFXTimerOut -= dt;
		m_prevWaterFallSnd = m_onWater;

        //Action timer
        m_actionTimer -= dt;
		
		//Footsteps
		if(m_snapObject == null) {
			GridPos posGrid = new GridPos(transform.position);
			
			if(!m_onWater) {
				// On land, a footstep plays on each column change while grounded; in water, a swim
				// sound plays after moving 2 cells in x or y.
				if(posGrid.x != m_lastFootstepPos.x) {
					m_lastFootstepPos = posGrid;
					
					if(m_onGround && m_sound.m_footstepsPlayer.Length > 0) {
						SoundMan.Play(m_sound.m_footstepsPlayer[Random.Range(0, m_sound.m_footstepsPlayer.Length)], transform.position);
					}
				}
			} else {
				if(Mathf.Abs(posGrid.x - m_lastFootstepPos.x) >= 2 || Mathf.Abs(posGrid.y - m_lastFootstepPos.y) >= 2) {
					m_lastFootstepPos = posGrid;
					
					if(m_sound.m_footstepsPlayerWater.Length > 0) {
						SoundMan.Play(m_sound.m_footstepsPlayerWater[Random.Range(0, m_sound.m_footstepsPlayerWater.Length)], transform.position);
					}
				}
			}
		}
		
		//Player movement
		if (m_updateInput > 0) {
            m_prevAction = m_currAction;
            m_prevDig = m_currDig;
            m_prevRight = m_currRight;
            m_prevLeft = m_currLeft;
            m_currAction = false;
            m_currDig = false;
            m_currRight = false;
            m_currLeft = false;
			
			UIManagerHUD hud = m_world.m_userInterface.GetComponent<UIManagerHUD>();

			//UI script values are set in UIManagerHUD
            if (m_world.m_cutsceneState == CutsceneState.None) {
                // While an action is pending, no touch or key input is read; the current flags
                // were just cleared, so all movement input is dropped for those frames.
                if (m_actionTrigger < 0) {
                    Camera cam = m_world.m_userInterface.GetComponent<Camera>();
    
                    m_touchAction = false;
                    m_touchDig = false;
                    m_touchRight = false;
                    m_touchLeft = false;
    
                    //Mobile touch
                    foreach (Touch touch in Input.touches) {
                        if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) {
                            
                            Ray ray = cam.ScreenPointToRay(touch.position);
                            RaycastHit hit;
                            
                            if(hud.m_buttonActionCollider.collider.Raycast(ray, out hit, 1000)) {
                                m_touchAction = true;
                            } else if(hud.m_buttonDigCollider.collider.Raycast(ray, out hit, 1000)) {
                                m_touchDig = true;
                            } else if(hud.m_buttonRightCollider.collider.Raycast(ray, out hit, 1000)) {
                                m_touchRight = true;
                            } else if(hud.m_buttonLeftCollider.collider.Raycast(ray, out hit, 1000)) {
                                m_touchLeft = true;
                            }
                        }
                    }

                    if (Input.GetKey(KeyCode.UpArrow) || m_touchAction) {
                        if (UIManagerHUD.m_hideTutorialTimer < 0 && UIManagerHUD.isNewTutorialShowing) {
                            Debug.LogError("m_newTutorialAction");
                            NewTutorialManager.SetTutorialPass((Gadget)SuitChoosePanel.suitIndex);
                            UIManagerHUD.m_hideTutorialTimer = 0.5f;

                        }
                    
                    }
                    // Keyboard action ignores the cooldown, while touch action counts only once
                    // the cooldown has expired.
                    m_currAction = Input.GetKey(KeyCode.UpArrow) || (m_touchAction && m_actionTimer < 0);
                    m_currDig = Input.GetKey(KeyCode.DownArrow) || m_touchDig;
                    m_currRight = Input.GetKey(KeyCode.RightArrow) || m_touchRight;
                    m_currLeft = Input.GetKey(KeyCode.LeftArrow) || m_touchLeft;

                    if(g_AllLevels.GetGameMode() == GameMode.Story || g_AllLevels.GetGameMode() == GameMode.Challenge) {
                        // Some tutorial states lock every button except action.
                        if ((hud.m_showTutorial == ShowTutorial.Action && g_AllLevels.GetGameMode() == GameMode.Story && SuitChoosePanel.suitIndex == 1 && NewTutorialManager.GetTutorialPass(Gadget.Arrow) == false) ||
                            (NewTutorialManager.tutorialPause || hud.m_showTutorial == ShowTutorial.Super)) {
                            m_currDig = false;
                            m_currRight = false;
                            m_currLeft = false;
                        }
                    }
                    
                    if(m_currAction||m_currDig||m_currRight||m_currLeft) {
                        m_idleTime = 0;
                    }
                    
                    // On press and release edges, the matching HUD buttons get OnPress(true/false)
                    // so their look follows the input.
                    if(m_currLeft && !m_prevLeft) {
                        hud.m_buttonLeft.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                    }

                    if(!m_currLeft && m_prevLeft) {
                        hud.m_buttonLeft.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                    }
                    
                    if(m_currRight && !m_prevRight) {
                        hud.m_buttonRight.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                    }
                    if(!m_currRight && m_prevRight) {
                        hud.m_buttonRight.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                    }

                    if(m_currDig && !m_prevDig) {
                        hud.m_buttonDig.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                    }
                    if(!m_currDig && m_prevDig) {
                        hud.m_buttonDig.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                    }
                }
            } else if (m_world.m_cutsceneState == CutsceneState.C1_Dig) {
				m_currRight = true;
				
				if(m_visual && m_visual.animation && !m_visual.animation.IsPlaying("DigSide")) {
					m_visual.animation.Play("DigSide");
				}
            } else if (m_world.m_cutsceneState == CutsceneState.C2_Move) {
                m_currRight = true;
            } else if (m_world.m_cutsceneState == CutsceneState.C2_Dig) {
                if (m_visual && m_visual.animation && !m_visual.animation.IsPlaying("DigSide")) {
					m_visual.animation.Play("DigSide");
				}
            } else if (m_world.m_cutsceneState == CutsceneState.C2_Open) {
                m_currRight = true;

                collider.enabled = false;
                rigidbody.useGravity = false;
				rigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
            }
            
			// Pressing both directions at once counts as neither.
			if(m_currRight && m_currLeft) {
				m_currRight = m_currLeft = false;
			}
				
			// Tap times feed the column snap in FixedUpdate; the direction stored is m_dir as it
			// is at the moment of the tap.
			if(m_currRight && !m_prevRight) {
				m_lastTimePressRight = Time.time;
				m_lastPressDir = m_dir;
			}
			
			if(m_currLeft && !m_prevLeft) {
				m_lastTimePressLeft = Time.time;
				m_lastPressDir = m_dir;
			}

            // Story tutorials hide after the first relevant button press. The super tutorial hides
            // once a charged action has fired, and otherwise moves on to its next step.
            if (m_world.m_userInterface && hud.m_showTutorial != ShowTutorial.None && m_world.m_cutsceneState == CutsceneState.None) {
                if (g_AllLevels.GetGameMode() == GameMode.Story) {
                    if (hud.m_showTutorial == ShowTutorial.BasicButtons) {
                        if (m_currLeft || m_currRight || m_currDig) {
                            m_world.m_userInterface.SendMessage("HideTutorial");
                        }
                    }
                    if (hud.m_showTutorial == ShowTutorial.Action && m_currAction) {
                        m_world.m_userInterface.SendMessage("HideTutorial");
                    }
                }

                if (hud.m_showTutorial == ShowTutorial.Super && m_didSuper) {
                    if (m_actionTimer > 0) {
                        m_world.m_userInterface.SendMessage("HideTutorial");
                    } else {
                        m_world.m_userInterface.SendMessage("ChangeSuperTutorial");
                    }
                }
            }

            m_updateInput = 0;
        }
		
		//Push and dig
		if(m_onGround || m_onWater || m_isFlying) {
			if(m_world != null && m_snapObject == null) {
				Transform hitTransform = null;
				TilePush push = TilePush.None;
				
				if(m_currRight) {
					m_autoRight += dt;
				} else {
					m_autoRight = 0;
				}
				
				if((m_currRight && !m_prevRight) || m_autoRight >= m_autoKeyTime) {
					m_autoRight = 0;
					Vector3 right = new Vector3(1, 0, 0);
					RaycastHit hitRight;
					if(Physics.Raycast(gameObject.transform.position + new Vector3(0, 0.1f, 0), right, out hitRight, 0.501f, 6291713)) {
						hitTransform = hitRight.transform;
						push = TilePush.Right;
					}
				}
				
				if(m_currLeft) {
					m_autoLeft += dt;
				} else {
					m_autoLeft = 0;
				}
				
				if((m_currLeft && !m_prevLeft) || m_autoLeft >= m_autoKeyTime) {
					m_autoLeft = 0;
					Vector3 left = new Vector3(-1, 0, 0);
					RaycastHit hitLeft;
					if(Physics.Raycast(gameObject.transform.position + new Vector3(0, 0.1f, 0), left, out hitLeft, 0.501f, 6291713)) {
						hitTransform = hitLeft.transform;
						push = TilePush.Left;
					}
				}
				
				// A push outside a water block grants the push-air delay.
				if(push != TilePush.None && m_world.m_waterSim && !m_world.m_waterSim.TestWaterBlockAtPosition(transform.position)) {
					m_pushAirTimer = m_pushAirTime;
				}
				
				if(m_currDig) {
					m_autoDig += dt;
				} else {
					m_autoDig = 0;
				}
				
				if((m_currDig && !m_prevDig) || m_autoDig >= m_autoKeyTime) {
					m_autoDig = 0;
					Vector3 down = new Vector3(0, -1, 0);
					RaycastHit hitDown;
					if(Physics.Raycast(gameObject.transform.position, down, out hitDown, 0.501f, 6291713)) {
						hitTransform = hitDown.transform;
					}
				}
				
				if(hitTransform != null) {
					GridTile pushTile = m_world.FindTile(hitTransform);
					if(pushTile != null) {
						bool doDig = false;
						
						// Outcome order: during super any tile that can die explodes; otherwise a
						// side push on a pushable tile is tried (TryDig falls back to digging);
						// otherwise a diggable tile is dug; a bomb tile is disarmed.
						if(m_isSuperTimer >= 0 && pushTile.CanDie()) {
							pushTile.DoExplode();
							rigidbody.velocity = Vector3.zero;
							
							if(m_visual && m_visual.animation) {
								if(push == TilePush.None) {
									m_visual.animation.Play("DigDown");
								} else {
									m_visual.animation.Play("DigSide");
								}
							}
						} else if(push != TilePush.None && pushTile.CanPush()) {
							TilePushResult pushResult = pushTile.DoPush(push, true);
							if(pushResult == TilePushResult.Ok) {
								if(m_visual && m_visual.animation) {
									m_visual.animation.Play("DigSide");
								}
								rigidbody.velocity = Vector3.zero;
							} else if(pushResult == TilePushResult.TryDig) {
								doDig = true;
							}
						} else if(pushTile.CanDig()) {
							doDig = true;
						} else if(pushTile is GridTileBomb) {
							((GridTileBomb)pushTile).Disarm();
						}
						
						if(doDig) {
							// In boss fights, tiles with flag bit 2 cannot be dug.
							if(m_world.m_inBossFight == false || (m_world.m_inBossFight == true && (pushTile.m_flags & 2) == 0)) {
								if(pushTile.DoDig()) {
									rigidbody.velocity = Vector3.zero;
									
									if(m_visual && m_visual.animation) {
										if(push == TilePush.None) {
											m_visual.animation.Play("DigDown");
										} else {
											m_visual.animation.Play("DigSide");
										}
									}
								}
							}
						}
					}
				}
			}
		}

        //Action buttons
        if (g_Globals.m_gadget != Gadget.Wings && g_Globals.m_gadget != Gadget.None || (g_Globals.m_gadget == Gadget.None && m_isSuperSuit == true)) {
			bool isActionKeyUp = false;
			
            // A chargeable super suit fires on release, so holding can charge; other suits fire on
            // press.
            if (m_isSuperSuit && m_canCharge){
                isActionKeyUp = (!m_currAction && m_prevAction);
            } else {
				isActionKeyUp = (m_currAction && !m_prevAction);
			}
			
			//Super charging 
			if(m_isSuperSuit && m_canCharge){
				if(m_currAction){
					//Trigger jump right after button is pressed 
					if(g_Globals.m_gadget == Gadget.None && m_isSuperSuit && m_superTimer <= 0){ 
						m_activateJump = true;
					}
				
                    // The first held frame starts the charge particles and sound and clears any
                    // previous discharge effect.
                    if(m_superTimer < m_superChargeTime && m_chargeParticles != null && m_chargeParticles.Length > 0 && m_chargeParticles[0].isPlaying == false){
        
                        m_chargeParticles[0].Play();
                        
						m_burstParticlePlayed = false;
						
						if(m_chargeParticles.Length > 3 && m_chargeParticles[3] != null) {
							m_chargeParticles[3].Stop();
							m_chargeParticles[3].Clear();
						}
						
						//Start charge sound
						if(m_srcCharge != null){
							m_srcCharge.Play();
						}
                    }
				   
					m_superTimer += dt;
					// The charge completes after m_superChargeTime seconds of holding, for example
					// 1 s.
					if(m_superTimer >= m_superChargeTime){
						m_doSuper = true;
					}

					m_didSuper = m_doSuper;
				}else{
					// Released without a full charge: the charge sound stops.
					if(m_didSuper == false && m_srcCharge != null){
						m_srcCharge.Stop();
					}
				}
				
				// Once charged, the build-up particles give way to a one-time burst and a loop; an
				// electric suit also grows its range ring.
				if(m_doSuper && m_chargeParticles != null && m_chargeParticles.Length > 0){
					if(m_chargeParticles[0].isPlaying == true){
						m_chargeParticles[0].Stop();
						m_chargeParticles[0].Clear();
					}
					
					if(m_chargeParticles.Length > 1 && m_chargeParticles[1] != null && m_burstParticlePlayed == false && m_chargeParticles[1].isPlaying == false){
						m_chargeParticles[1].Play();
						m_burstParticlePlayed = true;
					}
					
					if(m_chargeParticles.Length > 2 && m_chargeParticles[2] != null && m_chargeParticles[2].isPlaying == false){
						m_chargeParticles[2].Play();
					}
					
					if(g_Globals.m_gadget == Gadget.Electric) {
						m_electricRangeFXScale = 7.5f;
					}
				}
			}

            if(isActionKeyUp) {
				// A charged release goes straight to PrepareForAction(true); if that fails, the
				// action is cancelled and the charged particles cleared. A normal press runs only
				// when neither a cooldown nor a pending action is active.
				if(m_doSuper == true) {
					if(PrepareForAction(m_doSuper) == false) {
						m_currAction = false;
						
						if(m_chargeParticles != null && m_chargeParticles.Length > 0){
							if(m_chargeParticles.Length > 1 && m_chargeParticles[1] != null && m_chargeParticles[1].isPlaying == true){
								m_chargeParticles[1].Stop();
								m_chargeParticles[1].Clear();
								m_burstParticlePlayed = false;
							}
							
							if(m_chargeParticles.Length > 2 && m_chargeParticles[2] != null && m_chargeParticles[2].isPlaying == true){
								m_chargeParticles[2].Stop();
								m_chargeParticles[2].Clear();
							}
						}
					}
				} else if(m_actionTimer < 0 && m_actionTrigger < 0) {
					if(PrepareForAction() == false) {
						m_currAction = false;
					}
				} else {
					m_currAction = false;
				}
				
				m_superTimer = 0;
				
				if(m_chargeParticles != null && m_chargeParticles.Length > 0 && m_chargeParticles[0].isPlaying == true){
					m_chargeParticles[0].Stop();
					m_chargeParticles[0].Clear();
				}
            }

            // Most preparations set the trigger to 0, so subtracting dt here fires the action in
            // the same frame; the bomb's 0.25 delays it by that much.
            if (m_actionTrigger >= 0) {
                m_actionTrigger -= dt;
                if (m_actionTrigger < 0) {
					if(m_chargeParticles != null && m_chargeParticles.Length > 0) {
						if(m_chargeParticles.Length > 1 && m_chargeParticles[1] != null && m_chargeParticles[1].isPlaying == true){
							m_chargeParticles[1].Stop();
							m_chargeParticles[1].Clear();
							m_burstParticlePlayed = false;
						}
						
						if(m_chargeParticles.Length > 2 && m_chargeParticles[2] != null && m_chargeParticles[2].isPlaying == true){
							m_chargeParticles[2].Stop();
							m_chargeParticles[2].Clear();
						}
					}
					
					if(m_doSuper == true) {
						PerformAction(true);
						
						if(m_chargeParticles != null && m_chargeParticles.Length > 3 && m_chargeParticles[3] != null) {
							m_chargeParticles[3].Play();
						}
					} else {
						PerformAction();
					}
				}
            }
        }
		
		//Release starts
		if(m_currAction == false) {
			if(g_Globals.m_gadget == Gadget.Electric && m_isSuperSuit) {
				m_electricRangeFXScale = 0;
			}
			m_blockAction = false;
		}
		if(m_currDig == false) m_blockDig = false;
		if(m_currRight == false) m_blockRight = false;
		if(m_currLeft == false) m_blockLeft = false;
    }

	/// <summary>
	/// Sets up the gadget's action: plays the animation, reserves cells and sets m_actionTrigger.
	/// Returning false cancels it. Gadgets not listed, such as Wings, return false.
	/// </summary>
	public bool PrepareForAction(bool isSuper = false){
		switch(g_Globals.m_gadget) {
			case Gadget.None:
				m_actionTrigger = 0;
				if(m_visual && m_visual.animation && isSuper) {
					m_visual.animation.Play("Action");
				}
				return true;
			case Gadget.Arrow:
				m_actionTrigger = 0;
				if(m_visual && m_visual.animation) {
					m_visual.animation.Play("Action");
				}
				return true;
			case Gadget.Snowball:
				m_actionTrigger = 0;
				if(m_visual && m_visual.animation) {
					m_visual.animation.Play("Action");
				}
				
				// Super ice needs footing and no open reservation. It reserves the cell in front
				// only if no grid tile or collider is there; if the cell is taken it still returns
				// true without reserving, and the later super action then does nothing.
				if(isSuper) {
					if(!m_onGround && !m_onWater) {
						return false;
					}
					if(m_bombTempTile != null) {
						return false;
					}
					
					Vector3 spawnPos = new Vector3(Mathf.Round(transform.position.x + m_dir * 1), Mathf.Round(transform.position.y), 0);
					GridPos gridPos = new GridPos(spawnPos);
					GridTile tile = m_world.GetTile(gridPos);
		
					Collider[] cols = Physics.OverlapSphere(spawnPos, 0.45f, 6324737);
					
					if(tile == null && cols.Length == 0) {
						m_bombTempTile = new GridTileTemp(m_world, gridPos, false, null);
						m_world.SetTile(m_bombTempTile, m_bombTempTile.m_gridPos);
						
						m_visual.animation.Play("Action");
					}
				}
				return true;
			case Gadget.Bomb:
				// A normal bomb needs footing, and only one reservation may exist at a time.
				if(!isSuper && !m_onGround && !m_onWater) {
					return false;
				}
				if(m_bombTempTile != null) {
					return false;
				}
				
				Vector3 spawnPos2 = new Vector3(Mathf.Round(transform.position.x + m_dir * 1), Mathf.Round(transform.position.y), 0);
				GridPos gridPos2 = new GridPos(spawnPos2);
				GridTile tile2 = m_world.GetTile(gridPos2);
	
				Collider[] cols2 = Physics.OverlapSphere(spawnPos2, 0.45f, 6324993);
				
				// Free cell in front: reserve it for a grid bomb.
				if(tile2 == null && cols2.Length == 0) {
					m_bombDropOverPlayer = false;
					m_bombTempTile = new GridTileTemp(m_world, gridPos2, false, null);
					m_world.SetTile(m_bombTempTile, m_bombTempTile.m_gridPos);
					
					m_visual.animation.Play("Action");
				} else {
					// Blocked cell: an existing bomb cancels, enemies there flee, a grid bomb tile
					// cancels, and only one floating bomb may exist.
					foreach(Collider col in cols2) {
						ControlBomb cb = col.GetComponent<ControlBomb>();
						if(cb) {
							return false;
						}
						
						ControlEnemy ce = col.GetComponent<ControlEnemy>();
						if(ce) {
							ce.EscapeFrom(transform.position);
						}
					}
					
					if(tile2 is GridTileBomb) {
						return false;
					}
					if(m_floatingBombs > 0) {
						return false;
					}
					
					m_floatingBombs++;
					if(tile2 != null) {
						Console.Log("tileOnPos: " + tile2.m_cube.name);
					}
					
					// Blocked only by a placeholder or loose colliders: the bomb goes in front;
					// blocked by a real tile: it drops on the player's column with the alternate
					// animation.
					if((tile2 != null && tile2 is GridTileTemp) || tile2 == null && cols2.Length > 0) {
						m_bombDropOverPlayer = false;
						m_visual.animation.Play("Action");
					} else {
						m_bombDropOverPlayer = true;
						m_visual.animation.Play("ActionAlt");
					}
				}
				
				SoundMan.Play(m_sound.m_bombDrop, transform.position);
				
				// Bombs fire 0.25 s after preparing, not in the same frame.
				m_actionTrigger = 0.25f;
				return true;
			case Gadget.Hook:
				m_actionTrigger = 0;
				if(m_visual && m_visual.animation && !isSuper) {
					m_visual.animation.Play("ActionStart");
					m_visual.animation.PlayQueued("ActionCycle");
				}
				return true;
			case Gadget.Dragon:
				m_actionTrigger = 0;
				if(m_visual && m_visual.animation) {
					m_visual.animation.Play("Action");
				}
				return true;
			case Gadget.Diving:
				m_actionTrigger = 0;
				if(m_visual && m_visual.animation) {
					m_visual.animation.Play("Action");
				}
				return true;
			case Gadget.Fire:
				m_actionTrigger = 0;
				if(m_visual && m_visual.animation) {
					m_visual.animation.Play("Action");
				}
				return true;
			case Gadget.Electric:
				m_actionTrigger = 0;
				if(m_visual && m_visual.animation) {
					// Even counts play Action and odd counts play Action2.
					m_visual.animation.Play((m_actionCount & 1) == 0 ? "Action" : "Action2");
				}
				m_actionCount++;
				return true;
		}
		return false;
	}
	
	bool m_electricWrap = true;
	
	/// <summary>
	/// Carries out the action that was prepared, spawns what the gadget makes and sets
	/// m_actionTimer as the cooldown. A super call first clears the charged flag.
	/// </summary>
	public bool PerformAction(bool isSuper = false){
		if(isSuper) m_doSuper = false;
		
		switch(g_Globals.m_gadget) {
			case Gadget.None:
				if(isSuper == false){
					// Without a gadget, the normal action is a jump request and the super action
					// throws a boomerang.
					m_activateJump = true;
				} else {

					Vector3 spawnPos = transform.position;
					
					Quaternion spawnQuat = m_world.m_boomerang.transform.rotation;
					// Projectiles face right by default and are turned 180° around z when facing
					// left.
					if(m_dir == -1) spawnQuat *= Quaternion.Euler(0, 0, 180);
					
					Transform tmp = (Transform)Instantiate(m_world.m_boomerang, spawnPos, spawnQuat);
					tmp.parent = m_world.m_entitiesRoot.transform;
					// The projectile ignores the thrower's collider so it cannot hit the player at
					// spawn.
					Physics.IgnoreCollision(collider, tmp.collider, true);
					
					tmp.GetComponent<ControlBoomerang>().Launch(m_dir, 0, this, m_world, rigidbody.velocity);
					
					m_actionTimer = 0.5f;
				}
				return true;
			case Gadget.Arrow:
				Vector3 spawnPos2 = transform.position;
				
				Quaternion spawnQuat2 = m_world.m_arrow.transform.rotation;
				if(m_dir == -1) spawnQuat2 *= Quaternion.Euler(0, 0, 180);
				
				Transform tmp2;
				if(isSuper == false) {
					tmp2 = (Transform)Instantiate(m_world.m_arrow, spawnPos2, spawnQuat2);
				} else {
					tmp2 = (Transform)Instantiate(m_world.m_arrowSuper, spawnPos2, spawnQuat2);
				}
				tmp2.parent = m_world.m_entitiesRoot.transform;
				Physics.IgnoreCollision(collider, tmp2.collider, true);
				
				tmp2.GetComponent<ControlArrow>().Launch(m_dir, 0, this, m_world, rigidbody.velocity);
				
				m_actionTimer = 0.5f;
				return true;
			case Gadget.Snowball:
				Vector3 spawnPos3 = transform.position;
				
				Quaternion spawnQuat3 = m_world.m_snowball.transform.rotation;
					
				if(isSuper) {
					// Super ice does nothing after a drop-over-player bomb setup. Otherwise it
					// frees the reserved cell and launches an ice cube there, but only if nothing
					// overlaps the cell at release time.
					if (m_bombDropOverPlayer == true) {
                        return false;
                    }
				
					//Remove bomb
					if(m_bombTempTile != null) {
						Vector3 spawnPosCent = m_bombTempTile.m_gridPos.GridToVector3();
						
						m_world.SetTile(null, m_bombTempTile.m_gridPos);
						m_bombTempTile.Destroy();
						m_bombTempTile = null;
						
						Collider[] cols = Physics.OverlapSphere(spawnPosCent, 0.45f, 6324993);
						if(cols.Length == 0) {
							Transform tmpFire = (Transform)Instantiate(m_world.m_snowballSuper, spawnPos3, spawnQuat3);
							tmpFire.parent = m_world.m_entitiesRoot.transform;
							
							tmpFire.GetComponent<ControlIceCube>().Launch(spawnPosCent);
						}
						
						m_actionTimer = 0.25f;
					}
				} else {
					if(m_dir == -1) spawnQuat3 *= Quaternion.Euler(0, 0, 180);
				
					Transform tmpFire = (Transform)Instantiate(m_world.m_snowball, spawnPos3, spawnQuat3);
					tmpFire.parent = m_world.m_entitiesRoot.transform;
					Physics.IgnoreCollision(collider, tmpFire.collider, true);

					tmpFire.GetComponent<ControlSnowball>().Launch(m_dir, 0, this, m_world, rigidbody.velocity);
					
					m_actionTimer = 0.25f;
				}
				
				return true;
			case Gadget.Bomb:
				// True means the bomb is floating and not held by the grid; it is set when the
				// reserved cell became occupied, or when there was no reservation.
				bool turnedOffFloatingBombCounter = false;
			
				//Get bomb position
				Vector3 spawnPos4;
				
				if(m_bombTempTile != null) {
					spawnPos4 = m_bombTempTile.m_gridPos.GridToVector3();
					
					m_world.SetTile(null, m_bombTempTile.m_gridPos);
					m_bombTempTile.Destroy();
					m_bombTempTile = null;
					
					Collider[] isBusy = Physics.OverlapSphere(spawnPos4, 0.45f, 6324993);
					if(isBusy.Length > 0) {
						turnedOffFloatingBombCounter = true;
					}
				} else {
					// No reservation: the bomb goes on the player's column when dropping over
					// them, or one column ahead.
					spawnPos4 = new Vector3(Mathf.Round(transform.position.x + ((m_bombDropOverPlayer == true) ? 0 : m_dir * 1)), Mathf.Round(transform.position.y), 0);
					turnedOffFloatingBombCounter = true;
				}
				
				// In the air the drop is cancelled and the floating-bomb count taken back.
				if(!m_onGround && !m_onWater) {
					if(turnedOffFloatingBombCounter == true) {
						m_floatingBombs--;
					}
					return false;
				}
				
				//Spawn bomb visual
				ControlBomb tmpBomb;
				
				if(isSuper == false) {
					tmpBomb = ((Transform)Instantiate(m_world.m_visualBomb, spawnPos4, Quaternion.identity)).GetComponent<ControlBomb>();
				} else {
					tmpBomb = ((Transform)Instantiate(m_world.m_visualBombSuper, spawnPos4, Quaternion.Euler(0, 180, 0))).GetComponent<ControlBomb>();
				}
				
				//Setup bomb visual
				tmpBomb.m_isFloatingBomb = turnedOffFloatingBombCounter;
				tmpBomb.m_ownerPlayer = this;
                
				// Super bombs are thrown, floating bombs get no collider, and normal bombs become
				// a GridTileBomb tile in the grid that the visual links back to.
				if (isSuper){
					//Launch it like you're the snowball suit thrower
					m_actionTimer = 0.25f;
					tmpBomb.LaunchBomb(rigidbody.velocity, m_dir);
				} else if (turnedOffFloatingBombCounter){
					tmpBomb.collider.enabled = false;
				} else {
					//Basic, tile-based bomb -- no need to launch anything.
					GridTileBomb gridTileBomb = new GridTileBomb(m_world, new GridPos(spawnPos4), tmpBomb.transform);
					m_world.SetTile (gridTileBomb, gridTileBomb.m_gridPos);
					tmpBomb.m_tileBomb = gridTileBomb;
				}
				
				return true;
			case Gadget.Hook:
				// The hook super is a jump request with a 0.15 s cooldown; a normal shot first
				// cancels any hook jump, then fires on the rounded row with a 1 s cooldown.
				if(isSuper){
					m_activateJump = true;
					m_actionTimer = 0.15f;
				}else{
					//Cancel jump
					if(m_jumpTimer >= 0) {
						m_hookJumpKillTimer = -1;
						m_jumpTimer = -1;
						
						if(m_hookSuperParticles != null && m_hookSuperParticles.isPlaying) {
							m_hookSuperParticles.Stop();
							m_hookSuperParticles.Clear();
						}
					}
					
					Vector3 spawnPosHook = transform.position;
					spawnPosHook.y = Mathf.Round(spawnPosHook.y);
					
					Quaternion spawnQuatHook = m_world.m_hook.transform.rotation;
					if(m_dir == -1) spawnQuatHook *= Quaternion.Euler(0, 0, 180);
					
					Transform tmpHook = (Transform)Instantiate(m_world.m_hook, spawnPosHook, spawnQuatHook);
					tmpHook.parent = m_world.m_entitiesRoot.transform;

					tmpHook.GetComponent<ControlHook>().Launch(m_dir, 0, this, m_world, rigidbody.velocity);
					
					m_actionTimer = 1;
				}
				return true;
			case Gadget.Dragon:
				// The dragon super sends a fireball toward -m_dir without the 180° flip; the
				// normal action throws a lantern forward.
				if(isSuper) {
					Vector3 spawnPos5 = transform.position;
					
					Quaternion spawnQuat4 = m_world.m_snowball.transform.rotation;
					
					Transform tmpFire = (Transform)Instantiate(m_world.m_fireball, spawnPos5, spawnQuat4);
					tmpFire.parent = m_world.m_entitiesRoot.transform;
					Physics.IgnoreCollision(collider, tmpFire.collider, true);
					
					tmpFire.GetComponent<ControlFireball>().Launch(-m_dir, 0, this, m_world, rigidbody.velocity);
					
					m_actionTimer = 0.25f;
					
					return true;
				} else {
					Vector3 spawnPos5 = transform.position;
					
					Quaternion spawnQuat4 = m_world.m_snowball.transform.rotation;
					if(m_dir == -1) spawnQuat4 *= Quaternion.Euler(0, 0, 180);
					
					Transform tmpFire = (Transform)Instantiate(m_world.m_lantern, spawnPos5, spawnQuat4);
					tmpFire.parent = m_world.m_entitiesRoot.transform;
					Physics.IgnoreCollision(collider, tmpFire.collider, true);
					
					tmpFire.GetComponent<ControlLantern>().Launch(m_dir, 0, this, m_world, rigidbody.velocity);
					
					m_actionTimer = 0.25f;
					
					return true;
				}
			case Gadget.Diving:
				// The diving super wraps the player in a bubble, which fails if one already
				// exists; the model shrinks to 0.75 and moves under the bubble until DestroyBubble
				// undoes it.
				if(isSuper) {
					if(m_inBubble) {
						return false;
					}
					
					m_actionTimer = 0.25f;
					rigidbody.useGravity = false;

					m_bubbleCapturedFX = (Transform)Instantiate(m_world.m_bubbleCapturedFX, transform.position, Quaternion.identity);
					m_bubbleCapturedFX.transform.parent = transform;
					
					if(m_visual) {
						m_visual.localScale = 0.75f * m_visual.localScale;
						m_visual.localPosition = 0.75f * m_visual.localPosition;
						m_visual.parent = m_bubbleCapturedFX;
					}
					
					m_inBubble = true;
					if(m_soundCreateBubble) {
						SoundMan.Play(m_soundCreateBubble, transform.position);
					}
					
					return true;
				} else {
					Vector3 spawnPos5 = transform.position;
					
					Quaternion spawnQuat4 = m_world.m_snowball.transform.rotation;
					if(m_dir == -1) spawnQuat4 *= Quaternion.Euler(0, 0, 180);
					
					Transform tmpBubble = (Transform)Instantiate(m_world.m_bubble, spawnPos5, spawnQuat4);
					tmpBubble.parent = m_world.m_entitiesRoot.transform;
					Physics.IgnoreCollision(collider, tmpBubble.collider, true);
					
					tmpBubble.GetComponent<ControlBubble>().Launch(m_dir, 0, this, m_world, rigidbody.velocity);
					
					m_actionTimer = 0.25f;
					
					return true;
				}
			case Gadget.Fire:
				if(isSuper) {
					Vector3 spawnPos5 = transform.position;
					
					Quaternion spawnQuat4 = m_world.m_snowball.transform.rotation;
					
					Transform tmpFire = (Transform)Instantiate(m_world.m_fireball, spawnPos5, spawnQuat4);
					tmpFire.parent = m_world.m_entitiesRoot.transform;
					Physics.IgnoreCollision(collider, tmpFire.collider, true);
					
					tmpFire.GetComponent<ControlFireball>().Launch(m_dir, 0, this, m_world, rigidbody.velocity);
					
					m_actionTimer = 0.25f;
					
					return true;
				} else {
					// The fire suit's normal action is an explosion at the player; camera rumble
					// grows by 0.35 per enemy killed, with a 1 s cooldown.
					int killedEnemies = ControlBomb.BombExplosion(m_world, transform.position, false, false, 0);

					m_world.m_camRumbleAmountHF = Mathf.Max( m_world.m_camRumbleAmountHF, killedEnemies * 0.35f);
                    if (m_sndExplode) {
                        SoundMan.Play(m_sndExplode, transform.position);
                    }

					m_actionTimer = 1;
				}
				
				return true;
			case Gadget.Electric:
				List<Vector3> pointLst = new List<Vector3>();
				
				// Allows one wrap-around pass in DoElectricityShoot when the forward shot hits
				// nothing.
				m_electricWrap = true;
				int killed = 0;

				if(isSuper) {
					killed = DoElectricityCircle(collider, 7, 7);
					m_electricRangeFXScale = 0;
				} else {
					killed = DoElectricityShoot(collider, transform.position);
				}

				m_world.m_camRumbleAmountHF = Mathf.Max( m_world.m_camRumbleAmountHF, killed * 0.35f);
				
				// A shock that kills gives a longer sound and a 0.5 s cooldown; a miss gives 0.25
				// s.
				if(killed > 0) {
					if(m_sndShockLong) {
						SoundMan.Play(m_sndShockLong, transform.position);
					}
					m_actionTimer = 0.5f;
				} else {
					if(m_sndShockShort) {
						SoundMan.Play(m_sndShockShort, transform.position);
					}
					m_actionTimer = 0.25f;
				}
				
				if(m_prefabShockFX) {
					Transform circleFX = (Transform)Instantiate(m_prefabShockFX, transform.position + new Vector3(0, 0, -1), m_prefabShockFX.transform.rotation);
					circleFX.parent = transform;
					Destroy(circleFX.gameObject, 3);
				}
				
				// Incremented after the discharge so the next one carries a fresh value.
				m_globalShockCounter++;
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Draws a lightning bolt. With doRaycast, the end is cut short at the first blocker; two
	/// planes are spawned with frame offsets 0 and 0.5 and speeds -0.2 and 0.25 so they flicker out
	/// of step.
	/// </summary>
	void CreateElectricBolt(Collider srcCollider, Vector3 srcPos, Collider tgtCollider, Vector3 tgtPos, bool doRaycast) {
		if(doRaycast) {
			Vector3 dir = tgtPos - srcPos;
            RaycastHit hit;
            if (Physics.Raycast(srcPos, dir, out hit, dir.magnitude, 6291457)) {
                tgtPos = hit.point;
            }
        }
		
		for(int i = 0; i < 2; i++) {
			GameObject planeFX = (GameObject)Instantiate(m_prefabPlaneShock.gameObject, transform.position, Quaternion.identity);
			AnimPlaneRay anim = planeFX.GetComponent<AnimPlaneRay>();
			planeFX.renderer.material = m_matLightning;
			
			anim.m_srcCollider = srcCollider;
			anim.m_srcPos = srcPos;
			anim.m_tgtCollider = tgtCollider;
			anim.m_tgtPos = tgtPos;
			anim.m_frame = 0.5f * i;
			anim.m_speed = i > 0 ? 0.25f : -0.2f;
			
			anim.ConfigurePlane();
		}
	}
	
	/// <summary>
	/// Casts 10 units along m_dir from startPos three times (rayY -1 to 1, same ray each time); the
	/// stored counter stops repeated hits on the same entity. Returns the number killed, chained
	/// kills included.
	/// </summary>
	int DoElectricityShoot(Collider col, Vector3 startPos) {
		int numKilled = 0;
		
		int numRaysMade = 0;
		int totalRaysFound = 0;
		
		Vector3 endPoint = Vector3.zero;
		
		for(int rayY = -1; rayY <= 1; rayY++) {
			int layers = 14713601;
			// On the wrapped pass the layer mask also includes bit 1024.
			if(m_electricWrap == false) layers |= 1024;
        
			RaycastHit hit;
			if (Physics.Raycast(startPos, new Vector3(m_dir, 0, 0), out hit, 10, layers)) {
				totalRaysFound++;
				
				if(rayY == 0) endPoint = hit.point;
		
				//Shockable
				ControlStone e_stone = hit.collider.GetComponent<ControlStone>();
				if(e_stone != null) {
					if(e_stone.m_shockCounter != m_globalShockCounter) {
						if(e_stone.m_tile != null && e_stone.m_tile.CanPush()) {
							// A grounded player's shock pushes a pushable crate (Left when facing
							// right, Right when facing left) before hitting it.
							if(e_stone.m_tile is GridTileCrate && m_onGround){
								e_stone.m_tile.DoPush((m_dir == 1) ? TilePush.Left : TilePush.Right, true);
							}
						}
					
						if(e_stone.m_tile != null && e_stone.m_tile.CanDie() && e_stone.m_shockCounter != m_globalShockCounter) {
							
							e_stone.m_shockCounter = m_globalShockCounter;
							
							Console.Log("Electric bold found: " + e_stone.name);
							if(e_stone.m_tile.DoHit()) {
								numKilled++;
							}
							CreateElectricBolt(col, startPos, e_stone.collider, e_stone.collider.bounds.center, false);
							numRaysMade++;
						}
					}
				} else {
					ControlBase e_base = hit.collider.gameObject.GetComponent<ControlBase>();
					
                    if (e_base != null && e_base.m_shockCounter != m_globalShockCounter) {
                        e_base.m_shockCounter = m_globalShockCounter;
						
                        Console.Log("Electric bold found: " + e_base.name);
                        // An entity that dies passes the shock on to nearby entities within 4 by 3
                        // units.
                        if (e_base.Die(DieMode.Shock) > 0) {
							CreateElectricBolt(col, startPos, e_base.collider, e_base.collider.bounds.center, false);
							numRaysMade++;
							numKilled++;
                            
							numKilled += DoElectricityCircle(e_base.collider, 4, 3);
                        }
                    }
                }
			}
		}
		
		// A miss ends the bolt at the playfield edge (x = ±4). One wrap pass then fires from the
		// opposite edge with no source collider, and turns wrapping off so it cannot loop.
		if(totalRaysFound == 0) {
			endPoint = startPos;
			endPoint.x = 4 * m_dir;
			
			if(m_electricWrap) {
				m_electricWrap = false;
				numKilled += DoElectricityShoot(null, new Vector3(-4 * m_dir, startPos.y, startPos.z));
			}
		}
		
		// When nothing was hit, a bolt is still drawn toward the end point.
		if(numRaysMade == 0) {
			CreateElectricBolt(col, startPos, null, endPoint, false);
		}
		
		return numKilled;
	}
	
	/// <summary>
	/// Chains a shock outward from a collider and returns the number killed.
	/// </summary>
	int DoElectricityCircle(Collider shockPos, float radiusX, float radiusY) {
        int numKilled = 0;
		
        List<Collider> colList = new List<Collider>();
        // A sphere with the diagonal radius covers the box, then the box test trims it: radii 7
        // and 7 give a sphere of ≈9.9 that keeps colliders within 7 in x, 7 in y and 1 in z.
        foreach (Collider col in Physics.OverlapSphere(shockPos.bounds.center, Mathf.Sqrt(radiusX * radiusX + radiusY * radiusY))) {
            if (Mathf.Abs(col.bounds.center.x - shockPos.bounds.center.x) <= radiusX) {
                if (Mathf.Abs(col.bounds.center.y - shockPos.bounds.center.y) <= radiusY) {
                    if (Mathf.Abs(col.bounds.center.z - shockPos.bounds.center.z) <= 1) {
                        colList.Add(col);
                    }
                }
            }
        }
		
		// Nearest first, so the chain spreads outward from the source.
		colList.Sort(
			delegate(Collider c1, Collider c2) {
				float dist1 = Vector3.Distance(c1.bounds.center, shockPos.bounds.center);
				float dist2 = Vector3.Distance(c2.bounds.center, shockPos.bounds.center);
				
				if(dist1 < dist2) return -1;
				if(dist1 > dist2) return 1;
				
				return 0;
			}
		);

        foreach (Collider col in colList) {
            ControlBase eb = col.gameObject.GetComponent<ControlBase>();
            if(eb != null && eb.m_shockCounter != m_globalShockCounter) {
				
				// Players, stones and entities without a collider are skipped.
				if(eb is ControlPlayer) continue;
				if(eb is ControlStone) continue;
				if(eb.collider == null) continue;
				
				Vector3 dir = eb.collider.bounds.center - shockPos.bounds.center;
	            RaycastHit hit;
	            // An entity is marked and shocked only with a clear line of sight; each kill
	            // recurses with the same radii, and marking before Die keeps the recursion from
	            // coming back to it.
	            if (!Physics.Raycast(shockPos.bounds.center, dir, out hit, dir.magnitude, 6291457)) {
					eb.m_shockCounter = m_globalShockCounter;
                	int diedNum = eb.Die(DieMode.Shock);
					
					if(diedNum > 0) {
						CreateElectricBolt(shockPos, shockPos.bounds.center, eb.collider, eb.collider.bounds.center, false);
						diedNum += DoElectricityCircle(eb.collider, radiusX, radiusY);
					}
					
					numKilled += diedNum;
				}
            }
        }
		return numKilled;
    }
	
	public override bool IsFrozen(){
		// True while the ice timer runs.
		return (m_frozenDieTimer > 0) ? true : false;
	}
	
	/// <summary>
	/// Returns 1 when the player died and 0 when the hit was absorbed or ignored. A disabled
	/// component (already dying under AnimDeath) returns 0.
	/// </summary>
	public override int Die(DieMode mode) {
		if(!enabled) {
			return 0;
		}
		
		// A shot while the fire suit effect is on only puts the fire out.
		if(m_fireRenderers != null && mode == DieMode.Shot) {
			if(m_hasFireFX) {
				SoundMan.Play(m_sound.m_fireEstingish, transform.position);
			}
			StopFireSuitFX();
			m_hasFireFX = false;
			return 0;
		}
		
		// Charge effects are cleared even when the death is then ignored below.
		if(m_chargeParticles != null){
			for(int i=0; i<m_chargeParticles.Length; i++){
				if(m_chargeParticles[i] != null) {
					m_chargeParticles[i].Stop();
					m_chargeParticles[i].Clear();
				}
			}
		}
		
		if(m_world.m_cutsceneState != CutsceneState.None) return 0;
		
		if(m_world.m_gameOver == true || m_world.m_endOfLevel == true || m_world.m_bossFightWon == true) {
			return 0;
		}
		
		if(m_isSuperTimer >= 0) {
			//Don't die when in super mode
			return 0;
		}
		
		// The first frozen hit swaps the placeholder for an ice tile on the old cell and freezes
		// the body for 2 s; the update methods then finish with Die(DieMode.Alone).
		if(mode == DieMode.Frozen && m_frozenDieTimer <= 0) {
			GridPos gp = new GridPos(transform.position);
			
			m_world.SetTile(null, m_moveTempTile.m_gridPos);
			m_moveTempTile.Destroy();
			m_moveTempTile = new GridTileIce(m_world, m_moveTempTile.m_gridPos, false);
			m_moveTempOnGrid = m_world.SetTile(m_moveTempTile, m_moveTempTile.m_gridPos);
	
			rigidbody.useGravity = false;
			rigidbody.isKinematic = true;
			collider.enabled = false;
			
			if(m_visual && m_visual.animation) {
				m_visual.animation.Stop();
			}
				
			m_frozenDieTimer = 2;
			return 0;
		}
			
		m_actionTrigger = -1;
		
		m_world.m_isPlayerDie = true;

		m_sound.m_sndSwimming = false;
		m_sound.m_sndUnderwater = false;
		
		m_sound.m_sndFlyingIdle = false;
		m_sound.m_sndFlyingMove = false;
		
		if(m_world.m_bossFight && m_world.m_bossFight.m_bossCharacter) {
			m_world.m_bossFight.m_bossCharacter.PlayerHit();
		}
		
		m_world.m_restartPlayer = 2;
		
        // Lives never go below zero.
        m_world.m_lifeCur--;
        if (m_world.m_lifeCur < 0) {
            m_world.m_lifeCur = 0;
        }
		
		if(m_isSuperSuit && g_Globals.m_gadget == Gadget.Snowball) {
			m_world.DestroySuperIce();
		}
		
        m_isDead = true;

        //Stop song
        m_sound.m_songType = SongType.None;
		
		DestroyTempTile();
		
		ReleaseFromObject(Vector3.zero);
		
		if(mode == DieMode.Water) {
			SoundMan.Play(m_sound.m_dieDrown, transform.position);
			
			Transform bubbles = (Transform)Instantiate(m_world.m_bubblesFX, transform.position, Quaternion.identity);
			Destroy(bubbles.gameObject, 5);
		} else if (mode == DieMode.Fire) {
			Transform burned = (Transform)Instantiate(m_dieFireFX, transform.position, Quaternion.identity);
			burned.parent = transform;
			Destroy(burned.gameObject, 3);
			
			SoundMan.Play(m_sound.m_dieBurned, transform.position);
		} else {
			SoundMan.Play(m_sound.m_diePlayer, transform.position);
		}
		
		if (m_dieFX != null) {
			Transform fx = (Transform)Instantiate(m_dieFX, transform.position + new Vector3(0, 0, -1), Quaternion.identity);
			Destroy(fx.gameObject, 3);
		}
		
		if(m_inBubble) {
			DestroyBubble();
		}
			
        // With AnimDeath, the Die clip plays, OnDestroy's cleanup runs by hand, and this component
        // is disabled so later Die calls return 0; without it the object is destroyed and Unity
        // runs OnDestroy.
        AnimDeath ad = gameObject.GetComponent<AnimDeath>();
        if (ad != null) {
			if(m_visual && m_visual.animation) {
				m_visual.animation.Play("Die");
			}
			
            OnDestroy();
            enabled = false;
            ad.enabled = true;
        } else {
            Destroy(gameObject);
        }
		
        // Unity destroys objects at the end of the frame, so the transform can still be read here.
        m_world.m_lastPlayerDeathPos = transform.position;
        m_world.m_lastPlayerDeathMode = mode;
		
		// The first death on the first story level unlocks its achievement once.
		if(g_AllLevels.GetGameMode() == GameMode.Story && g_AllLevels.GetSelLevelIndex() == 0 && !g_SaveData.m_curPlayer.GetAchievements().IsUnlocked(Achievement.DEAD_LEVEL_1)) {
			g_SaveData.m_curPlayer.GetAchievements().New(Achievement.DEAD_LEVEL_1);
		}
		
		return 1;
	}
}
