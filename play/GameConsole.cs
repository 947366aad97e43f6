using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

// The typed commands that stand in for the touch screen, keys, tilt, controllers and the phone's app life; each lets at
// least one frame of the loaded scene run.
public class GameConsole
{
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	const string Help = "commands: tap NAME, swipe left|right|up|down, key KEYCODE, tilt X [Y], connect icade|moga [pocket], disconnect icade|moga, "
		+ "button NAME, app pause|resume, skillz start [SEED], wait SECONDS, screen, quit";

	// Reads commands one a line until quit, Application.Quit or the end of input; echo prints each (for piped input).
	public void Run(TextReader input, bool echo)
	{
		for (string line = input.ReadLine(); line != null; line = input.ReadLine())
		{
			if (line.Trim().Length == 0)
				continue;
			if (echo)
				Console.WriteLine("> " + line.Trim());
			if (!Execute(line) || Application.quitRequested)
				return;
		}
	}

	// One command, then the frames it takes; false when it ends the loop. A script's exception is printed, as Unity does.
	public bool Execute(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		int frames;
		try
		{
			frames = Command(words[0].ToLowerInvariant(), words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : null);
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
			frames = 1;
		}
		Frames(frames);
		return frames >= 0;
	}

	// Does a command; returns how many frames it takes (-1: quit).
	static int Command(string command, string arg, string extra)
	{
		float number;
		switch (command)
		{
			case "tap":
				Tap(arg);
				return 1;
			case "swipe":
				Reader(command, "InputManager");
				return Swipe(arg.ToLowerInvariant());
			case "key":
				Reader(command, "InputManager");
				KeyCode key;
				if (Enum.TryParse(arg, true, out key) && !char.IsDigit(arg[0]))
					Input.PressKey(key);
				else
					Console.WriteLine("key: no KeyCode named '" + arg + "' (e.g. Escape, Space, LeftArrow)");
				return 2;
			case "tilt":
				Reader(command, "Adventurer");
				float y = Input.acceleration.y;
				if (Number(arg, out number) && (extra == null || Number(extra, out y)))
					Input.SetAcceleration(new Vector3(number, y, Input.acceleration.z));
				return 1;
			case "connect":
			case "disconnect":
				Connect(arg.ToLowerInvariant(), command == "connect", extra);
				return 1;
			case "button":
				Reader(command, "InputManager");
				if (!F84iCadeManager.Press(arg) && !Moga_ControllerManager.Press(arg))
					Console.WriteLine("button: no connected controller has a button '" + arg + "'");
				return 2;
			case "app":
				if (arg == "pause" || arg == "resume")
				{
					Engine.SendToAll("OnApplicationPause", arg == "pause");
					Engine.SendToAll("OnApplicationFocus", arg != "pause");
				}
				else
					Console.WriteLine("app: pause or resume");
				return 1;
			case "skillz":
				if (arg == "start")
					F84SkillzManager.instance.OnMatchWillBegin(extra ?? new System.Random().Next(1, 100000).ToString(CultureInfo.InvariantCulture));
				else
					Console.WriteLine("skillz: start [SEED]");
				return 1;
			case "wait":
				if (!Number(arg, out number) || number <= 0f)
					return 1;
				Engine.Run(number);
				return 0;
			case "screen":
				Screen();
				return 1;
			case "quit":
				Application.Quit();
				return -1;
			default:
				Console.WriteLine(Help);
				return 1;
		}
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame();
	}

	// Says so when the scene has no script of that type to read what a command gives.
	static void Reader(string command, string type)
	{
		foreach (GameObject go in Engine.Objects)
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				if (mb.GetType().Name == type)
					return;
		Console.WriteLine(command + ": no " + type + " in the scene yet to read it");
	}

	static bool Number(string text, out float value)
	{
		if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			return true;
		Console.WriteLine("expected a number, got '" + text + "'");
		return false;
	}

	// A native dialog's answer, else the active button of that name (the current panel's first).
	static void Tap(string name)
	{
		if (NativeDialog.Answer(name))
			return;
		// ROW/NAME: the button NAME under an object named ROW (e.g. a list row).
		string row = name.Contains("/") ? name.Substring(0, name.LastIndexOf('/')) : null;
		name = name.Substring(name.LastIndexOf('/') + 1);
		UIButton button = null;
		foreach (GameObject go in Engine.Objects)
			foreach (UIButton b in go.GetComponents<UIButton>())
				if (go.name == name && go.activeInHierarchy && InView(go.transform) && (row == null || Under(go, row)) && (button == null || InCurrentPanel(go)))
					button = b;
		if (button != null)
		{
			Camera ui = UICamera();
			if (ui != null)
				Input.SetMouse(false, ui.WorldToScreenPoint(button.transform.position));
			if (!button.Tap())
				Console.WriteLine("tap: button " + name + " is disabled (or the UI input is locked)");
			return;
		}
		Console.WriteLine("tap: no dialog answer or active button named '" + name + "'");
	}

	// The finger is where the button is: on the UI camera (the active orthographic camera drawn last).
	static Camera UICamera()
	{
		Camera ui = null;
		foreach (GameObject go in Engine.Objects)
			foreach (Camera c in go.GetComponents<Camera>())
				if (c.orthographic && c.enabled && go.activeInHierarchy && (ui == null || c.depth > ui.depth))
					ui = c;
		return ui;
	}

	// Under an object named ancestor, or under a tile whose own label shows it (a friend's name, spaces removed).
	static bool Under(GameObject go, string ancestor)
	{
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			if (t.name == ancestor)
				return true;
			for (int i = 0; i < t.childCount; i++)
			{
				SpriteText label = t.GetChild(i).GetComponent<SpriteText>();
				if (label != null && label.Text.Replace(" ", "") == ancestor)
					return true;
			}
		}
		return false;
	}

	static List<UIPanelBase> CurrentPanels()
	{
		List<UIPanelBase> panels = new List<UIPanelBase>();
		foreach (GameObject go in Engine.Objects)
		{
			UIPanelManager manager = go.GetComponent<UIPanelManager>();
			if (manager != null && go.activeInHierarchy && manager.CurrentPanel != null && manager.CurrentPanel.gameObject.activeInHierarchy)
				panels.Add(manager.CurrentPanel);
		}
		return panels;
	}

	static bool InCurrentPanel(GameObject go)
	{
		foreach (UIPanelBase panel in CurrentPanels())
			for (Transform t = go.transform; t != null; t = t.parent)
				if (t == panel.transform)
					return true;
		return false;
	}

	// Finger down mid-screen, moved 200 pixels, lifted: one frame each, as InputManager reads a swipe (over 30 pixels).
	static int Swipe(string direction)
	{
		Vector3 start = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2, 0f);
		Vector3 move = direction == "left" ? Vector3.left : direction == "right" ? Vector3.right : direction == "up" ? Vector3.up : direction == "down" ? Vector3.down : Vector3.zero;
		if (move == Vector3.zero)
			Console.WriteLine("swipe: left, right, up or down");
		else
		{
			Input.SetMouse(true, start);
			Input.SetMouse(true, start + move * 200f);
			Input.SetMouse(false, start + move * 200f);
		}
		return 3;
	}

	// A Moga is a Pro, or a Pocket when model says so.
	static void Connect(string controller, bool connected, string model)
	{
		if (controller == "icade")
			F84iCadeManager.Connect(connected);
		else if (controller != "moga")
			Console.WriteLine("connect: icade or moga [pocket]");
		else if (!Moga_ControllerManager.Connect(connected, !"pocket".Equals(model, StringComparison.OrdinalIgnoreCase)))
			Console.WriteLine("connect: this scene has no MogaControllerManager");
	}

	// The current panel(s): their active buttons, and the texts their labels show (the labels under the panel, and those its
	// scripts hold that the scene has not built yet); the popups and dialogs in view; then the track ahead.
	static void Screen()
	{
		List<UIPanelBase> panels = CurrentPanels();
		if (panels.Count == 0)
			Console.WriteLine("Panel: (none)");
		foreach (UIPanelBase panel in panels)
			Show("Panel", panel);
		foreach (GameObject go in Engine.Objects)
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				string type = mb.GetType().Name;
				if ((type.EndsWith("Popup") || type.EndsWith("Dialog") || type.EndsWith("Display") || type.EndsWith("Screen")) && go.activeInHierarchy && InView(go.transform) && !InCurrentPanel(go))
					Show("Popup", mb);
			}
		// The Facebook page's frame around the game: its buttons and the loading pane.
		foreach (GameObject go in Engine.Objects)
			if (GameState.FACEBOOK && go.transform.parent == null && go.GetComponents<MonoBehaviour>().Length == 0 && go.activeInHierarchy && InView(go.transform)
				&& (GameWorld.Instance == null || go.transform != GameWorld.Instance.Origin)
				&& (go.GetComponentsInChildren<UIButton>().Length > 0 || go.GetComponentsInChildren<SpriteText>().Length > 0))
				Show("Page", go.transform);
		VungleManager vungle = VungleManager.instance;
		if (vungle != null && ((vungle.KeepRunningNotification != null && InView(vungle.KeepRunningNotification.transform)) || (vungle.GrubRewardNotification != null && vungle.GrubRewardNotification.transform.parent != null && InView(vungle.GrubRewardNotification.transform))))
			Show("Popup", VungleManager.instance);
		Console.WriteLine("Track: " + Track());
	}

	static void Show(string kind, Component root)
	{
		List<MonoBehaviour> scripts = new List<MonoBehaviour>(root.GetComponents<MonoBehaviour>());
		scripts.RemoveAll(mb => mb.GetType().Assembly == typeof(UIPanel).Assembly);
		Console.WriteLine(kind + ": " + root.name + (scripts.Count == 0 && kind != "Page" ? " (no script on it yet)" : ""));
		List<string> buttons = new List<string>();
		foreach (UIButton b in root.GetComponentsInChildren<UIButton>())
			if (b.gameObject.activeInHierarchy && InView(b.transform))
				buttons.Add(b.name);
		if (buttons.Count > 0)
			Console.WriteLine("  buttons: " + string.Join(", ", buttons));
		List<SpriteText> texts = new List<SpriteText>(root.GetComponentsInChildren<SpriteText>());
		foreach (MonoBehaviour mb in scripts)
			for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
				{
					object value = f.IsStatic ? null : f.GetValue(mb);
					foreach (object o in value is SpriteText[] ? (SpriteText[])value : new[] { value })
						if (o is SpriteText && !texts.Contains((SpriteText)o))
							texts.Add((SpriteText)o);
				}
		foreach (SpriteText text in texts)
			if (text && text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.Text) && InView(text.transform))
				Console.WriteLine("  " + text.name + ": " + text.Text.Replace("\n", " / "));
	}

	// The game hides things by moving them 1000 units or more away, or by scaling them to nothing; a panel its manager has
	// dismissed is out of view though its objects stay active, but for the supply drop popup on the Facebook inbox, which hides by its place.
	static bool InView(Transform t)
	{
		for (Transform panel = t; panel.parent != null && !panel.GetComponent<SupplyDropPopup>(); panel = panel.parent)
		{
			UIPanelManager manager = panel.parent.GetComponent<UIPanelManager>();
			if (manager != null && panel.GetComponent<UIPanelBase>() != null && manager.CurrentPanel != panel.GetComponent<UIPanelBase>())
				return false;
		}
		Vector3 p = t.position, s = t.lossyScale;
		return Mathf.Abs(p.x) < 1000f && Mathf.Abs(p.y) < 1000f && Mathf.Abs(p.z) < 1000f && s.x != 0f && s.y != 0f;
	}

	// The run: where the runner is, then the piece underfoot and those ahead up to the next turn, each with how far ahead it
	// is and what it asks of the runner (read from its colliders), its coins and power-up.
	static string Track()
	{
		GameWorld world = GameWorld.Instance;
		PlatformPiece piece = world == null || !world.MainCamera.gameObject.activeInHierarchy ? null : world.GetNearestPlatformToPlayer();
		Adventurer runner = Adventurer.Instance;
		if (runner != null && runner.movementState == Adventurer.MovementState.Dead && Time.timeScale == 0f)
			return "(the run is over)";
		if (piece == null || runner == null)
			return runner == null || piece == null && world != null && !world.MainCamera.gameObject.activeInHierarchy ? "(no run)" : "(none underfoot; runner " + runner.movementState + ")";
		Vector3 at = Adventurer.AdventurerTransform.position;
		List<string> lines = new List<string>();
		// The world moves half as fast again in a base jump or the mining cart (GameWorld's own flags).
		bool faster = (bool)typeof(GameWorld).GetField("isInBaseJump", Members).GetValue(world) || (bool)typeof(GameWorld).GetField("isInMiningCart", Members).GetValue(world);
		float speed = (15f + 20f * GameWorld.SpeedRatio) * (faster ? 1.5f : 1f);
		lines.Add(string.Format(CultureInfo.InvariantCulture, "{0}, {1} m, about {2:0} m/s; runner {3} at x {4:0.0}{5}", world.EnvironmentBeingDisplayed,
			GameState.Instance.CurrentDistance, speed, runner.movementState, at.x, at.y > 0.05f ? string.Format(CultureInfo.InvariantCulture, ", y {0:0.0}", at.y) : ""));
		float ahead = piece.ConnectionTransforms[0].position.z;
		for (int i = 0; piece != null && i < 12; i++, piece = piece.NextPiece)
		{
			bool turn = piece.ConnectionTransforms.Length > 2 || piece.PieceType == PlatformPiece.PlatformType.CornerLeft || piece.PieceType == PlatformPiece.PlatformType.CornerRight;
			List<string> notes = new List<string>();
			if (turn)
				notes.Add("swipe " + (piece.LeftPiece != null && piece.RightPiece != null ? "left or right" : piece.LeftPiece != null ? "left" : "right") + " in its last 20 m");
			foreach (BoxCollider c in piece.GetComponentsInChildren<BoxCollider>())
				if (c.enabled && c.GetComponent<Collectible>() == null && c.GetComponent<PowerUp>() == null)
					notes.Add(What(c.tag, new Bounds(c.center, c.size)));
			notes.RemoveAll(string.IsNullOrEmpty);
			if (notes.Contains("keep left") && notes.Contains("keep right"))
			{
				notes.RemoveAll(n => n.StartsWith("keep "));
				notes.Add("keep to the middle");
			}
			int coins = piece.GetComponentsInChildren<Collectible>().Length;
			if (coins > 0)
				notes.Add(coins + (coins == 1 ? " coin" : " coins"));
			if (piece.AttachedPowerUp != null)
				notes.Add(piece.AttachedPowerUp.PowerUpType.ToString());
			if (piece.DistanceMarkers != null)
				foreach (GameObject marker in piece.DistanceMarkers)
					notes.Add("marker \"" + marker.GetComponent<ScoreMarker>().ScoreText.Text + "\"");
			// A turn is where it turns, half way through it.
			float distance = turn ? ahead + 5f : ahead;
			lines.Add(string.Format(CultureInfo.InvariantCulture, "  {0,-28} {1,-18} {2}", piece.name.Replace("(Clone)", ""), distance <= 0f ? "underfoot" : string.Format(CultureInfo.InvariantCulture, "in {0:0} m ({1:0.0} s)", distance, distance / speed), string.Join(", ", notes)));
			if (turn)
				break;
			ahead += (piece.ConnectionTransforms[1].position - piece.ConnectionTransforms[0].position).magnitude;
		}
		return string.Join(Environment.NewLine, lines);
	}

	// What a piece's collider asks of the runner, from its tag and its box across and above the piece's run.
	static string What(string tag, Bounds b)
	{
		bool wide = b.min.x < -2f && b.max.x > 2f;
		string side = b.center.x < -0.3f ? "keep right" : b.center.x > 0.3f ? "keep left" : "keep left or right";
		switch (tag)
		{
			case "Deadly":
				return !wide ? side : b.min.y >= 0.9f ? "slide under" : b.min.y >= 0.5f ? "jump or slide" : "jump";
			case "Gap":
				return wide ? "jump the gap" : side;
			case "Trip":
				return "jump the root (or trip)";
			case "Enter":
				return "into the gully";
			case "Exit":
				return "out of the gully";
			case "Start":
				return "the slope down";
			case "BaseStart":
				return "base jump";
			case "BaseEnd":
				return "parachute";
			case "RiverStart":
				return "into the river";
			case "RiverEnd":
				return "out of the river";
			default:
				return "";
		}
	}
}
