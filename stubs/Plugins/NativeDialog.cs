// Stand-in for the phone's native dialogs (alert view, tweet sheet) that F84RateOurApp and F84Twitter show: printed, answered by the console's `tap`.
using System;
using UnityEngine;

public static class NativeDialog
{
	static string[] answers;
	static Action<string> onAnswer;

	static NativeDialog()
	{
		Engine.OnReset += () => onAnswer = null;
	}

	internal static void Show(string question, Action<string> answered, params string[] names)
	{
		answers = names;
		onAnswer = answered;
		Debug.Log("[dialog] " + question + "  (tap " + string.Join(" / tap ", names) + ")");
	}

	// The stand-in's control surface (console `tap`, tests): true when a pending dialog took the answer and fired its event.
	public static bool Answer(string name)
	{
		if (onAnswer == null)
			return false;
		string answer = Array.Find(answers, a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));
		if (answer == null)
			return false;
		Action<string> answered = onAnswer;
		onAnswer = null;
		Debug.Log("[dialog] " + answer);
		answered(answer);
		return true;
	}
}
