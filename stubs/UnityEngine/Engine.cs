// Stand-in for the Unity engine: the host API and the main loop (object lists, life-cycle messages,
// coroutines, input, scene loads). Game time only: every frame is 1/60 s.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly object Sync = new object();
		public static bool QuitRequested;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static Action<string> OnLog;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> loads = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly ConcurrentQueue<Action> nextFrame = new ConcurrentQueue<Action>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static readonly Dictionary<KeyCode, int> keyDown = new Dictionary<KeyCode, int>();
		internal static int frame;
		internal static double time, realTime, levelTime;
		static double fixedAccum;
		internal static bool inFixed;
		internal static string levelName = "";
		internal static int fireDown = -1, fireUp = -1;
		internal static Vector2? click;
		internal static List<string> guiLines = new List<string>();
		static List<string> shownGui = new List<string>();

		public static void Start(string firstScene = "start")
		{
			lock (Sync)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (go.transform.parent == null)
					{
						DestroyNow(go);
					}
				}
				objects.Clear();
				coroutines.Clear();
				toDestroy.Clear();
				loads.Clear();
				keyDown.Clear();
				Physics2D.contacts.Clear();
				Action dropped;
				while (nextFrame.TryDequeue(out dropped))
				{
				}
				frame = 0;
				time = realTime = levelTime = fixedAccum = 0;
				Time.timeScale = 1;
				fireDown = fireUp = -1;
				click = null;
				guiLines = new List<string>();
				shownGui = new List<string>();
				QuitRequested = false;
				OpenedUrls.Clear();
				AudioListener.volume = 1;
				// Each start seeds Random with 0, so runs repeat; Unity picks a different seed at
				// each launch.
				Random.InitState(0);
				Loader.Reset();
				PlayerPrefs.Reload();
				LoadNow(firstScene, LoadSceneMode.Single);
			}
		}

		public static void Frame()
		{
			lock (Sync)
			{
				frame++;
				double dt = 1.0 / 60;
				realTime += dt;
				time += dt * Time.timeScale;
				levelTime += dt * Time.timeScale;
				Action a;
				while (nextFrame.TryDequeue(out a))
				{
					Guard(a);
				}
				RunStarts();
				fixedAccum += dt * Time.timeScale;
				inFixed = true;
				// The step is fixed at 0.02 s, which Unity lets Time.fixedDeltaTime change. At
				// 1/60 s frames this gives 5 FixedUpdates per 6 frames, none on the first; the
				// 1e-9 lets the sixth frame's step through despite rounding drift.
				while (fixedAccum >= 0.02 - 1e-9)
				{
					fixedAccum -= 0.02;
					Each("FixedUpdate");
					Physics2D.Step();
				}
				inFixed = false;
				Each("Update");
				foreach (Coroutine co in coroutines.ToArray())
				{
					if (co.done || !Object.Alive(co.owner) || !co.owner.gameObject.activeInHierarchy)
					{
						co.done = true;
					}
					else if (co.lastFrame != frame && co.resumeAt <= time + 1e-9 && (!(co.waitFor is Coroutine) || ((Coroutine)co.waitFor).done))
					{
						Step(co);
					}
				}
				coroutines.RemoveAll(co => co.done);
				Each("LateUpdate");
				guiLines = new List<string>();
				// OnGUI runs once a frame here; Unity calls it for every GUI event, with at least
				// a layout and a repaint pass each frame.
				Each("OnGUI");
				shownGui = guiLines;
				click = null;
				while (toDestroy.Count > 0)
				{
					Object o = toDestroy[0];
					toDestroy.RemoveAt(0);
					DestroyNow(o);
				}
				while (loads.Count > 0)
				{
					KeyValuePair<string, LoadSceneMode> l = loads[0];
					loads.RemoveAt(0);
					LoadNow(l.Key, l.Value);
				}
			}
		}

		// Start runs before anything else of a frame reaches a new component, input included.
		static void RunStarts()
		{
			foreach (Component c in Live())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.needsStart && mb.isActiveAndEnabled && !mb.destroyed)
				{
					mb.needsStart = false;
					Call(mb, "Start");
				}
			}
		}

		public static void Wait(float seconds)
		{
			int n = (int)Math.Round(seconds * 60);
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		public static void Hold()
		{
			lock (Sync)
			{
				if (fireDown <= fireUp)
				{
					fireDown = Math.Max(frame + 1, fireUp + 1);
				}
			}
		}

		public static void Release()
		{
			lock (Sync)
			{
				if (fireDown > fireUp)
				{
					fireUp = Math.Max(frame + 1, fireDown + 1);
				}
			}
		}

		public static void Key(KeyCode key)
		{
			lock (Sync)
			{
				keyDown[key] = frame + 1;
			}
		}

		internal static int KeyFrame(KeyCode key)
		{
			int f;
			return keyDown.TryGetValue(key, out f) ? f : -10;
		}

		// Taps the UI object at a scene path: pointer-down handlers, then its Button or Toggle
		// (on it or the nearest parent having one). nth, counted from 1, picks one of the objects
		// sharing the path's last name.
		public static bool Tap(string path, int nth = 1)
		{
			lock (Sync)
			{
				RunStarts();
				GameObject go = FindPath(path);
				if (go != null && go.transform.parent != null && nth != 1)
				{
					string name = go.name;
					List<Transform> same = go.transform.parent.children.FindAll(c => c.name == name);
					go = nth >= 1 && nth <= same.Count ? same[nth - 1].gameObject : null;
				}
				if (go == null || !go.activeInHierarchy)
				{
					return false;
				}
				bool interactable = true;
				for (Transform t = go.transform; t != null; t = t.parent)
				{
					CanvasGroup g = t.GetComponent<CanvasGroup>();
					if (g != null && g.enabled && !g.blocksRaycasts)
					{
						return false;
					}
					interactable &= g == null || g.interactable;
				}
				bool done = false;
				for (Transform t = go.transform; t != null && !done; t = t.parent)
				{
					foreach (IPointerDownHandler h in t.GetComponents<IPointerDownHandler>())
					{
						done = true;
						Guard(() => h.OnPointerDown(new PointerEventData()));
					}
				}
				for (Transform t = go.transform; t != null; t = t.parent)
				{
					Selectable s = t.GetComponent<Selectable>();
					if (s == null)
					{
						continue;
					}
					if (!s.enabled || !s.interactable || !interactable)
					{
						return done;
					}
					Toggle toggle = s as Toggle;
					Guard(() =>
					{
						if (s is Button)
						{
							((Button)s).onClick.Invoke();
						}
						else if (toggle != null)
						{
							toggle.isOn = !toggle.isOn;
						}
					});
					return true;
				}
				return done;
			}
		}

		public static void Click(float x, float y)
		{
			lock (Sync)
			{
				click = new Vector2(x, y);
			}
		}

		public static void Pause(bool paused)
		{
			lock (Sync)
			{
				Broadcast("OnApplicationPause", paused);
			}
		}

		public static void Quit()
		{
			lock (Sync)
			{
				Broadcast("OnApplicationQuit", null);
				QuitRequested = true;
			}
		}

		// Each active panel (an object under a Canvas with an ElvevoPanel component) with the
		// texts of its active Text components, then the GUI texts drawn in the last frame.
		public static string Show()
		{
			lock (Sync)
			{
				StringBuilder sb = new StringBuilder();
				foreach (GameObject go in objects.ToArray())
				{
					if (go.transform.parent == null && go.activeInHierarchy)
					{
						ShowTree(sb, go.transform, go.name, false, null);
					}
				}
				foreach (string line in shownGui)
				{
					sb.Append("gui: ").Append(line).Append('\n');
				}
				return sb.ToString();
			}
		}

		static void ShowTree(StringBuilder sb, Transform t, string path, bool underCanvas, string panelPath)
		{
			underCanvas |= t.GetComponent<Canvas>() != null;
			bool isPanel = false;
			foreach (Component c in t.gameObject.components)
			{
				isPanel |= c.GetType().Name == "ElvevoPanel";
			}
			if (underCanvas && isPanel)
			{
				sb.Append("panel ").Append(path).Append('\n');
				panelPath = path;
			}
			Text text = t.GetComponent<Text>();
			if (panelPath != null && text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			{
				string rel = path == panelPath ? "." : path.Substring(panelPath.Length + 1);
				sb.Append("  ").Append(rel).Append(": ").Append(text.text.Replace("\n", " | ")).Append('\n');
			}
			foreach (Transform c in t.children.ToArray())
			{
				if (c.gameObject.activeSelf && !c.destroyed)
				{
					ShowTree(sb, c, path + "/" + c.gameObject.name, underCanvas, panelPath);
				}
			}
		}

		public static void RunOnNextFrame(Action a)
		{
			nextFrame.Enqueue(a);
		}

		// Debug.Log lands here: standard error, then OnLog.
		public static void Log(string message)
		{
			Console.Error.WriteLine(message);
			Action<string> l = OnLog;
			if (l != null)
			{
				l(message);
			}
		}

		// ---- object lists ----

		internal static void Register(GameObject go)
		{
			lock (Sync)
			{
				go.registered = true;
				objects.Add(go);
			}
		}

		static List<Component> Live()
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.activeInHierarchy)
				{
					list.AddRange(go.components);
				}
			}
			return list;
		}

		internal static List<T> FindAll<T>() where T : Object
		{
			lock (Sync)
			{
				List<T> found = new List<T>();
				foreach (GameObject go in objects)
				{
					if (!go.activeInHierarchy)
					{
						continue;
					}
					if (go is T)
					{
						found.Add((T)(Object)go);
					}
					foreach (Component c in go.components)
					{
						Behaviour b = c as Behaviour;
						if (c is T && (b == null || b.enabled))
						{
							found.Add((T)(Object)c);
						}
					}
				}
				return found;
			}
		}

		internal static GameObject Find(string name)
		{
			lock (Sync)
			{
				if (name.Contains("/"))
				{
					GameObject go = FindPath(name.TrimStart('/'));
					return go != null && go.activeInHierarchy ? go : null;
				}
				foreach (GameObject go in objects)
				{
					if (go.name == name && go.activeInHierarchy)
					{
						return go;
					}
				}
				return null;
			}
		}

		internal static GameObject FindPath(string path)
		{
			int cut = path.IndexOf('/');
			string first = cut < 0 ? path : path.Substring(0, cut);
			GameObject best = null;
			foreach (GameObject go in objects)
			{
				if (go.transform.parent != null || go.name != first)
				{
					continue;
				}
				Transform t = cut < 0 ? go.transform : go.transform.Find(path.Substring(cut + 1));
				if (t != null && (best == null || (!best.activeInHierarchy && t.gameObject.activeInHierarchy)))
				{
					best = t.gameObject;
				}
			}
			return best;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			lock (Sync)
			{
				if (typeof(Transform).IsAssignableFrom(type))
				{
					return go.transform;
				}
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				{
					foreach (Type need in rc.types)
					{
						if (go.GetComponent(need) == null)
						{
							AddComponent(go, need);
						}
					}
				}
				Component c = (Component)Activator.CreateInstance(type, true);
				c.go = go;
				go.components.Add(c);
				if (go.registered && go.activeInHierarchy)
				{
					Wake(c);
				}
				return c;
			}
		}

		// Awake (once) then OnEnable, for a component whose object is active.
		static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.needsStart = true;
					Call(mb, "Awake");
				}
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !c.destroyed && c.go.activeInHierarchy)
			{
				Call(c, "OnEnable");
			}
		}

		// Wakes the components of every object of the tree that is active in the hierarchy.
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy || go.destroyed)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (go.activeInHierarchy)
				{
					Wake(c);
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
			{
				Activate(t.gameObject);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.enabled && c.awoken)
				{
					Call(c, "OnDisable");
				}
				if (c is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)c);
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
			{
				if (t.gameObject.activeSelf)
				{
					Deactivate(t.gameObject);
				}
			}
		}

		internal static void SetActive(GameObject go, bool value)
		{
			lock (Sync)
			{
				if (go.active == value)
				{
					return;
				}
				bool was = go.activeInHierarchy;
				go.active = value;
				if (!go.registered || go.destroyed || was == go.activeInHierarchy)
				{
					return;
				}
				if (value)
				{
					Activate(go);
				}
				else
				{
					go.active = true;
					Deactivate(go);
					go.active = false;
				}
			}
		}

		internal static void SetEnabled(Behaviour b, ref bool flag, bool value)
		{
			if (flag == value)
			{
				return;
			}
			flag = value;
			if (b.go != null && b.go.registered && b.awoken && b.go.activeInHierarchy)
			{
				Call(b, value ? "OnEnable" : "OnDisable");
			}
		}

		internal static void Keep(Object obj)
		{
			Component c = obj as Component;
			GameObject go = c != null ? c.gameObject : obj as GameObject;
			if (go == null)
			{
				return;
			}
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects.");
				return;
			}
			go.kept = true;
		}

		internal static void DestroyLater(Object obj)
		{
			lock (Sync)
			{
				if ((object)obj != null && !toDestroy.Contains(obj))
				{
					toDestroy.Add(obj);
				}
			}
		}

		static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				// A Transform is only flagged destroyed here, leaving its object in place; Unity
				// refuses to destroy a Transform and logs an error.
				if (c != null && !(c is Transform) && c.go != null)
				{
					Behaviour b = c as Behaviour;
					if (b != null && b.enabled && c.awoken && c.go.activeInHierarchy)
					{
						Call(c, "OnDisable");
					}
					if (c.awoken)
					{
						Call(c, "OnDestroy");
					}
					c.go.components.Remove(c);
				}
				obj.destroyed = true;
				return;
			}
			if (go.activeInHierarchy)
			{
				Deactivate(go);
			}
			Kill(go);
			if (go.transform.parent != null)
			{
				go.transform.parent.children.Remove(go.transform);
			}
		}

		static void Kill(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoken)
				{
					Call(c, "OnDestroy");
				}
				c.destroyed = true;
			}
			foreach (Transform t in go.transform.children.ToArray())
			{
				Kill(t.gameObject);
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		// ---- scene loads ----

		internal static void QueueLoad(string name, LoadSceneMode mode)
		{
			lock (Sync)
			{
				loads.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
			}
		}

		static void LoadNow(string name, LoadSceneMode mode)
		{
			string file = Loader.ScenePath(name);
			if (!System.IO.File.Exists(file))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: no file " + file);
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (go.transform.parent == null && !go.kept)
					{
						DestroyNow(go);
					}
				}
				levelName = name;
				levelTime = 0;
			}
			Loader.LoadScene(file);
		}

		// ---- messages ----

		// A message method, found by name on the class or its bases whatever its access (as Unity does).
		static MethodInfo Method(Type type, string name)
		{
			lock (methods)
			{
				MethodInfo m;
				if (methods.TryGetValue(new KeyValuePair<Type, string>(type, name), out m))
				{
					return m;
				}
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod)
						{
							m = mi;
							break;
						}
					}
				}
				methods[new KeyValuePair<Type, string>(type, name)] = m;
				return m;
			}
		}

		internal static bool Call(Component c, string name, object arg = null)
		{
			MethodInfo m = c is MonoBehaviour ? Method(c.GetType(), name) : null;
			if (m == null)
			{
				return false;
			}
			try
			{
				IEnumerator r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }) as IEnumerator;
				if (r != null)
				{
					((MonoBehaviour)c).StartCoroutine(r);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			lock (Sync)
			{
				bool any = false;
				foreach (Component c in go.components.ToArray())
				{
					any |= Call(c, name, arg);
				}
				return any;
			}
		}

		static void Broadcast(string name, object arg)
		{
			foreach (Component c in Live())
			{
				Call(c, name, arg);
			}
		}

		static void Each(string name)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.needsStart && mb.enabled && !mb.destroyed && go.activeInHierarchy)
					{
						if (name == "OnGUI")
						{
							GUI.matrix = Matrix4x4.identity;
						}
						Call(mb, name);
					}
				}
			}
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			lock (Sync)
			{
				if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
				{
					Debug.LogWarning("Coroutine couldn't be started because the game object is inactive!");
					return null;
				}
				Coroutine co = new Coroutine(owner, routine);
				coroutines.Add(co);
				Step(co);
				return co;
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			lock (Sync)
			{
				foreach (Coroutine co in coroutines)
				{
					if (co.owner == (object)owner)
					{
						co.done = true;
					}
				}
			}
		}

		static void Step(Coroutine co)
		{
			co.lastFrame = frame;
			co.waitFor = null;
			co.resumeAt = 0;
			while (co.stack.Count > 0 && !co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					break;
				}
				if (!more)
				{
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					co.stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds)
				{
					co.resumeAt = time + ((WaitForSeconds)y).seconds;
				}
				// Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included,
				// resumes after Update of the next frame here; Unity resumes those at the end of
				// the current frame and after the next FixedUpdate.
				co.waitFor = y;
				return;
			}
			co.done = true;
		}
	}
}
