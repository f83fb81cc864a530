// Stand-in for Unity's Instantiate: clones a GameObject hierarchy copying serialized fields only, remapping references inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static Object Clone(Object original)
		{
			// Only a GameObject or a Component can be cloned here; any other Object fails the
			// cast, unlike Unity's Instantiate, which also copies objects such as a
			// ScriptableObject or a Material.
			var srcGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var go = Build(srcGo, null, map);
			go.name = srcGo.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			Scene.Refresh(go);
			return map[original];
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform, true, parent == null) { layer = src.layer };
			if (!src.activeSelf) go.SetActive(false);
			go.transform.m_Parent = parent;
			if (parent != null) parent.children.Add(go.transform);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.comps.Skip(1))
			{
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				go.comps.Add(nc);
				map[c] = nc;
			}
			foreach (var ch in src.transform.children) Build(ch.gameObject, go.transform, map);
			return go;
		}

		// Engine types keep all their state; script types only public or [SerializeField] fields, never [NonSerialized] ones.
		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) return false;
			return f.DeclaringType.Assembly == s_Engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
		{
			for (var t = type; t != null && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(Declared))
				{
					if (!IsSerialized(f)) continue;
					object v;
					if (CopyValue(f.GetValue(src), f.FieldType, map, out v)) f.SetValue(dst, v);
				}
		}

		// False when the type is not serializable (the field keeps what the constructor gave it).
		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object mapped;
				if (v != null && map.TryGetValue((Object)v, out mapped)) result = mapped;
				return true;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
			if (type.Assembly == s_Engine && type.IsValueType) return true;
			if (v == null) return type.IsArray || IsList(type) || type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
			if (type.IsArray)
			{
				var et = type.GetElementType();
				var src = (Array)v;
				var arr = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					object e;
					if (!CopyValue(src.GetValue(i), et, map, out e)) return false;
					arr.SetValue(e, i);
				}
				result = arr;
				return true;
			}
			if (IsList(type))
			{
				var et = type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)v)
				{
					object e;
					if (!CopyValue(item, et, map, out e)) return false;
					list.Add(e);
				}
				result = list;
				return true;
			}
			// Plain classes/structs of the declared type, when marked [Serializable] (not the runtime's own collections).
			if (type.IsAbstract || type.IsInterface || type.Assembly == typeof(object).Assembly || !type.IsDefined(typeof(SerializableAttribute), false)) return false;
			var copy = type.IsValueType ? RuntimeHelpers.GetObjectValue(v)
				: type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(v, copy, type, map);
			result = copy;
			return true;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
	}
}
