using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MWLib;

namespace MW3r
{
	/// <summary>
	/// The plugins in the Plugins folder: the classes of its assemblies that implement Interfaces.IScript.
	/// </summary>
	public static class PluginServices
	{
		public struct AvailablePlugin
		{
			public string AssemblyPath;
			public string ClassName;
		}

		public static AvailablePlugin[] FindPlugins(string path)
		{
			List<AvailablePlugin> plugins = new List<AvailablePlugin>();
			if (Directory.Exists(path))
			{
				foreach (string file in Directory.GetFiles(path, "*.dll"))
				{
					try
					{
						Assembly assembly = Assembly.LoadFrom(file);
						foreach (Type type in assembly.GetTypes())
						{
							if (type.IsClass && type.IsPublic && !type.IsAbstract && typeof(Interfaces.IScript).IsAssignableFrom(type))
							{
								AvailablePlugin plugin = new AvailablePlugin();
								plugin.AssemblyPath = file;
								plugin.ClassName = type.FullName;
								plugins.Add(plugin);
							}
						}
					}
					catch (Exception ex)
					{
						MW.LogErrorText(ex, true);
					}
				}
			}
			return plugins.ToArray();
		}
	}
}
