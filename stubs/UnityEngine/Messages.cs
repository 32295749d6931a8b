// Stand-in for the Unity engine's SendMessage family: every script of the object that has a
// method of that name gets the call, private ones too. As in the engine, an argument reaches a
// parameter only when its type fits as it is (a boxed double does not reach a float), a
// parameterless method takes the call whatever is sent, and a mismatch is an error.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (s_cache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All))
					if (m.Name == name && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			return s_cache[(type, name)] = list.ToArray();
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> s_found = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			MethodInfo found;
			if (s_found.TryGetValue((type, name, args), out found)) return found;
			found = Array.Find(Methods(type, name), m => m.GetParameters().Length == args);
			return s_found[(type, name, args)] = found;
		}

		// Calls the method on one script; false when it has none of that name.
		static bool Call(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			MethodInfo[] methods = Methods(mb.GetType(), name);
			if (methods.Length == 0) return false;
			MethodInfo chosen = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { chosen = m; break; }
			}
			if (chosen == null) chosen = Array.Find(methods, m => m.GetParameters().Length == 0);
			if (chosen == null)
			{
				ParameterInfo p = methods[0].GetParameters()[0];
				Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + "\n" +
					(hasValue ? "Calling function " + name + " with the wrong type of argument (" + (value == null ? "null" : value.GetType().Name) + " for " + p.ParameterType.Name + ")"
					          : "Calling function " + name + " with no parameters but the function requires " + methods[0].GetParameters().Length + "."));
				return true;
			}
			Engine.Invoke(mb, chosen, chosen.GetParameters().Length == 1 ? new[] { value } : null);
			return true;
		}

		static bool SendTo(GameObject go, string name, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed && Call((MonoBehaviour)c, name, value, hasValue)) received = true;
			return received;
		}

		static void NoReceiver(GameObject go, string name, SendMessageOptions options)
		{
			if (options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (!go.active) return;
			if (!SendTo(go, name, value, hasValue)) NoReceiver(go, name, options);
		}

		internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			Walk(go, name, value, hasValue, ref received);
			if (!received) NoReceiver(go, name, options);
		}

		static void Walk(GameObject go, string name, object value, bool hasValue, ref bool received)
		{
			if (go.active && SendTo(go, name, value, hasValue)) received = true;
			foreach (Transform child in go.transform.m_children.ToArray())
				if (!child.m_destroyed) Walk(child.gameObject, name, value, hasValue, ref received);
		}
	}
}
