// Stand-in for UnityEngine.Input (Unity engine): keys, mouse/touch and accelerometer, set by the console for the frames they last; axes rest at 0.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// A button's changes, each from a frame number on; GetX(frame) reads the last change made by then.
		class Timeline<T>
		{
			readonly List<KeyValuePair<int, T>> changes = new List<KeyValuePair<int, T>>();

			public void Add(T value)
			{
				int frame = Time.frameCount + 1;
				if (changes.Count > 0 && changes[changes.Count - 1].Key >= frame)
					frame = changes[changes.Count - 1].Key + 1;
				changes.Add(new KeyValuePair<int, T>(frame, value));
			}

			public T At(int frame)
			{
				while (changes.Count > 1 && changes[1].Key < Time.frameCount)
					changes.RemoveAt(0);
				T value = default(T);
				foreach (KeyValuePair<int, T> c in changes)
					if (c.Key <= frame)
						value = c.Value;
				return value;
			}
		}

		struct Pointer
		{
			public bool down;
			public Vector3 position;
		}

		static Dictionary<KeyCode, Timeline<bool>> keys = new Dictionary<KeyCode, Timeline<bool>>();
		static Timeline<Pointer> mouse = new Timeline<Pointer>();

		static Input()
		{
			Engine.OnReset += () =>
			{
				keys.Clear();
				mouse = new Timeline<Pointer>();
				acceleration = new Vector3(0f, 0f, -1f);
			};
		}

		static bool Key(KeyCode key, int frame)
		{
			Timeline<bool> t;
			return keys.TryGetValue(key, out t) && t.At(frame);
		}

		public static bool GetKey(KeyCode key) { return Key(key, Time.frameCount); }
		public static bool GetKeyDown(KeyCode key) { return Key(key, Time.frameCount) && !Key(key, Time.frameCount - 1); }
		public static bool GetKeyUp(KeyCode key) { return !Key(key, Time.frameCount) && Key(key, Time.frameCount - 1); }

		public static bool GetMouseButton(int button) { return button == 0 && mouse.At(Time.frameCount).down; }
		public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && !mouse.At(Time.frameCount - 1).down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !GetMouseButton(button) && mouse.At(Time.frameCount - 1).down; }
		public static Vector3 mousePosition { get { return mouse.At(Time.frameCount).position; } }

		public static Vector3 acceleration { get; private set; } = new Vector3(0f, 0f, -1f);
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }

		// The stand-in's control surface (console and tests). A key pressed is down for the next frame
		// processed and up the frame after; mouse states queue up one frame each (down at the start of a
		// swipe, moved, up), so a touch sequence plays over the frames that follow.
		public static void PressKey(KeyCode key)
		{
			Timeline<bool> t;
			if (!keys.TryGetValue(key, out t))
				keys[key] = t = new Timeline<bool>();
			t.Add(true);
			t.Add(false);
		}

		public static void SetMouse(bool down, Vector3 position)
		{
			mouse.Add(new Pointer { down = down, position = position });
		}

		public static void SetAcceleration(Vector3 value)
		{
			acceleration = value;
		}
	}
}
