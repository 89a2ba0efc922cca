/*
 * Awake gives this object one looping AudioSource for each song and each loop clip. Start resets
 * the pause state and sets volumes from the save. Each Update starts or stops each loop to match
 * m_songType and the m_snd flags. During their own Update the saws lower m_sawMinPlayerDist;
 * LateUpdate turns that distance into the saw loop's volume and then resets it. One-shot clips go
 * through the static Play.
 */
using UnityEngine;

/// <summary>
/// The sounds of a level, beside GridWorld on the main camera: the clips that the actors play,
/// the level and boss songs, and the loops that the actors switch on and off with flags.
/// </summary>
public class SoundMan : MonoBehaviour
{
	/// <summary>
	/// Static, so a value set in one scene is still there in the next; Start clears it. While it is
	/// set, Update and LateUpdate keep the swimming, underwater, flying and saw loops stopped, but
	/// the songs and the score-count loop are unaffected.
	/// </summary>
	public static bool IsGamePaused = false;

	public AudioClip m_songLevel;
	public AudioClip m_songBoss;
	[HideInInspector] public AudioSource m_srcSongLevelLoop;
	[HideInInspector] public AudioSource m_srcSongBossLoop;
	/// <summary>
	/// Update plays the level song for Level and the boss song for Boss; None stops both.
	/// </summary>
	[HideInInspector] public SongType m_songType = SongType.None;

	public AudioClip m_applauses;
	public AudioClip m_beat;
	public AudioClip m_bombDrop;
	public AudioClip m_bonusDiscover;
	public AudioClip m_breakBoulder;
	public AudioClip m_breakCrystal;
	public AudioClip m_breakFrozenWater;
	public AudioClip m_breakIce;
	public AudioClip m_breakIcePlayer;
	public AudioClip m_breakStone;
	public AudioClip m_bubbleExplode;
	public AudioClip m_checkpointActivate;
	public AudioClip m_checkpointSpawn;
	public AudioClip m_dieBurned;
	public AudioClip m_dieDrown;
	/// <summary>
	/// Each array starts with one empty slot; the Inspector sets its real size.
	/// </summary>
	public AudioClip[] m_dieEnemy = new AudioClip[1];
	public AudioClip m_diePlayer;
	public AudioClip m_dieShock;
	public AudioClip m_dig;
	public AudioClip m_fireEstingish;
	public AudioClip[] m_footstepsPlayer = new AudioClip[1];
	public AudioClip[] m_footstepsPlayerWater = new AudioClip[1];
	public AudioClip m_landCharacter;
	public AudioClip m_landStone;
	public AudioClip m_levelDone;
	public AudioClip m_lifeBonusEndScore;
	public AudioClip m_shockHit;
	public AudioClip m_starCollect;
	public AudioClip m_tileCrack;
	public AudioClip m_tileShake;
	public AudioClip m_waterBreath;
	public AudioClip m_waterDig;
	public AudioClip m_waterFall;
	public AudioClip m_waterJumpOut;
	public AudioClip m_waterTimeTick;

	// loops, played while their flag is set
	public AudioClip m_loopSwimming;
	public AudioClip m_loopUnderwater;
	public AudioClip m_loopFlyingIdle;
	public AudioClip m_loopFlyingMove;
	public AudioClip m_loopScoreCount;
	public AudioClip m_loopSaw;
	[HideInInspector] public bool m_sndSwimming = false;
	[HideInInspector] public bool m_sndUnderwater = false;
	[HideInInspector] public bool m_sndFlyingIdle = false;
	[HideInInspector] public bool m_sndFlyingMove = false;
	[HideInInspector] public bool m_sndScoreCount = false;

	// the saws set the distance of the nearest one to the player each frame; it is heard within m_sawHearDist
	public float m_sawHearDist = 6f;
	/// <summary>
	/// float.MaxValue means that no saw reported this frame, so the saw loop stays silent.
	/// </summary>
	[HideInInspector] public float m_sawMinPlayerDist = float.MaxValue;

	private AudioSource m_srcSwimming;
	private AudioSource m_srcUnderwater;
	private AudioSource m_srcFlyingIdle;
	private AudioSource m_srcFlyingMove;
	private AudioSource m_srcScoreCount;
	private AudioSource m_srcSaw;


	void Awake()
	{
		// The sources are made in Awake because Start sets the song volumes on them.
		m_srcSongLevelLoop = NewLoop(m_songLevel);
		m_srcSongBossLoop = NewLoop(m_songBoss);
		m_srcSwimming = NewLoop(m_loopSwimming);
		m_srcUnderwater = NewLoop(m_loopUnderwater);
		m_srcFlyingIdle = NewLoop(m_loopFlyingIdle);
		m_srcFlyingMove = NewLoop(m_loopFlyingMove);
		m_srcScoreCount = NewLoop(m_loopScoreCount);
		m_srcSaw = NewLoop(m_loopSaw);
	}

	void Start()
	{
		// The flag may still be true from the scene before.
		IsGamePaused = false;
		AudioListener.pause = false;
		// Sound mute silences everything through the listener. Music mute only zeroes the two song
		// sources, so the other loops stay audible.
		AudioListener.volume = g_SaveData.m_game.IsSoundMute() ? 0f : 1f;
		float musicVolume = g_SaveData.m_game.IsMusicMute() ? 0f : 1f;
		m_srcSongLevelLoop.volume = musicVolume;
		m_srcSongBossLoop.volume = musicVolume;
		// Update starts the level song on the first frame after this.
		m_songType = SongType.Level;
	}

	AudioSource NewLoop(AudioClip clip)
	{
		AudioSource src = gameObject.AddComponent<AudioSource>();
		src.clip = clip;
		src.loop = true;
		// Nothing sounds until Update's SetPlaying asks for it.
		src.playOnAwake = false;
		return src;
	}

	void Update()
	{
		// The two checks exclude each other, so at most one song plays; switching m_songType stops
		// the other song in the same frame.
		SetPlaying(m_srcSongLevelLoop, m_songType == SongType.Level);
		SetPlaying(m_srcSongBossLoop, m_songType == SongType.Boss);

		SetPlaying(m_srcSwimming, m_sndSwimming && !IsGamePaused);
		SetPlaying(m_srcUnderwater, m_sndUnderwater && !IsGamePaused);
		SetPlaying(m_srcFlyingIdle, m_sndFlyingIdle && !IsGamePaused);
		SetPlaying(m_srcFlyingMove, m_sndFlyingMove && !IsGamePaused);
		SetPlaying(m_srcScoreCount, m_sndScoreCount);
	}

	void LateUpdate()
	{
		// the saws have all reported in their Update
		bool sawHeard = m_sawMinPlayerDist < m_sawHearDist && !IsGamePaused;
		if (sawHeard)
		{
			// Volume falls linearly with distance: with a hearing distance of 6, a saw at 1.5
			// plays at 1 - 1.5/6 = 0.75, and one just under 6 is near silent.
			m_srcSaw.volume = 1f - m_sawMinPlayerDist / m_sawHearDist;
		}
		SetPlaying(m_srcSaw, sawHeard);
		// Resetting here means the saws must report again next frame, or the loop stops.
		m_sawMinPlayerDist = float.MaxValue;
	}

	void SetPlaying(AudioSource src, bool play)
	{
		// Play and Stop are called only when the state changes, so a loop that is already playing
		// is not restarted from the beginning every frame.
		if (play && !src.isPlaying)
		{
			src.Play();
		}
		else if (!play && src.isPlaying)
		{
			src.Stop();
		}
	}

	/// <summary>
	/// Pauses every sound until the caller clears AudioListener.pause.
	/// </summary>
	public void Paused()
	{
		// IsGamePaused is left unchanged here.
		AudioListener.pause = true;
	}

	public static void Play(AudioClip clip, Vector3 pos)
	{
		// A missing clip is skipped rather than played.
		if (clip == null)
		{
			return;
		}
		// Unity plays the clip from a temporary object at pos, which removes itself when the clip
		// ends.
		AudioSource.PlayClipAtPoint(clip, pos);
	}
}
