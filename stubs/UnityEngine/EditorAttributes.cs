// Stand-in for Unity's editor-only attribute SelectionBase: a marker with no effect at run time.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SelectionBaseAttribute : Attribute { }
}
