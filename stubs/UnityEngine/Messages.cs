// Stand-in for the engine: finds and calls script messages by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

		/// The method of that name declared nearest the script's own class (private ones too), or null.
		/// With several of that name on one class, the one taking an argument when one is given.
		internal static MethodInfo Find(Type type, string name, bool hasArg)
		{
			var key = (type, name, hasArg);
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t.Assembly != typeof(Messages).Assembly; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n > 1) continue;
					if (found == null || n == (hasArg ? 1 : 0)) found = m;
				}
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		/// Calls the message on the script if it has it; a method returning IEnumerator starts as a coroutine.
		/// Exceptions are logged as errors, as the engine does. True when the script has the method.
		internal static bool Send(Component c, string name, object arg)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || mb.destroyed) return false;
			MethodInfo m = Find(mb.GetType(), name, arg != null);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1) args = new object[] { arg };
			try
			{
				object result = m.Invoke(mb, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
			catch (ArgumentException e)
			{
				Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": " + e.Message);
			}
			return true;
		}

		/// Sends the message to every script on the object, enabled or not.
		internal static bool SendToObject(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
				received |= Send(c, name, arg);
			return received;
		}
	}
}
