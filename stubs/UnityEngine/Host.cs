// Stand-in for the engine: the host-facing part. Registers scenes, loads them, runs frames, keeps the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		/// Every line logged through Debug, in order.
		public static readonly List<string> log = new List<string>();
		/// What Resources.Load finds, by name.
		public static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<Component> pendingWake = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<int, bool>> pendingLoads = new List<KeyValuePair<int, bool>>();
		static int buildDepth;

		/// Adds a scene; its build index is the order of registration. build() creates the scene's objects.
		public static void RegisterScene(string name, Action build)
		{
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static int SceneCount { get { return scenes.Count; } }

		internal static int SceneIndex(string name, bool logMissing)
		{
			int i = scenes.FindIndex(s => s.Key == name);
			if (i < 0 && logMissing) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
			return i;
		}

		/// Loads the scene by build index (as LoadLevel does) before any frame has run.
		public static void Start(int index)
		{
			RequestLoad(index, false);
			ApplyLoads();
		}

		public static void Start(string name) { Start(SceneIndex(name, true)); }

		/// Seeds UnityEngine.Random.
		public static void Seed(int seed) { Random.Seed(seed); }

		/// Makes a prefab: an object tree kept out of the world, which never wakes and is only cloned by Instantiate.
		/// compose adds its components and children (children join the prefab when parented under it).
		public static GameObject Prefab(string name, Action<GameObject> compose)
		{
			GameObject root = new GameObject(name);
			MakeAsset(root);
			buildDepth++;
			try { compose(root); }
			finally { buildDepth--; }
			if (buildDepth == 0) FlushWake();
			return root;
		}

		/// Runs frames: time, Start, FixedUpdate and physics (not while time stands still), Update, coroutines, engine parts, LateUpdate, OnGUI,
		/// end-of-frame coroutines, destroys, scene loads, input.
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				Time.Advance();
				RunStarts();
				if (Time.deltaTime > 0f)
				{
					Pass("FixedUpdate");
					Physics.Simulate(Time.deltaTime);
				}
				Pass("Update");
				Coroutines.ResumePass();
				foreach (Component c in LiveComponents())
				{
					Behaviour b = c as Behaviour;
					if (!c.destroyed && ((object)b == null || b.enabled)) c.EngineFrame(Time.deltaTime);
				}
				Pass("LateUpdate");
				GUI.BeginFrame();
				Pass("OnGUI");
				Coroutines.EndOfFramePass();
				ApplyDestroys();
				ApplyLoads();
				Input.EndFrame();
			}
		}

		/// Drops every object, scene, coroutine, log line and resource, and sets time back to zero.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			scenes.Clear();
			pendingWake.Clear();
			pendingDestroy.Clear();
			pendingLoads.Clear();
			buildDepth = 0;
			Coroutines.Clear();
			log.Clear();
			resources.Clear();
			PlayerPrefs.Forget();
			Time.Reset();
			LayerMask.ResetNames();
			Application.loadedLevel = 0;
			Application.loadedLevelName = null;
			Application.externalEvalHandler = null;
			Application.externalCallHandler = null;
		}

		static List<Component> LiveComponents()
		{
			List<Component> all = new List<Component>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components)
					if (c.awoken && !c.destroyed) all.Add(c);
			return all;
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (Component c in LiveComponents())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.started || !mb.enabled || mb.destroyed) continue;
					mb.started = true;
					any = true;
					Messages.Send(mb, "Start", null);
				}
			}
		}

		static void Pass(string message)
		{
			foreach (Component c in LiveComponents())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || !mb.started || !mb.enabled || mb.destroyed) continue;
				if (message == "OnGUI") GUI.BeginOnGUI();
				Messages.Send(mb, message, null);
			}
		}

		/// A new component wakes at once, after the scene build when added during one, and never in a prefab.
		internal static void Wake(Component c)
		{
			if (c.gameObject.isAsset) return;
			if (buildDepth > 0) pendingWake.Add(c);
			else Awaken(c);
		}

		static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed || c.gameObject.isAsset) return;
			c.EngineAwake();
			Messages.Send(c, "Awake", null);
			c.awoken = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && mb.enabled && !mb.destroyed) Messages.Send(mb, "OnEnable", null);
		}

		static void FlushWake()
		{
			while (pendingWake.Count > 0)
			{
				Component[] wake = pendingWake.ToArray();
				pendingWake.Clear();
				foreach (Component c in wake) Awaken(c);
			}
		}

		/// Takes the object and everything below it out of the world, as part of a prefab.
		internal static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			objects.Remove(go);
			pendingWake.RemoveAll(c => c.gameObject == (object)go);
			foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time));
		}

		static void ApplyDestroys()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (KeyValuePair<Object, float> d in pendingDestroy.ToArray())
				{
					if (d.Value > Time.time) continue;
					pendingDestroy.Remove(d);
					DestroyNow(d.Key);
					any = true;
				}
			}
		}

		/// Destroys at once: OnDisable and OnDestroy for woken scripts, their coroutines end, children go too.
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if ((object)go != null) DestroyGameObject(go);
			else if (c is Transform) Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
			else if ((object)c != null) DestroyComponent(c);
			else obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (!(c is Transform)) DestroyComponent(c);
			foreach (Transform child in go.transform.children.ToArray())
				DestroyGameObject(child.gameObject);
			go.transform.SetParentRaw(null);
			go.transform.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				if (mb.awoken)
				{
					if (mb.enabled) Messages.Send(mb, "OnDisable", null);
					Messages.Send(mb, "OnDestroy", null);
				}
				Coroutines.EndAll(mb);
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		/// Queues a scene load for the end of the frame (Start applies it at once).
		internal static void RequestLoad(int index, bool additive)
		{
			if (index >= scenes.Count) Debug.LogError("Level " + index + " couldn't be loaded because it has not been registered.");
			if (index < 0 || index >= scenes.Count) return;
			pendingLoads.Add(new KeyValuePair<int, bool>(index, additive));
		}

		static void ApplyLoads()
		{
			// A load asked for while a scene is built (in Awake) waits for the end of the next frame.
			KeyValuePair<int, bool>[] loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (KeyValuePair<int, bool> load in loads)
			{
				if (!load.Value)
				{
					foreach (GameObject go in objects.ToArray())
						if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyGameObject(go);
					Application.loadedLevel = load.Key;
					Application.loadedLevelName = scenes[load.Key].Key;
					Time.LevelLoaded();
				}
				Debug.Log("[Engine] - Loading level " + load.Key + " '" + scenes[load.Key].Key + "'" + (load.Value ? " additively" : ""));
				buildDepth++;
				try { scenes[load.Key].Value(); }
				finally { buildDepth--; }
				if (buildDepth == 0) FlushWake();
			}
			// What a loaded scene's Awake destroyed (a duplicate singleton) goes before its first Start, as in the engine.
			if (loads.Length > 0) ApplyDestroys();
		}
	}
}
