// Stand-in for the engine: script attributes and message options.
using System;

namespace UnityEngine
{
	/// Whether SendMessage and BroadcastMessage log an error when no script has the method.
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	/// The field is not shown in the inspector (it is still saved).
	public sealed class HideInInspector : Attribute { }

	/// Clicking a child in the scene view selects this object.
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SelectionBase : Attribute { }

	/// AddComponent adds the named component first when the object lacks it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
