// Stand-in for the Unity engine: plain 2D physics. At each fixed step the moves asked of bodies and
// their constant forces are applied, then overlapping world-space BoxCollider2D boxes send trigger
// or collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		internal Vector2? moveTo;
		internal float? turnTo;

		public void MovePosition(Vector2 p)
		{
			moveTo = p;
		}

		public void MoveRotation(float angle)
		{
			turnTo = angle;
		}
	}

	// A body that is not kinematic drifts along this force, turned with the body, at its length in
	// units a second (plain: no mass, no speed kept from step to step).
	public class ConstantForce2D : Behaviour
	{
		public Vector2 relativeForce;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal void Box(out Vector2 min, out Vector2 max)
		{
			Vector3 s = transform.lossyScale;
			Vector2 c = transform.TransformPoint(offset);
			Vector2 h = new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
			// A turned box takes the upright box around it.
			double a = transform.eulerAngles.z * Math.PI / 180, cos = Math.Abs(Math.Cos(a)), sin = Math.Abs(Math.Sin(a));
			h = new Vector2((float)(cos * h.x + sin * h.y), (float)(sin * h.x + cos * h.y));
			min = c - h;
			max = c + h;
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
		public Collider2D collider { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public float distance;
		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}

	public static class Physics2D
	{
		internal static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

		static List<BoxCollider2D> Boxes()
		{
			List<BoxCollider2D> list = new List<BoxCollider2D>();
			foreach (GameObject go in Engine.objects)
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (c is BoxCollider2D && ((BoxCollider2D)c).enabled)
						{
							list.Add((BoxCollider2D)c);
						}
					}
				}
			}
			return list;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
		{
			lock (Engine.Sync)
			{
				RaycastHit2D best = new RaycastHit2D { distance = distance };
				Vector2 d = direction.normalized;
				foreach (BoxCollider2D b in Boxes())
				{
					Vector2 min, max;
					b.Box(out min, out max);
					float near = 0, far = distance;
					if (Slab(origin.x, d.x, min.x, max.x, ref near, ref far) && Slab(origin.y, d.y, min.y, max.y, ref near, ref far) && near < best.distance + (best.collider == null ? 1e-6f : 0))
					{
						best = new RaycastHit2D { collider = b, distance = near };
					}
				}
				if (best.collider == null)
				{
					best.distance = 0;
				}
				return best;
			}
		}

		static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
		{
			if (Math.Abs(d) < 1e-9f)
			{
				return o >= min && o <= max;
			}
			float t1 = (min - o) / d, t2 = (max - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}

		// One fixed step, run by the engine after FixedUpdate.
		internal static void Step()
		{
			List<BoxCollider2D> boxes = Boxes();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				Rigidbody2D rb = go.activeInHierarchy ? go.GetComponent<Rigidbody2D>() : null;
				if (rb != null && rb.moveTo.HasValue)
				{
					Vector3 p = rb.moveTo.Value;
					p.z = go.transform.position.z;
					go.transform.position = p;
				}
				ConstantForce2D cf = rb != null && !rb.isKinematic ? go.GetComponent<ConstantForce2D>() : null;
				if (cf != null && cf.enabled)
				{
					go.transform.position += go.transform.rotation * (Vector3)(cf.relativeForce * 0.02f);
				}
				if (rb != null && rb.turnTo.HasValue)
				{
					go.transform.eulerAngles = new Vector3(0, 0, rb.turnTo.Value);
				}
				if (rb != null)
				{
					rb.moveTo = null;
					rb.turnTo = null;
				}
			}
			HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
			List<Rigidbody2D> bodies = boxes.ConvertAll(b => b.attachedRigidbody);
			Vector2[] mins = new Vector2[boxes.Count], maxs = new Vector2[boxes.Count];
			for (int i = 0; i < boxes.Count; i++)
			{
				boxes[i].Box(out mins[i], out maxs[i]);
			}
			for (int i = 0; i < boxes.Count; i++)
			{
				if (bodies[i] == null)
				{
					continue;
				}
				for (int j = 0; j < boxes.Count; j++)
				{
					BoxCollider2D a = boxes[i], b = boxes[j];
					if (i == j || bodies[j] == bodies[i] || (bodies[j] != null && j < i))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					bool dynamic = !bodies[i].isKinematic || (bodies[j] != null && !bodies[j].isKinematic);
					// Overlap only produces Enter and Exit messages: bodies are never pushed apart
					// and no Stay messages are sent. Unity separates solid colliders and sends
					// OnCollisionStay2D and OnTriggerStay2D every step while the contact lasts.
					if ((trigger || dynamic) && mins[i].x < maxs[j].x && maxs[i].x > mins[j].x && mins[i].y < maxs[j].y && maxs[i].y > mins[j].y)
					{
						KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
						now.Add(pair);
						if (!contacts.Contains(pair))
						{
							Vector2 lo = new Vector2(Math.Max(mins[i].x, mins[j].x), Math.Max(mins[i].y, mins[j].y));
							Vector2 hi = new Vector2(Math.Min(maxs[i].x, maxs[j].x), Math.Min(maxs[i].y, maxs[j].y));
							Enter(a, b, trigger, (lo + hi) / 2);
						}
					}
				}
			}
			foreach (KeyValuePair<Collider2D, Collider2D> old in contacts)
			{
				if (!now.Contains(old) && Object.Alive(old.Key) && Object.Alive(old.Value))
				{
					bool trigger = old.Key.isTrigger || old.Value.isTrigger;
					Tell(old.Key, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger ? (object)old.Value : Hit(old.Key, old.Value, Vector2.zero));
					Tell(old.Value, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger ? (object)old.Key : Hit(old.Value, old.Key, Vector2.zero));
				}
			}
			contacts.Clear();
			contacts.UnionWith(now);
		}

		static void Enter(Collider2D a, Collider2D b, bool trigger, Vector2 point)
		{
			Tell(a, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? (object)b : Hit(a, b, point));
			Tell(b, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? (object)a : Hit(b, a, point));
		}

		static Collision2D Hit(Collider2D self, Collider2D other, Vector2 point)
		{
			return new Collision2D { gameObject = other.gameObject, collider = other, contacts = new[] { new ContactPoint2D { point = point } } };
		}

		// To the collider's object, and to its body's object when that is another one.
		static void Tell(Collider2D to, string message, object arg)
		{
			if (!Object.Alive(to))
			{
				return;
			}
			Engine.Send(to.gameObject, message, arg);
			Rigidbody2D rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject)
			{
				Engine.Send(rb.gameObject, message, arg);
			}
		}
	}
}
