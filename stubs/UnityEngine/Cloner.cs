// Stand-in for the engine: Instantiate (object tree cloning) and the serializer's defaults for new scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// Clones a tree with every component's fields, as the engine's serializer would copy them: values, strings,
	/// engine objects (references into the cloned tree point at the copies), arrays and lists (copied),
	/// serializable classes (copied). Other references (dictionaries, delegates, ...) of game scripts keep the
	/// fresh value the new component was constructed with; those of engine components are copied too.
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object Keep = new object();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject;
			if ((object)source == null) source = ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject copy = CloneTree(source, map, sources);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = position.HasValue ? rotation : source.transform.rotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in sources)
				CopyFields(c, map[c], c.GetType().Assembly == typeof(Object).Assembly, map);
			foreach (Component c in sources) Host.Wake((Component)map[c]);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.gameObject = copy;
				copy.components.Add(d);
				map[c] = d;
				sources.Add(c);
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CloneTree(child.gameObject, map, sources);
				childCopy.transform.SetParentRaw(copy.transform);
			}
			return copy;
		}

		static void CopyFields(object source, object copy, bool engineType, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				if (t == typeof(Component) || t == typeof(GameObject)) break;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (t == typeof(Behaviour) && f.FieldType != typeof(bool)) continue;
					// Private fields of game scripts are copied as well, unlike Unity's
					// Instantiate, which copies only public fields and private ones marked
					// SerializeField and leaves the rest at their constructed values.
					if (!engineType && (f.IsInitOnly || f.IsNotSerialized)) continue;
					object v = CloneValue(f.GetValue(source), engineType, map);
					if (v != Keep) f.SetValue(copy, v);
				}
			}
			// A script's switch is kept too (the loop above stops at MonoBehaviour); the copy is not awake yet.
			if (source is MonoBehaviour) ((Behaviour)copy).enabled = ((Behaviour)source).enabled;
		}

		static object CloneValue(object v, bool engineType, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object done;
			if (map.TryGetValue(v, out done)) return done;
			if (v is Object) return v;
			Type type = v.GetType();
			if (v is Array)
			{
				Array a = (Array)v;
				Array c = Array.CreateInstance(type.GetElementType(), a.Length);
				map[v] = c;
				for (int i = 0; i < a.Length; i++) c.SetValue(Element(a.GetValue(i), engineType, map), i);
				return c;
			}
			if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || (engineType && v is IDictionary)))
			{
				IList list = v as IList;
				object c = Activator.CreateInstance(type);
				map[v] = c;
				if (list != null)
					foreach (object e in list) ((IList)c).Add(Element(e, engineType, map));
				else
					foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)c)[e.Key] = Element(e.Value, engineType, map);
				return c;
			}
			if (!(v is Delegate) && (type.IsSerializable || type.Assembly == typeof(Object).Assembly) && !IsSystem(type))
			{
				object c = RuntimeHelpers.GetUninitializedObject(type);
				// Recording the copy in map lets two fields that share one serializable instance
				// share one copy, unlike Unity, which without SerializeReference gives each field
				// its own copy.
				map[v] = c;
				CopyAllFields(v, c, engineType, map);
				return c;
			}
			return engineType ? v : Keep;
		}

		static bool IsSystem(Type t) { return t.Namespace != null && t.Namespace.StartsWith("System"); }

		static object Element(object e, bool engineType, Dictionary<object, object> map)
		{
			object c = CloneValue(e, engineType, map);
			return c == Keep ? e : c;
		}

		static void CopyAllFields(object source, object copy, bool engineType, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					f.SetValue(copy, Element(f.GetValue(source), engineType, map));
		}
	}

	/// What the serializer gives a new script: public arrays and lists are empty rather than
	/// null, and fields of serializable classes hold an instance.
	internal static class Serialization
	{
		internal static void FillDefaults(Component c)
		{
			if (c is MonoBehaviour) Fill(c, typeof(MonoBehaviour), 0);
		}

		static void Fill(object o, Type stop, int depth)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(o) != null) continue;
					Type ft = f.FieldType;
					if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
					else if (ft.IsClass && ft.IsSerializable && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft)
						&& (ft.Namespace == null || !ft.Namespace.StartsWith("System")) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object v = Activator.CreateInstance(ft);
						Fill(v, typeof(object), depth + 1);
						f.SetValue(o, v);
					}
				}
			}
		}
	}
}
