// Stand-in for Unity's scene loading and Instantiate (Unity engine): serialized-field defaults at a load, hierarchy cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly Assembly stubs = typeof(Object).Assembly;

		static void Build(Action build)
		{
			List<GameObject> outer = building, made = new List<GameObject>();
			building = made;
			try
			{
				build();
				for (int i = 0; i < made.Count; i++)
					if (made[i].live && made[i])
						foreach (Component c in made[i].components.ToArray())
							FillScript(c, true);
			}
			finally
			{
				building = outer;
			}
			foreach (GameObject go in made)
				go.pending = false;
			foreach (GameObject go in made)
				foreach (Component c in go.components.ToArray())
					Refresh(c);
		}

		// Unity's defaults for a game script's serialized fields still null; engine-typed ones get blank placeholders.
		static void FillScript(Component c, bool live)
		{
			if (!(c is MonoBehaviour))
				return;
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.Assembly != stubs)
					FillFields(c, t, live, 0);
		}

		static void FillFields(object target, Type type, bool live, int depth)
		{
			foreach (FieldInfo f in type.GetFields(Declared))
				if (Serialized(f) && f.GetValue(target) == null)
				{
					object value = DefaultValue(f.FieldType, f.Name, live, depth);
					if (value != null)
						f.SetValue(target, value);
				}
		}

		static object DefaultValue(Type type, string name, bool live, int depth)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			// Unlike Unity, which leaves an unassigned serialized reference to an engine object as
			// null, this stub fills it with a new blank object named after the field: an asset, a
			// GameObject, or a component added to a new GameObject.
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.Assembly != stubs || type.IsAbstract || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
					return null;
				if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
				{
					Object asset = (Object)New(type);
					asset.name = name;
					return asset;
				}
				GameObject go = new GameObject(name);
				go.live = live;
				if (type == typeof(GameObject))
					return go;
				return type == typeof(Transform) ? go.transform : go.AddComponent(type);
			}
			if (IsSerializableClass(type) && !type.IsAbstract && depth < 7)
			{
				object value = New(type);
				for (Type t = type; t != typeof(object); t = t.BaseType)
					FillFields(value, t, live, depth + 1);
				return value;
			}
			return null;
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && SerializableType(f.FieldType)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		// What Unity serializes: primitives, enums, strings, engine structs, Objects, [Serializable] classes, arrays and Lists of them.
		static bool SerializableType(Type type)
		{
			if (type.IsArray)
				return type.GetArrayRank() == 1 && SerializableType(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return SerializableType(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| (type.IsValueType && type.Assembly == stubs) || IsSerializableClass(type) || (type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false));
		}

		static bool IsSerializableClass(Type type)
		{
			return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System");
		}

		static object New(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		// Instantiate: the whole hierarchy, engine components field by field, scripts by serialized fields, references into
		// the source hierarchy pointed at the clones; the clone is live and gets Awake/OnEnable at once if active.
		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject;
			if (source == null && original is Component)
				source = ((Component)original).owner;
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component[]> pairs = new List<Component[]>();
			List<GameObject> made = new List<GameObject>();
			GameObject root = CloneTree(source.transform, null, map, pairs, made);
			foreach (Component[] pair in pairs)
				CopyFields(pair[0], pair[1], map);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = placed ? position : source.transform.position;
			root.transform.localRotation = placed ? rotation : source.transform.rotation;
			foreach (GameObject go in made)
				go.pending = building != null;
			if (building == null)
				foreach (GameObject go in made)
					foreach (Component c in go.components.ToArray())
						Refresh(c);
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject CloneTree(Transform source, Transform parent, Dictionary<object, object> map, List<Component[]> pairs, List<GameObject> made)
		{
			GameObject from = source.owner, to = new GameObject(from.name);
			to.pending = true;
			made.Add(to);
			to.activeFlag = from.activeFlag;
			to.layer = from.layer;
			to.tag = from.tag;
			map[from] = to;
			map[source] = to.transform;
			to.transform.SetParentRaw(parent);
			to.transform.localPosition = source.localPosition;
			to.transform.localRotation = source.localRotation;
			to.transform.localScale = source.localScale;
			foreach (Component c in from.components)
				if (!(c is Transform))
				{
					Component n = (Component)New(c.GetType());
					Attach(to, n);
					map[c] = n;
					pairs.Add(new Component[] { c, n });
					if (c is Behaviour)
						((Behaviour)n).enabledFlag = ((Behaviour)c).enabledFlag;
				}
			foreach (Transform child in source.children)
				CloneTree(child, to.transform, map, pairs, made);
			return to;
		}

		// Fields declared by stand-in (Stubs) types are all copied; the game's by their serialized fields.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (t.Assembly == stubs ? !typeof(Delegate).IsAssignableFrom(f.FieldType) : Serialized(f))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
		}

		static object CloneValue(object value, Dictionary<object, object> map)
		{
			object mapped;
			if (value == null || value is ValueType || value is string)
				return value;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			Type type = value.GetType();
			if (value is Array)
			{
				Array from = (Array)value;
				if (from.Rank != 1)
					return value;
				Array to = Array.CreateInstance(type.GetElementType(), from.Length);
				map[value] = to;
				for (int i = 0; i < from.Length; i++)
					to.SetValue(CloneValue(from.GetValue(i), map), i);
				return to;
			}
			if (type.IsGenericType && (value is IList || value is IDictionary) && (type.Namespace ?? "").StartsWith("System"))
			{
				object to = Activator.CreateInstance(type);
				map[value] = to;
				if (value is IList)
					foreach (object item in (IList)value)
						((IList)to).Add(CloneValue(item, map));
				else
					foreach (DictionaryEntry entry in (IDictionary)value)
						((IDictionary)to)[CloneValue(entry.Key, map)] = CloneValue(entry.Value, map);
				return to;
			}
			if (IsSerializableClass(type))
			{
				object to = New(type);
				map[value] = to;
				CopyFields(value, to, map);
				return to;
			}
			return value;
		}
	}
}
