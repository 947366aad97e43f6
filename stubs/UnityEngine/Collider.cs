// Stand-in for UnityEngine.Collider (Unity engine): a volume tested for overlaps each fixed step, which sends
// OnTriggerEnter/Stay/Exit (there is no other physics). Every overlap counts, isTrigger or not.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		static readonly List<Collider[]> touching = new List<Collider[]>();
		bool isEnabled = true;
		public bool isTrigger;

		static Collider()
		{
			Engine.OnReset += touching.Clear;
		}

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		// The Rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() != null)
						return t.GetComponent<Rigidbody>();
				return null;
			}
		}

		// The collider's world-space box (the shapes override it).
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		// A local box through the transform's position, rotation and scale, as the world-space box around it.
		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			Vector3 extents = Vector3.zero;
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					extents[i] += Mathf.Abs(m[i, j]) * size[j] * 0.5f;
			return new Bounds(m.MultiplyPoint3x4(center), extents * 2f);
		}

		bool Live
		{
			get { return this && isEnabled && gameObject.live && gameObject.activeInHierarchy; }
		}

		// Called each fixed step after FixedUpdate: pairs of enabled colliders on active objects, one of them with a Rigidbody
		// (and not both on the same one), whose boxes overlap get Enter on the first step, then Stay, then Exit when apart.
		// Pairs that a destroyed, deactivated or disabled collider leaves drop out without Exit.
		internal static void TestTriggers()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Engine.Active())
				foreach (Component c in go.components)
					if (c is Collider && ((Collider)c).isEnabled)
						all.Add((Collider)c);
			Bounds[] box = all.ConvertAll(c => c.bounds).ToArray();
			Rigidbody[] body = all.ConvertAll(c => c.attachedRigidbody).ToArray();
			List<Collider[]> before = new List<Collider[]>(touching);
			touching.Clear();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
					if ((body[i] != null || body[j] != null) && body[i] != body[j] && box[i].Intersects(box[j]))
						touching.Add(new Collider[] { all[i], all[j] });
			foreach (Collider[] pair in touching.ToArray())
				Send(pair, before.Exists(p => Same(p, pair)) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (Collider[] pair in before)
				if (!touching.Exists(p => Same(p, pair)))
					Send(pair, "OnTriggerExit");
		}

		static bool Same(Collider[] a, Collider[] b)
		{
			return ReferenceEquals(a[0], b[0]) && ReferenceEquals(a[1], b[1]) || ReferenceEquals(a[0], b[1]) && ReferenceEquals(a[1], b[0]);
		}

		// To the scripts of both sides, and of each side's Rigidbody object when that is another object.
		static void Send(Collider[] pair, string message)
		{
			for (int side = 0; side < 2; side++)
			{
				Collider self = pair[side], other = pair[1 - side];
				if (!self.Live || !other.Live)
					return;
				List<GameObject> targets = new List<GameObject> { self.gameObject };
				Rigidbody body = self.attachedRigidbody;
				if (body != null && body.gameObject != self.gameObject)
					targets.Add(body.gameObject);
				Engine.Send(targets, message, other, true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
