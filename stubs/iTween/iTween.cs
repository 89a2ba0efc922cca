// Stand-in for the iTween tweening library: MoveTo, ScaleTo, Stop and Hash as the game calls them.
// A tween is a component on the target that waits `delay`, then moves or scales it linearly over
// `time` seconds of game time (easetype is ignored), and at the end sends `oncomplete` (with
// `oncompleteparams` if given) to `oncompletetarget`, or to the target itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Scale }

	Kind m_kind;
	bool m_isLocal;
	float m_time;
	float m_delay;
	float m_elapsed;
	bool m_running;
	bool m_stopped;
	Vector3 m_from;
	Vector3 m_to;
	string m_onComplete;
	object m_onCompleteParams;
	GameObject m_onCompleteTarget;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash: an odd number of arguments");
			return null;
		}
		for (int i = 0; i < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move, "position");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale, "scale");
	}

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.m_stopped = true;
			Destroy(tween);
		}
	}

	/// <summary>
	/// Only position or scale, time, delay, islocal and the oncomplete keys are read here; keys the
	/// real iTween also takes, such as x, y, z, speed, looptype, onstart and onupdate, are ignored.
	/// </summary>
	static void Launch(GameObject target, Hashtable args, Kind kind, string valueKey)
	{
		if (target == null || args == null) return;
		iTween tween = target.AddComponent<iTween>();
		tween.m_kind = kind;
		tween.m_isLocal = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
		tween.m_time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.m_delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween.m_onComplete = args["oncomplete"] as string;
		tween.m_onCompleteParams = args["oncompleteparams"];
		tween.m_onCompleteTarget = args["oncompletetarget"] as GameObject;
		tween.m_to = ToVector(args[valueKey], tween.Current());
	}

	static Vector3 ToVector(object value, Vector3 fallback)
	{
		if (value is Vector3) return (Vector3)value;
		if (value is Vector2) return (Vector2)value;
		if (value is Transform) return ((Transform)value).position;
		return fallback;
	}

	Vector3 Current()
	{
		if (m_kind == Kind.Scale) return transform.localScale;
		return m_isLocal ? transform.localPosition : transform.position;
	}

	void Apply(Vector3 v)
	{
		if (m_kind == Kind.Scale) transform.localScale = v;
		else if (m_isLocal) transform.localPosition = v;
		else transform.position = v;
	}

	void Update()
	{
		if (m_stopped) return;
		if (!m_running)
		{
			m_delay -= Time.deltaTime;
			if (m_delay > 0f) return;
			m_running = true;
			m_from = Current();
			m_elapsed = 0f;
		}
		m_elapsed += Time.deltaTime;
		if (m_time > 0f && m_elapsed < m_time)
		{
			Apply(Vector3.Lerp(m_from, m_to, m_elapsed / m_time));
			return;
		}
		Apply(m_to);
		m_stopped = true;
		Destroy(this);
		if (!string.IsNullOrEmpty(m_onComplete))
		{
			GameObject receiver = m_onCompleteTarget != null ? m_onCompleteTarget : gameObject;
			if (m_onCompleteParams != null) receiver.SendMessage(m_onComplete, m_onCompleteParams, SendMessageOptions.DontRequireReceiver);
			else receiver.SendMessage(m_onComplete, SendMessageOptions.DontRequireReceiver);
		}
	}
}
