// Stand-in for iTween (Pixelplacement iTween 2.x plug-in): each tween is a component on its target, stepped in Update on the engine's clock, driven by a Hash of named arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInCubic,
		easeOutCubic
	}

	static List<iTween> tweens = new List<iTween>();

	Hashtable args;
	string method, tweenName;
	EaseType easeType;
	bool realtime, begun, isFloat;
	float time, delay, elapsed, lastRealtime;
	Vector3 from, to;
	Vector3[] path;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		// An odd last argument is silently dropped, whereas iTween logs an error and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move");
	}

	// by "amount" in the target's own axes
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, "moveby");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale");
	}

	// jumps to "scale" and grows back to the present scale
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Vector3 scale = target.transform.localScale;
		target.transform.localScale = (Vector3)args["scale"];
		args["scale"] = scale;
		Launch(target, args, "scale");
	}

	// "from" to "to" (float or Vector3), each step sent to "onupdate"
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "value");
	}

	public static void Stop()
	{
		foreach (iTween tween in tweens.ToArray())
			tween.Kill();
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in tweens.ToArray())
		{
			if (tween && tween.gameObject == target)
				tween.Kill();
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in tweens.ToArray())
		{
			if (tween && tween.gameObject == target && tween.tweenName == name)
				tween.Kill();
		}
	}

	// a Catmull-Rom curve through the points, percent 0..1 spread evenly over its sections
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		int n = path.Length;
		if (n < 2)
			return path[0];
		Vector3[] pts = new Vector3[n + 2];
		Array.Copy(path, 0, pts, 1, n);
		pts[0] = path[0] + (path[0] - path[1]);
		pts[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
		int sections = n - 1;
		percent = Mathf.Clamp01(percent);
		int i = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
		float u = percent * sections - i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	static float Float(Hashtable args, string key, float value)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : value;
	}

	static void Launch(GameObject target, Hashtable args, string method)
	{
		tweens.RemoveAll(t => !t);
		string kind = method == "moveby" ? "move" : method;
		foreach (iTween old in tweens.ToArray())
		{
			// a new move or scale replaces the one already running on that object
			if (old.gameObject == target && kind != "value" && (old.method == "moveby" ? "move" : old.method) == kind)
				old.Kill();
		}
		iTween tween = target.AddComponent<iTween>();
		// Keys not read in this class, such as "looptype", "onstart" and "space", are ignored,
		// unlike iTween, which honours them.
		tween.args = args;
		tween.method = method;
		tween.tweenName = args["name"] as string;
		// Only an EaseType value is accepted, so a string name, which iTween parses, makes this
		// cast throw.
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		tween.realtime = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		tween.time = Float(args, "time", 1f);
		tween.delay = Float(args, "delay", 0f);
		tween.lastRealtime = Time.realtimeSinceStartup;
		tweens.Add(tween);
	}

	void Kill()
	{
		tweens.Remove(this);
		if (this)
		{
			enabled = false;
			Destroy(this);
		}
	}

	Vector3 Value(object v)
	{
		if (v is Vector3)
			return (Vector3)v;
		isFloat = true;
		// Anything that is not a Vector3 is read as a float, so the Color, Vector2 and Rect values
		// that iTween's ValueTo accepts fail here.
		return new Vector3(Convert.ToSingle(v), 0f, 0f);
	}

	// reads the start values once the delay is over
	void Begin()
	{
		begun = true;
		bool local = args.Contains("islocal") && (bool)args["islocal"];
		float length;
		if (method == "value")
		{
			from = Value(args["from"]);
			to = Value(args["to"]);
			length = (to - from).magnitude;
		}
		else if (method == "scale")
		{
			from = transform.localScale;
			to = (Vector3)args["scale"];
			length = (to - from).magnitude;
		}
		else if (args.Contains("path"))
		{
			path = (Vector3[])args["path"];
			length = 0f;
			for (int i = 1; i < path.Length; i++)
				length += (path[i] - path[i - 1]).magnitude;
		}
		else
		{
			from = local ? transform.localPosition : transform.position;
			to = from;
			if (method == "moveby")
				to += transform.rotation * (Vector3)args["amount"];
			if (args.Contains("position"))
				to = (Vector3)args["position"];
			// Even for moveby these keys set the end coordinate, whereas iTween's MoveBy adds "x",
			// "y" and "z" as amounts.
			to = new Vector3(Float(args, "x", to.x), Float(args, "y", to.y), Float(args, "z", to.z));
			length = (to - from).magnitude;
		}
		if (args.Contains("speed"))
			time = length / Convert.ToSingle(args["speed"]);
	}

	void Apply(float e)
	{
		if (path != null)
		{
			Vector3 position = PointOnPath(path, e);
			Vector3 direction = position - transform.position;
			if ((bool)(args["orienttopath"] ?? false) && direction.magnitude > 1e-5f)
				transform.rotation = Quaternion.LookRotation(direction);
			transform.position = position;
			return;
		}
		Vector3 v = from + (to - from) * e;
		if (method == "scale")
			transform.localScale = v;
		else if (method == "value")
			Send(args["onupdatetarget"], "onupdate", isFloat ? (object)v.x : v);
		else if (args.Contains("islocal") && (bool)args["islocal"])
			transform.localPosition = v;
		else
			transform.position = v;
	}

	void Send(object receiver, string key, object arg)
	{
		string message = args[key] as string;
		if (message == null)
			return;
		GameObject target = receiver as GameObject ?? gameObject;
		if (arg != null)
			target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		elapsed += realtime ? now - lastRealtime : Time.deltaTime;
		lastRealtime = now;
		if (elapsed < delay)
			return;
		if (!begun)
			Begin();
		float t = time > 0f ? Mathf.Min((elapsed - delay) / time, 1f) : 1f;
		float e = easeType == EaseType.easeInCubic ? t * t * t : easeType == EaseType.easeOutCubic ? 1f - (1f - t) * (1f - t) * (1f - t) : t;
		Apply(e);
		if (t < 1f)
			return;
		Kill();
		Send(args["oncompletetarget"], "oncomplete", args["oncompleteparams"]);
	}
}
