// Stand-in for the Unity player loop: the scene, lifecycle messages by reflection, the frame, the end-of-frame destroy queue; plus the host API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// Plays the Unity player's part for the host program: scene reset, paths, the frame loop, IMGUI input.
	public static partial class EngineHost
	{
		// Destroys every scene object at once (with OnDisable/OnDestroy), clears the resources cache, GUI records/queued clicks,
		// Application.logMessageReceived subscribers, Exceptions; sets the paths, isEditor, screen size; Time back to 0.
		public static void Reset(string persistentDataPath, string resourcesPath, bool isEditor, int screenWidth = 1280, int screenHeight = 720)
		{
			// The old scene unloads as Unity unloads one: OnDisable and OnDestroy reach its components.
			foreach (var go in Scene.roots.ToArray()) Scene.DoDestroy(go);
			Scene.roots.Clear();
			Scene.destroyQueue.Clear();
			Scene.coroutines.Clear();
			Resources.Reset(resourcesPath);
			GUI.Reset();
			Application.Reset(persistentDataPath, isEditor);
			Screen.width = screenWidth;
			Screen.height = screenHeight;
			Time.Reset();
			Input.held.Clear();
			Exceptions.Clear();
		}

		// One frame: Time advances by deltaTime; Start, FixedUpdate (then the trigger messages), Update, coroutines (one
		// waiting on a WWW resumes once it is done), LateUpdate, the camera renders, OnGUI on every active & enabled
		// component in scene order; then the end-of-frame Destroy queue.
		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			foreach (var mb in Scene.Live()) Scene.EnsureStarted(mb);
			Scene.SendAll("FixedUpdate");
			Collider.SendTriggers();
			Scene.SendAll("Update");
			foreach (var co in Scene.coroutines.ToArray())
			{
				if (co.frame == Time.frameCount) continue;
				if (co.routine.Current is WWW && !((WWW)co.routine.Current).isDone) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy || !Scene.Step(co)) Scene.coroutines.Remove(co);
			}
			Scene.SendAll("LateUpdate");
			Camera.RenderAll();
			GUI.BeginPass();
			Scene.SendAll("OnGUI");
			GUI.EndPass();
			while (Scene.destroyQueue.Count > 0)
			{
				var obj = Scene.destroyQueue[0];
				Scene.destroyQueue.RemoveAt(0);
				Scene.DoDestroy(obj);
			}
		}

		public static List<GuiItem> LastGui { get { return GUI.last; } }          // what the last OnGUI pass drew, in draw order
		public static void QueueGuiClick(string label) { GUI.clicks.Add(label); } // next OnGUI: the Button/Toggle with that label returns clicked
		public static List<Exception> Exceptions { get; } = new List<Exception>(); // exceptions caught in lifecycle messages
		public static IEnumerable<GameObject> SceneRoots { get { return Scene.roots.ToArray(); } } // root GameObjects of the scene, in order
	}

	public class GuiItem { public string Kind; /* "Label", "Button", "Toggle" */ public Rect Rect; public string Text; public bool Value; }

	// The scene and the lifecycle driver.
	internal static class Scene
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();

		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (var r in roots.ToArray())
				foreach (var go in Tree(r)) yield return go;
		}
		internal static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (var c in go.transform.children.ToArray())
				foreach (var d in Tree(c.gameObject)) yield return d;
		}

		internal static List<MonoBehaviour> Live()
		{
			return AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.comps.OfType<MonoBehaviour>()).Where(mb => mb.enabled).ToList();
		}

		// Runs the message on each component still live when its turn comes; Start first for a component that has not started.
		internal static void SendAll(string msg)
		{
			foreach (var mb in Live())
			{
				if (mb.destroyed || !mb.isActiveAndEnabled) continue;
				EnsureStarted(mb);
				if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, msg);
			}
		}
		internal static void EnsureStarted(MonoBehaviour mb)
		{
			if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) return;
			mb.started = true;
			Send(mb, "Start");
		}

		internal static void Send(MonoBehaviour mb, string msg)
		{
			Messages.Send(mb, msg, Type.EmptyTypes);
		}

		internal static void Report(Exception e)
		{
			EngineHost.Exceptions.Add(e);
			Debug.LogException(e);
		}

		// Sends a message to every awoken component of the hierarchy.
		internal static void SendTree(GameObject go, string msg)
		{
			if (!go.inScene) return;
			foreach (var d in Tree(go).ToList())
				foreach (var mb in d.comps.OfType<MonoBehaviour>().ToArray())
					if (mb.awoken && !mb.destroyed) Send(mb, msg);
		}

		// Brings Awake/OnEnable/OnDisable up to date after an activation, enable or parent change.
		internal static void Refresh(GameObject go)
		{
			if (!go.inScene || go.destroyed) return;
			foreach (var c in go.comps.ToArray()) Refresh(c);
			foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
		}
		internal static void Refresh(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed || !mb.gameObject.inScene) return;
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			bool live = mb.gameObject.activeInHierarchy && mb.enabled && !mb.destroyed && mb.awoken;
			if (live && !mb.enableSent)
			{
				mb.enableSent = true;
				Send(mb, "OnEnable");
			}
			else if (!live && mb.enableSent)
			{
				mb.enableSent = false;
				Send(mb, "OnDisable");
			}
		}

		internal static bool Step(Coroutine co)
		{
			try { return co.routine.MoveNext(); }
			catch (Exception e) { Report(e); return false; }
		}

		// OnDisable (if enabled and active), then OnDestroy, on every component of the hierarchy; then detach.
		// From OnDisable on, the object counts as inactive (a GameObject) or disabled (a component).
		internal static void DoDestroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			var go = obj as GameObject;
			var com = obj as Component;
			if (com is Transform) return;
			obj.dying = true;
			List<Component> list = go != null ? Tree(go).SelectMany(g => g.comps).ToList()
				: com != null ? new List<Component> { com } : new List<Component>();
			foreach (var mb in list.OfType<MonoBehaviour>())
				if (mb.enableSent) { mb.enableSent = false; Send(mb, "OnDisable"); }
			foreach (var mb in list.OfType<MonoBehaviour>())
				if (mb.awoken) Send(mb, "OnDestroy");
			foreach (var c in list) c.destroyed = true;
			obj.destroyed = true;
			if (com != null) com.gameObject.comps.Remove(com);
			if (ReferenceEquals(go, null)) return;
			foreach (var g in Tree(go)) g.destroyed = true;
			var p = go.transform.m_Parent;
			if (p != null) p.children.Remove(go.transform); else roots.Remove(go);
			go.transform.m_Parent = null;
		}
	}
}
