using System;
using System.Reflection;

namespace MW3r
{
	/// <summary>
	/// Finds and creates the class of a compiled script that implements an interface.
	/// </summary>
	public static class Scripting
	{
		public static object FindInterface(Assembly assembly, string interfaceName)
		{
			foreach (Type type in assembly.GetTypes())
			{
				if (type.IsClass && type.IsPublic && !type.IsAbstract && type.GetInterface(interfaceName, true) != null)
				{
					return Activator.CreateInstance(type);
				}
			}
			return null;
		}
	}
}
