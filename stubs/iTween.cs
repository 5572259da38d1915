// Plain stand-in for the tween library (iTween), written from the scripts' calls: ValueTo, MoveTo
// and RotateTo as a tween component on the object, run in game time by the stand-in's frame loop,
// with the six eases the scripts name, callbacks by method name or Action<object>, Stop,
// StopByName and Vector3Update.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutQuint, easeInOutSine, easeInQuint, easeOutExpo, easeOutQuart, easeOutSine }

	enum Kind { Value, Move, Rotate }

	Kind kind;
	Vector3 from, to;
	float duration, elapsed;
	EaseType ease;
	object onUpdate;
	GameObject onUpdateTarget, onCompleteTarget;
	string onComplete, tweenName;

	/// <summary>Pairs of key and value; keys are matched without regard to case.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, args, Kind.Value);
		t.from = new Vector3(Convert.ToSingle(args["from"]), 0f, 0f);
		t.to = new Vector3(Convert.ToSingle(args["to"]), 0f, 0f);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, args, Kind.Move);
		t.from = target.transform.position;
		t.to = (Vector3)args["position"];
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, args, Kind.Rotate);
		t.from = target.transform.eulerAngles;
		Vector3 goal = (Vector3)args["rotation"];
		t.to = new Vector3(Nearest(t.from.x, goal.x), Nearest(t.from.y, goal.y), Nearest(t.from.z, goal.z));
	}

	/// <summary>Stops every tween on the object.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) target.Remove(t);
	}

	/// <summary>Stops every tween of that name, on any object.</summary>
	public static void StopByName(string name)
	{
		foreach (GameObject go in Engine.Objects)
		{
			foreach (iTween t in go.GetComponents<iTween>())
			{
				if (t.tweenName == name) go.Remove(t);
			}
		}
	}

	/// <summary>Moves current toward target by speed × deltaTime of the gap.</summary>
	public static Vector3 Vector3Update(Vector3 current, Vector3 target, float speed)
	{
		return current + (target - current) * (speed * Time.deltaTime);
	}

	static iTween Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		object ease = args["easetype"];
		t.ease = ease is string s ? (EaseType)Enum.Parse(typeof(EaseType), s) : ease is EaseType e ? e : EaseType.easeOutExpo;
		t.onUpdate = args["onupdate"];
		t.onUpdateTarget = args["onupdatetarget"] as GameObject ?? target;
		t.onComplete = args["oncomplete"] as string;
		t.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
		t.tweenName = args["name"] as string;
		return t;
	}

	static float Nearest(float from, float to)
	{
		float delta = (to - from) % 360f;
		if (delta > 180f) delta -= 360f;
		if (delta < -180f) delta += 360f;
		return from + delta;
	}

	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeOutQuint: return 1f - (float)Math.Pow(1f - t, 5);
			case EaseType.easeInOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
			case EaseType.easeInQuint: return (float)Math.Pow(t, 5);
			case EaseType.easeOutQuart: return 1f - (float)Math.Pow(1f - t, 4);
			case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			default: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
		}
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
		Vector3 value = Vector3.LerpUnclamped(from, to, Ease(ease, t));
		if (kind == Kind.Move)
		{
			transform.position = value;
		}
		else if (kind == Kind.Rotate)
		{
			transform.eulerAngles = value;
		}
		else if (onUpdate is Action<object> action)
		{
			action(value.x);
		}
		else if (onUpdate is string method)
		{
			Engine.SendMessage(onUpdateTarget, method, value.x);
		}
		if (t < 1f) return;
		gameObject.Remove(this);
		if (onComplete != null) Engine.SendMessage(onCompleteTarget, onComplete);
	}
}
