// Stand-in for what the Unity engine does with a scene at run time: builds scenes and prefab
// copies (Awake and OnEnable wait until the build has set every field), calls Start before each
// component's first Update, runs coroutines, destroys at the end of the frame and loads scenes.
// The host example drives it: RegisterScene, Prefab, RegisterResource, Frame, Pause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal sealed class Builder { internal Func<GameObject> build; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Stack<List<Behaviour>> pendingAwake = new Stack<List<Behaviour>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		internal static readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int templateDepth;
		static string pendingScene;

		/// <summary>The fixed game time of one frame, in seconds.</summary>
		public static float DeltaTime = 1f / 30f;
		public static bool QuitRequested { get; internal set; }
		internal static double time;
		internal static int frameCount;

		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}

		/// <summary>Builds a prefab's template (kept out of the scene: no messages, never found); Instantiate runs the build again.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			templateDepth++;
			GameObject go;
			try { go = build(); }
			finally { templateDepth--; }
			go.builder = new Builder { build = build };
			return go;
		}

		/// <summary>Makes Resources.Load(path) return this prefab.</summary>
		public static void RegisterResource(string path, GameObject prefab) { resources[path] = prefab; }

		/// <summary>Loads a scene now, as Application.LoadLevel does at the end of a frame.</summary>
		public static void LoadScene(string name) { pendingScene = name; DoPendingLoad(); }

		/// <summary>Destroys every object and forgets every coroutine and pending load (tests start each game afresh).</summary>
		public static void Reset()
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null) DestroyNow(go);
			objects.Clear(); coroutines.Clear(); destroys.Clear(); pendingAwake.Clear();
			pendingScene = null; QuitRequested = false; time = 0; frameCount = 0;
			Input.EndFrame();
		}

		public static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in objects) if (!go.destroyed) list.Add(go);
			return list;
		}

		/// <summary>One frame: Start for new components, Update, coroutines, due destroys, a pending scene load.</summary>
		public static void Frame()
		{
			time += DeltaTime;
			frameCount++;
			foreach (Behaviour b in Behaviours())
			{
				if (b.started || b.destroyed || !b.awoken || !b.isActiveAndEnabled) continue;
				b.started = true;
				Send(b, "Start");
			}
			foreach (Behaviour b in Behaviours())
				if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.stopped || !c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.waitFor != null && !c.waitFor.done) continue;
				if (time + 1e-6 < c.resumeAt) continue;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
			{
				if (time + 1e-6 < d.Value) continue;
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
			DoPendingLoad();
			Input.EndFrame();
		}

		/// <summary>Runs frames for that much game time.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / DeltaTime - 1e-4);
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void Pause(bool paused)
		{
			foreach (Behaviour b in Behaviours())
				if (b.awoken && !b.destroyed) Send(b, "OnApplicationPause", paused);
		}

		static void DoPendingLoad()
		{
			if (pendingScene == null) return;
			string name = pendingScene;
			pendingScene = null;
			Debug.Log("[Scene] load " + name);
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			// An unregistered name throws KeyNotFoundException here, after the current scene's
			// root objects have already been destroyed; Unity logs an error for an unknown scene
			// and loads nothing.
			Build(scenes[name]);
		}

		internal static string SceneName(int index) { return sceneOrder[index]; }
		internal static void RequestLoad(string name) { pendingScene = name; }

		static IEnumerable<Behaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour) yield return (Behaviour)c;
			}
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static void Build(Action build)
		{
			List<Behaviour> list = new List<Behaviour>();
			pendingAwake.Push(list);
			try { build(); }
			finally
			{
				pendingAwake.Pop();
				foreach (Behaviour b in list) Awaken(b);
			}
		}

		internal static Object InstantiatePrefab(Object original, Vector3? position)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null || src.builder == null) throw new InvalidOperationException("only a prefab can be instantiated: " + original);
			GameObject copy = null;
			Build(() =>
			{
				// Each copy comes from running the build function again, not from copying the
				// template, so changes made to the template at run time never reach its copies;
				// Unity's Instantiate copies the original's current field values.
				copy = src.builder.build();
				copy.name = src.name + "(Clone)";
				if (position.HasValue) copy.transform.position = position.Value;
			});
			return original is Component ? (Object)copy.GetComponent(original.GetType()) : copy;
		}

		internal static void Register(GameObject go)
		{
			if (templateDepth > 0) go.isTemplate = true;
			else objects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || c.gameObject.isTemplate) return;
			if (pendingAwake.Count > 0) pendingAwake.Peek().Add(b);
			else Awaken(b);
		}

		static void Awaken(Behaviour b)
		{
			if (b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
			b.awoken = true;
			Send(b, "Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool before)
		{
			if (go.isTemplate || before == go.activeInHierarchy) return;
			bool now = go.activeInHierarchy;
			foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
			{
				if (!b.gameObject.activeInHierarchy && now) continue;
				if (b.gameObject != go && !IsUnderActiveSelf(b.gameObject, go)) continue;
				if (now) { if (!b.awoken) Awaken(b); else if (b.enabled) Send(b, "OnEnable"); }
				else if (b.awoken && b.enabled) Send(b, "OnDisable");
			}
		}

		static bool IsUnderActiveSelf(GameObject child, GameObject top)
		{
			for (Transform t = child.transform; t != null && t.gameObject != top; t = t.parent)
				if (!t.gameObject.activeSelf) return false;
			return true;
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!obj) return;
			destroys.Add(new KeyValuePair<Object, float>(obj, (float)time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go == null) { DestroyComponent((Component)obj); return; }
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.awoken && active && b.enabled) Send(b, "OnDisable");
				if (b != null && b.awoken) Send(b, "OnDestroy");
				c.destroyed = true;
			}
			go.destroyed = true;
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.awoken && b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
			if (b != null && b.awoken) Send(b, "OnDestroy");
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		/// <summary>Calls a script's message method (any access) by name, as the engine does; an exception is logged.</summary>
		internal static void Send(Behaviour b, string message, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), message, args.Length);
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static MethodInfo FindMethod(Type type, string name, int argc)
		{
			string key = type.FullName + ":" + name + ":" + argc;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (candidate.Name == name && candidate.GetParameters().Length == argc) { m = candidate; break; }
				if (m != null) break;
			}
			methods[key] = m;
			return m;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			// The first step runs at once even when the owner's object is inactive; Unity refuses
			// to start a coroutine on an inactive object and logs an error instead.
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in coroutines) if (c.owner == owner && c.routine == routine) c.stopped = true;
		}

		/// <summary>Runs a coroutine to its next yield and decides when it resumes.</summary>
		static void Step(Coroutine c)
		{
			c.waitFor = null;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { c.done = true; return; }
			object y = c.routine.Current;
			WaitForSeconds w = y as WaitForSeconds;
			c.resumeAt = (float)time + (w != null ? w.seconds : 0f) + 1e-5f;
			if (y is Coroutine) c.waitFor = (Coroutine)y;
			else if (y is IEnumerator) c.waitFor = StartCoroutine(c.owner, (IEnumerator)y);
		}
	}
}
