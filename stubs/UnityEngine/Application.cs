// Stand-in for UnityEngine.Application (Unity engine): platform and the device's language are settings; URLs, page calls and
// Quit are printed.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		// The stand-in's control surface: the start sets the platform and language; the console reads quitRequested.
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool quitRequested;

		static Application()
		{
			Engine.OnReset += () => { platform = RuntimePlatform.Android; systemLanguage = SystemLanguage.English; quitRequested = false; runInBackground = false; };
		}

		public static bool isEditor { get { return false; } }
		public static bool runInBackground;
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			Console.WriteLine("Quit");
			Engine.SendToAll("OnApplicationQuit", null);
			quitRequested = true;
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			Console.WriteLine("ExternalCall: " + functionName + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")");
			if (Engine.OnExternalCall != null)
				Engine.OnExternalCall(functionName, args);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.LoadSceneAsync(levelName);
		}
	}
}
