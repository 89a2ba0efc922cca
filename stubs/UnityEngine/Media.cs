// Stand-in for Unity's audio, animation and particles: each part holds its state (clip,
// isPlaying, time, speed) and advances it with the frames; nothing sounds or moves on screen.
// A clip that the code asks for and no art holds is a blank one of length 0.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal interface ITicking { void Tick(float dt); }

	public class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 1;
	}

	public class AudioSource : Behaviour, ITicking
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerPause;
		public bool ignoreListenerVolume;
		public int priority = 128;
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; time = 0f; }
		/// <summary>
		/// Both delayed overloads ignore the delay and start the source at once; Unity waits the
		/// given delay before playing.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { isPlaying = false; time = 0f; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip oneShot) { }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
		void ITicking.Tick(float dt)
		{
			if (!isPlaying || AudioListener.pause && !ignoreListenerPause) return;
			time += dt * pitch;
			if (clip == null || time >= clip.length) { if (loop && clip != null && clip.length > 0f) time %= clip.length; else if (!loop) isPlaying = false; }
		}
		/// <summary>
		/// Nothing is created or played here; Unity makes a temporary game object with an
		/// AudioSource that plays the clip and is then destroyed.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }
	public enum AnimationBlendMode { Blend, Additive }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal AnimationState(AnimationClip clip) { this.clip = clip; }
		public static implicit operator bool(AnimationState s) { return s != null; }
		public AnimationClip clip { get; private set; }
		public string name { get { return clip.name; } }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		internal bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || clip.wrapMode == WrapMode.Loop; } }
	}

	public class Animation : Behaviour, IEnumerable, ITicking
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		readonly List<string> m_queue = new List<string>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public bool animatePhysics;
		public WrapMode wrapMode;
		public AnimationCullingType cullingType;

		public AnimationState this[string name] { get { return State(name); } }
		/// <summary>
		/// An unknown name yields a new blank state instead of null, so Play of an unknown name
		/// returns true here, while Unity returns null from the indexer and false from Play.
		/// </summary>
		AnimationState State(string name)
		{
			if (name == null) return null;
			if (!m_states.TryGetValue(name, out AnimationState s))
				m_states[name] = s = new AnimationState(clip != null && clip.name == name ? clip : new AnimationClip { name = name }) { wrapMode = wrapMode };
			return s;
		}
		public AnimationClip GetClip(string name) { return State(name).clip; }
		public void AddClip(AnimationClip c, string newName) { m_states[newName] = new AnimationState(c) { wrapMode = wrapMode }; }
		public int GetClipCount() { return m_states.Count; }
		public bool isPlaying { get { return m_states.Values.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { return m_states.TryGetValue(name, out AnimationState s) && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = State(animation);
			foreach (AnimationState o in m_states.Values) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0f; }
			s.enabled = true;
			s.time = 0f;
			m_queue.Clear();
			return true;
		}
		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			if (queue == QueueMode.PlayNow || !isPlaying) { Play(animation, mode); return State(animation); }
			m_queue.Add(animation);
			return State(animation);
		}
		/// <summary>
		/// Each CrossFade switches at once and ignores fadeLength; Unity fades the weights over
		/// that time.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation, queue); }
		/// <summary>
		/// Blend only enables the state and ignores the weight and fade arguments, unlike Unity,
		/// which moves the weight toward targetWeight over fadeLength.
		/// </summary>
		public void Blend(string animation) { State(animation).enabled = true; }
		public void Blend(string animation, float targetWeight) { Blend(animation); }
		public void Blend(string animation, float targetWeight, float fadeLength) { Blend(animation); }
		public void Stop() { foreach (AnimationState s in m_states.Values) { s.enabled = false; s.time = 0f; } m_queue.Clear(); }
		public void Stop(string name) { if (m_states.TryGetValue(name, out AnimationState s)) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in m_states.Values) s.time = 0f; }
		public void Rewind(string name) { State(name).time = 0f; }
		/// <summary>
		/// Sample does nothing here; Unity applies the current animation state to the objects.
		/// </summary>
		public void Sample() { }
		public IEnumerator GetEnumerator() { return m_states.Values.ToList().GetEnumerator(); }

		void ITicking.Tick(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in m_states.Values.ToList())
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (!s.Loops && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)) { s.enabled = false; s.time = s.speed >= 0f ? s.length : 0f; }
			}
			if (m_queue.Count > 0 && !isPlaying) { string next = m_queue[0]; m_queue.RemoveAt(0); State(next).enabled = true; State(next).time = 0f; }
		}
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve() { keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }
		public int AddKey(float time, float value) { keys = keys.Concat(new[] { new Keyframe(time, value) }).OrderBy(k => k.time).ToArray(); return Array.FindIndex(keys, k => k.time == time); }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { float s = (v1 - v0) / (t1 - t0); return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0)); }
		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
		/// <summary>Hermite interpolation between the keys, clamped at both ends.</summary>
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0f;
			if (t <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (t >= last.time) return last.value;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i], b = keys[i + 1];
				if (t > b.time) continue;
				float dt = b.time - a.time, u = (t - a.time) / dt, u2 = u * u, u3 = u2 * u;
				return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * dt * a.outTangent + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * dt * b.inTangent;
			}
			return last.value;
		}
	}

	public class ParticleSystem : Component, ITicking
	{
		public bool loop = true;
		public bool playOnAwake = true;
		public float duration = 1f;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public Color startColor = Color.white;
		public float startSize = 1f;
		public float startSpeed = 1f;
		public float startLifetime = 1f;
		public float startDelay;
		public float playbackSpeed = 1f;
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public bool isStopped { get { return !isPlaying && !isPaused; } }
		public int particleCount { get; private set; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { isPlaying = true; isPaused = false; time = 0f; if (withChildren) Children(p => p.Play(false)); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { isPlaying = false; isPaused = false; if (withChildren) Children(p => p.Stop(false)); }
		public void Pause() { isPaused = isPlaying; isPlaying = false; }
		public void Clear() { particleCount = 0; }
		public void Clear(bool withChildren) { Clear(); }
		public void Emit(int count) { particleCount += count; }
		public void Simulate(float t) { time += t; }
		/// <summary>
		/// IsAlive follows isPlaying here, so it turns false on Stop; in Unity it stays true while
		/// emitted particles are still alive.
		/// </summary>
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }
		void Children(Action<ParticleSystem> a) { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) a(p); }
		void ITicking.Tick(float dt)
		{
			if (!isPlaying) return;
			time += dt * playbackSpeed;
			if (!loop && time >= duration + startLifetime) { isPlaying = false; particleCount = 0; }
		}
	}
	public class ParticleSystemRenderer : Renderer { }
}
