/*
 * Registers a default-constructed instance of each IMenuOption type found in an assembly with
 * SimpleMenu.
 */
using System;
using System.Reflection;

public static class SimpleMenuUtils
{
	public static void RegisterKnownOptions()
	{
		RegisterOptionsFrom(Assembly.GetAssembly(typeof(IMenuOption)));
		RegisterOptionsFrom(Assembly.GetCallingAssembly());
	}

	public static void RegisterOptionsFrom(Assembly assembly)
	{
		var t = typeof(IMenuOption);
		var types = assembly.GetTypes();
		foreach(var type in types)
		{
			if(t.IsAssignableFrom(type))
			{
				// Types that cannot be built this way, such as the interface itself, the abstract
				// bases or options that need constructor arguments, throw here and are skipped.
				try
				{
					var opt = (IMenuOption)Activator.CreateInstance(type);
					SimpleMenu.AddOption(opt);
				}
				catch(Exception)
				{}
			}
		}
	}
}
