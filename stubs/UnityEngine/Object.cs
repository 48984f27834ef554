// Stand-in for the Unity engine: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour,
// coroutines and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] string objName;
		[NonSerialized] internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		internal static bool Alive(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o) || (o == null && destroyed);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			Engine.DestroyLater(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			Engine.Keep(obj);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original);
		}

		public static T Instantiate<T>(T original) where T : Object 
		{
			return (T)Cloner.Instantiate(original);
		}

		public static T[] FindObjectsOfType<T>() where T : Object 
		{
			return Engine.FindAll<T>().ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			List<T> all = Engine.FindAll<T>();
			return all.Count > 0 ? all[0] : null;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindAll<Object>())
			{
				if (type.IsInstanceOfType(o))
				{
					return o;
				}
			}
			return null;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}
	}

	public enum SendMessageOptions { DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool kept;
		internal bool registered;
		Transform tr;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false, true)
		{
		}

		internal GameObject(string name, bool rect, bool register)
		{
			this.name = name;
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			components.Add(tr);
			if (register)
			{
				Engine.Register(this);
			}
		}

		/// <summary>
		/// This stub accepts any string as a tag, while Unity throws when a tag that is not defined
		/// in the project is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			Engine.SetActive(this, value);
		}

		public T AddComponent<T>() where T : Component 
		{
			return (T)Engine.AddComponent(this, typeof(T));
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < components.Count; i++)
			{
				if (components[i] is T)
				{
					return (T)(object)components[i];
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < components.Count; i++)
			{
				if (type.IsInstanceOfType(components[i]))
				{
					return components[i];
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			for (int i = 0; i < components.Count; i++)
			{
				if (components[i] is T)
				{
					found.Add((T)(object)components[i]);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// This checks the object itself first, then every parent, whether active or not. Unity's
		/// GetComponentInParent without includeInactive skips inactive objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			return Engine.Find(name);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public override string name { get { return go == null ? null : go.name; } set { if (go != null) go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return go.GetComponents<T>();
		}

		// Only DontRequireReceiver is asked for: no receiver is no error.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.Send(go, methodName, value);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { Engine.SetEnabled(this, ref isEnabled, value); }
		}

		public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool needsStart;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform up;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp;
		Quaternion lr = Quaternion.identity;
		Vector3 ls = Vector3.one;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return up == null ? ls : Vector3.Scale(up.lossyScale, ls); } }
		public Transform parent { get { return up; } set { SetParent(value, true); } }

		public Vector3 position
		{
			get { return up == null ? lp : up.TransformPoint(lp); }
			set { lp = up == null ? value : up.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return up == null ? lr : up.rotation * lr; }
			set { lr = up == null ? value : Quaternion.Inverse(up.rotation) * value; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public void Translate(Vector3 v)
		{
			position = position + rotation * v;
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (up != null)
			{
				up.children.Remove(this);
			}
			up = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = up == null ? Vector3.one : up.lossyScale;
				ls = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
			}
		}

		// A name or a path of names; children are searched whether active or not.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (c.gameObject.name == part && !c.destroyed)
					{
						next = c;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path)
		{
			return Find(path);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal double resumeAt;
		internal object waitFor;
		internal int lastFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type[] types;

		/// <summary>
		/// Only one required type can be named here, while Unity's RequireComponent also has
		/// constructors taking two or three types.
		/// </summary>
		public RequireComponent(Type type)
		{
			types = new[] { type };
		}
	}
}
