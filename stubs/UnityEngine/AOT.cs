// Stand-in for AOT.MonoPInvokeCallbackAttribute (Unity's marker for native-callable static methods).
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
