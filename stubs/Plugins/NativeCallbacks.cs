// Stand-in for the native side of the phone plug-ins (their UnitySendMessage calls back into Unity): answers run on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeCallbacks : MonoBehaviour
{
	static NativeCallbacks runner;
	static readonly List<Action> queue = new List<Action>();

	static NativeCallbacks()
	{
		Engine.OnReset += () => queue.Clear();
	}

	// A plug-in's answer, delivered as Unity delivers a native message: from this object's next Update.
	internal static void Later(Action answer)
	{
		if (!runner)
			runner = new GameObject("NativeCallbacks").AddComponent<NativeCallbacks>();
		queue.Add(answer);
	}

	void Update()
	{
		Action[] due = queue.ToArray();
		queue.Clear();
		foreach (Action answer in due)
			answer();
	}
}
