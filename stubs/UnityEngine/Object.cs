// Stand-in for Unity's object model: Object (fake null, Destroy, Instantiate), GameObject, Component, Behaviour, MonoBehaviour, Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { DontSave = 1, HideAndDontSave }

	public class Object
	{
		[NonSerialized] internal bool destroyed, dying; // dying: being destroyed, counts as inactive/disabled in its OnDisable
		string m_Name = "";
		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }
		public HideFlags hideFlags { get; set; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		/// <summary>
		/// Equals compares references only, so a destroyed object is not Equal to null here, unlike
		/// Unity, where Equals treats it as == does.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Deferred to the end of the current frame (EngineHost.RunFrame).
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj) && !Scene.destroyQueue.Contains(obj)) Scene.destroyQueue.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { Scene.DoDestroy(obj); }
		// No asset database here: assets are destroyed like any object.
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Scene.DoDestroy(obj); }
		static int s_LastId;
		[NonSerialized] int m_InstanceId;
		// Unique per object, given on first ask.
		public int GetInstanceID() { if (m_InstanceId == 0) m_InstanceId = ++s_LastId; return m_InstanceId; }
		/// <summary>
		/// Does nothing here. In Unity it keeps the object alive when a new scene is loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
	}

	public class Component : Object
	{
		[NonSerialized] GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } internal set { m_GameObject = value; } }
		public Transform transform { get { return m_GameObject.transform; } }
		internal override string GetName() { return m_GameObject.name; }
		internal override void SetName(string value) { m_GameObject.name = value; }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(m_GameObject.comps.Where(type.IsInstanceOfType)); }
		// On this object or the nearest active parent that has one.
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) != null) return (T)(object)t.gameObject.GetComponent(typeof(T));
			return default(T);
		}
		// Calls the named message on every script of this GameObject that has it; none having it is no error.
		public void SendMessage(string methodName, SendMessageOptions options)
		{
			// The options argument is ignored, so a RequireReceiver call with no receiver passes
			// silently here, whereas Unity logs an error.
			foreach (var mb in m_GameObject.comps.OfType<MonoBehaviour>().ToArray()) Scene.Send(mb, methodName);
		}
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; Scene.Refresh(this); }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && !dying && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, enableSent, started;
		public bool useGUILayout { get; set; } = true;
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this, routine = routine, frame = Time.frameCount };
			if (Scene.Step(co)) Scene.coroutines.Add(co);
			return co;
		}
		// Sends the message by name once delay seconds of game time have passed (while the object stays active).
		public void Invoke(string methodName, float time) { StartCoroutine(InvokeLater(methodName, Time.time + time)); }
		IEnumerator InvokeLater(string methodName, float at)
		{
			while (Time.time < at) yield return null;
			Scene.Send(this, methodName);
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> comps = new List<Component>();
		[NonSerialized] internal bool inScene;
		bool m_Active = true;
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true, true)
		{
			foreach (var t in components) AddComponent(t);
		}

		internal GameObject(string name, bool rect, bool inScene, bool root)
		{
			this.name = name;
			this.inScene = inScene;
			var tr = rect ? new RectTransform() : new Transform();
			tr.gameObject = this;
			comps.Add(tr);
			if (root) Scene.roots.Add(this);
		}

		public Transform transform { get { return (Transform)comps[0]; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get { var p = transform.parent; return m_Active && !dying && (p == null || p.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			Scene.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWithRect();
				return transform;
			}
			for (var t = type; t != null; t = t.BaseType)
				if (t.IsDefined(typeof(DisallowMultipleComponent), false) && comps.Any(c => t.IsInstanceOfType(c)))
				{
					Debug.LogWarning("Can't add component '" + type.Name + "' to " + name + " because such a component is already added to the game object!");
					return null;
				}
			var com = (Component)Activator.CreateInstance(type, true);
			com.gameObject = this;
			comps.Add(com);
			Scene.Refresh(com);
			return com;
		}

		public Component GetComponent(Type type) { return comps.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }

		// Self and descendants, depth-first; inactive objects are skipped unless includeInactive.
		internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (var c in comps.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			foreach (var ch in transform.children.ToArray())
				foreach (var c in ch.gameObject.InChildren(type, includeInactive)) yield return c;
		}
		public T GetComponentInChildren<T>() { return (T)(object)InChildren(typeof(T), false).FirstOrDefault(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return InChildren(type, includeInactive).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return InChildren(typeof(T), false).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(InChildren(typeof(T), includeInactive).Cast<T>());
		}

		// Active scene objects only; "a/b" paths, a leading '/' means a root object.
		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var go in Scene.AllObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[0] || (rootOnly && go.transform.parent != null)) continue;
				var t = parts.Length > 1 ? go.transform.FindChild(parts[1]) : go.transform;
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
