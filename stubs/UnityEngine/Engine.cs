// Stand-in for the Unity player itself (Unity engine): the object registry, the lifecycle messages, the frame loop, and the
// engine-control members that only the start (play/) and the tests call; the game never calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal sealed class Invocation
		{
			internal MonoBehaviour target;
			internal string method;
			internal double time;
			internal float rate;
		}

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> enabledList = new List<Component>();
		internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> loads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static List<GameObject> building;
		static double fixedAccumulator;

		// PlayerPrefs' folder; tests point it at a temporary folder.
		public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".survivalrun");
		// Relative WWW URLs ("../php/x.php") resolve against it.
		public static string BaseUrl;
		// Hosts the code names that a stand-in answers on this machine (e.g. the version server): host -> its URL here.
		public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();
		// The Facebook page stand-in hooks Application.ExternalCall here.
		public static Action<string, object[]> OnExternalCall;
		// Statics of other stand-ins that must be cleared between tests subscribe.
		public static event Action OnReset;

		// The live objects (not prefabs, not destroyed), active or not.
		public static IEnumerable<GameObject> Objects { get { return objects.FindAll(o => o.live && o); } }

		// Destroys every object (with OnDisable/OnDestroy), clears registries, time, scenes and layer names, fires OnReset.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go && go.transform.parentTransform == null)
					DestroyNow(go);
			objects.Clear();
			enabledList.Clear();
			destroys.Clear();
			invokes.Clear();
			coroutines.Clear();
			pendingStarts.Clear();
			scenes.Clear();
			loads.Clear();
			building = null;
			fixedAccumulator = 0;
			Time.Reset();
			LayerMask.Reset();
			if (OnReset != null)
				OnReset();
		}

		// Names a layer for LayerMask.NameToLayer (e.g. "Mask").
		public static void NameLayer(int layer, string name)
		{
			LayerMask.names[layer] = name;
		}

		// Runs build as a scene load: objects made in it get no Awake/OnEnable until it returns; then unassigned serialized
		// fields of their scripts get defaults and placeholders, then Awake/OnEnable run in creation order.
		public static void LoadScene(Action build)
		{
			Time.levelStart = Time.now;
			Build(build);
		}

		// A scene loadable by name (Application.LoadLevelAdditiveAsync, an asset bundle's scene).
		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// The registered builder runs as a scene load at the start of the next frame; then the operation is done.
		public static AsyncOperation LoadSceneAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			loads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		// Marks a hierarchy as an asset: not live (no messages, not found, no triggers); its scripts' fields are filled as at a
		// scene load. Build prefabs inside LoadScene's build (or inactive) so that they never get Awake.
		public static GameObject MakePrefab(GameObject root)
		{
			List<GameObject> tree = Tree(root);
			foreach (GameObject go in tree)
			{
				go.live = false;
				go.pending = false;
			}
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
				{
					Refresh(c);
					FillScript(c, false);
				}
			return root;
		}

		// Frames of 1/30 s until that much unscaled time has passed.
		public static void Run(float seconds)
		{
			double end = Time.unscaled + seconds;
			while (Time.unscaled < end - 1e-6)
				Frame();
		}

		// A message (e.g. OnApplicationPause with true) to every active, enabled script; a null arg sends none.
		public static void SendToAll(string message, object arg)
		{
			foreach (Component c in enabledList.ToArray())
				if (c is MonoBehaviour && c.enabledState)
					Message(c, message, arg, arg != null);
		}

		// One frame: Starts, fixed steps (FixedUpdate, triggers), Update, Invokes, coroutines, engine components, LateUpdate, destroys.
		public static void Frame()
		{
			Time.frames++;
			Time.unscaled += 1.0 / 30;
			Time.delta = (float)(1.0 / 30 * Time.timeScale);
			Time.now += Time.delta;
			foreach (KeyValuePair<string, AsyncOperation> load in loads.ToArray())
			{
				loads.Remove(load);
				Action build;
				if (scenes.TryGetValue(load.Key, out build))
					Build(build);
				else
					Debug.LogError("Level '" + load.Key + "' couldn't be loaded because it has not been added to the build settings.");
				load.Value.Complete();
			}
			MonoBehaviour[] starts = pendingStarts.ToArray();
			pendingStarts.Clear();
			foreach (MonoBehaviour mb in starts)
				if (mb.enabledState && !mb.started)
					RunStart(mb);
			fixedAccumulator += Time.delta;
			while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Phase("FixedUpdate");
					Collider.TestTriggers();
				}
				finally
				{
					Time.inFixedStep = false;
				}
			}
			Phase("Update");
			RunInvokes();
			RunCoroutines();
			foreach (Component c in enabledList.ToArray())
				if (c.enabledState && c is Behaviour)
					((Behaviour)c).OnEngineFrame();
			Phase("LateUpdate");
			List<KeyValuePair<Object, double>> due = destroys.FindAll(d => d.Value <= Time.now + 1e-6);
			destroys.RemoveAll(d => d.Value <= Time.now + 1e-6);
			foreach (KeyValuePair<Object, double> d in due)
				DestroyNow(d.Key);
			objects.RemoveAll(o => o.destroyed);
		}

		static void Phase(string message)
		{
			foreach (Component c in enabledList.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.enabledState)
					continue;
				if (!mb.started)
					RunStart(mb);
				if (mb.enabledState)
					Message(mb, message);
			}
		}

		static void RunStart(MonoBehaviour mb)
		{
			mb.started = true;
			Message(mb, "Start");
		}

		static void RunInvokes()
		{
			List<Invocation> due = invokes.FindAll(i => i.time <= Time.now + 1e-6);
			due.Sort((a, b) => a.time.CompareTo(b.time));
			foreach (Invocation i in due)
			{
				if (!invokes.Contains(i))
					continue;
				if (i.rate > 0f && i.target)
					i.time += i.rate;
				else
					invokes.Remove(i);
				if (i.target && !Message(i.target, i.method))
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		static void RunCoroutines()
		{
			for (bool stepped = true; stepped; )
			{
				stepped = false;
				foreach (Coroutine co in coroutines.ToArray())
				{
					if (co.done || co.lastFrame == Time.frames)
						continue;
					if (!co.owner)
						co.done = true;
					else if (co.waitingOn == null || !co.waitingOn.keepWaiting)
					{
						Step(co);
						stepped = true;
					}
				}
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.owner.live || !owner.owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.lastFrame = Time.frames;
			co.waitingOn = null;
			while (!co.done)
			{
				IEnumerator e = co.stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					LogException(ex);
					co.done = true;
					return;
				}
				if (co.done)
					return;
				if (!more)
				{
					co.stack.Pop();
					co.done = co.stack.Count == 0;
					continue;
				}
				object current = e.Current;
				if (current is IEnumerator)
				{
					co.stack.Push((IEnumerator)current);
					continue;
				}
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null)
					wait.until = Time.now + wait.seconds;
				co.waitingOn = current as YieldInstruction;
				return;
			}
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
		{
			invokes.Add(new Invocation { target = target, method = method, time = Time.now + time, rate = rate });
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (building != null)
			{
				go.pending = true;
				building.Add(go);
			}
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
		}

		// The object and its descendants, parents first.
		internal static List<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(root.transform, list);
			return list;
		}

		static void AddTree(Transform t, List<GameObject> list)
		{
			list.Add(t.owner);
			foreach (Transform child in t.children)
				AddTree(child, list);
		}

		// Live, active objects (for the lookups), in creation order.
		internal static IEnumerable<GameObject> Active()
		{
			for (int i = 0; i < objects.Count; i++)
				if (objects[i].live && objects[i] && objects[i].activeInHierarchy)
					yield return objects[i];
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (GameObject go in Tree(root))
				foreach (Component c in go.components.ToArray())
					Refresh(c);
		}

		// Brings a component's messages in line with its state: Awake on first activation, OnEnable/OnDisable on changes.
		internal static void Refresh(Component c)
		{
			GameObject go = c.owner;
			if (c.destroyed || go.pending || c is Transform)
				return;
			bool active = go.live && !go.dying && go.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Message(c, "Awake");
				if (c.destroyed)
					return;
				active = go.live && !go.dying && go.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			bool enable = active && (b == null || b.enabledFlag);
			MonoBehaviour mb = c as MonoBehaviour;
			if (enable && !c.enabledState)
			{
				c.enabledState = true;
				enabledList.Add(c);
				if (mb != null && !mb.started)
					pendingStarts.Add(mb);
				Message(c, "OnEnable");
			}
			else if (!enable && c.enabledState)
			{
				c.enabledState = false;
				enabledList.Remove(c);
				Message(c, "OnDisable");
			}
			if (!active && mb != null)
				mb.StopAllCoroutines();
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				if (go.dying)
					return;
				List<GameObject> tree = Tree(go);
				foreach (GameObject g in tree)
					g.dying = true;
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						Kill(c);
				go.transform.SetParentRaw(null);
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					foreach (Component c in g.components)
						c.destroyed = true;
				}
			}
			else if (component is Transform)
				Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
			else if (component != null)
			{
				Kill(component);
				component.owner.components.Remove(component);
				component.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c.enabledState)
			{
				c.enabledState = false;
				enabledList.Remove(c);
				Message(c, "OnDisable");
			}
			if (c.awoken)
				Message(c, "OnDestroy");
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.StopAllCoroutines();
				mb.CancelInvoke();
			}
		}

		// SendMessage/SendMessageUpwards/BroadcastMessage: every script (even disabled) of the active objects given.
		internal static void Send(List<GameObject> targets, string message, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
				if (go && go.live && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour && !c.destroyed && Message(c, message, value, hasValue))
							received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + message + " has no receiver!");
		}

		// Calls a message by reflection; a returned IEnumerator runs as a coroutine. False when the script has no such method.
		internal static bool Message(Component c, string message, object value = null, bool hasValue = false)
		{
			object result;
			if (!CallMethod(c, message, value, hasValue, out result))
				return false;
			if (result is IEnumerator && c is MonoBehaviour)
				StartCoroutine((MonoBehaviour)c, (IEnumerator)result, message);
			return true;
		}

		internal static bool CallMethod(Component c, string name, object value, bool hasValue, out object result)
		{
			result = null;
			MethodInfo method = null;
			MethodInfo[] found = Methods(c.GetType(), name);
			foreach (MethodInfo m in found)
			{
				ParameterInfo[] p = m.GetParameters();
				if (hasValue && p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value)))
				{
					method = m;
					break;
				}
			}
			if (method == null)
				method = Array.Find(found, m => m.GetParameters().Length == 0);
			if (method == null && !hasValue)
				method = Array.Find(found, m => m.GetParameters().Length == 1);
			if (method == null)
				return false;
			object[] args = null;
			if (method.GetParameters().Length == 1)
			{
				Type pt = method.GetParameters()[0].ParameterType;
				args = new object[] { hasValue ? value : pt.IsValueType ? Activator.CreateInstance(pt) : null };
			}
			try
			{
				result = method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
			return true;
		}

		// As Unity does, an exception in a script is printed and the frame goes on.
		static void LogException(Exception ex)
		{
			Debug.LogError(string.Join("\n", Array.FindAll(ex.ToString().Split('\n'), line => !line.Contains(" System.Reflection.") && !line.Contains(" UnityEngine.Engine."))));
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!methods.TryGetValue(type, out byName))
				methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						list.Add(m);
			return byName[name] = list.ToArray();
		}

		// The component type of that name (AddComponent("UIListItemContainer")).
		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found))
				return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				try
				{
					foreach (Type t in a.GetTypes())
						if (t.Name == name && typeof(Component).IsAssignableFrom(t))
							return types[name] = t;
				}
				catch (ReflectionTypeLoadException)
				{
				}
			}
			throw new ArgumentException("AddComponent: no component type named '" + name + "'");
		}
	}
}
