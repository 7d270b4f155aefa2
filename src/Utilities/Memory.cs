/*
 * Reports free and used memory as integers read from the native plugin bindings.
 */
using System;
using UnityEngine;

namespace Utilities
{
	public class Memory {
		
		// Bindings to native code
  		 static INativePluginBindings plugins = PluginFactory.UtilityPlugins;
		
		public static int Free {get {return plugins.Free;} }
		public static int Used {get {return plugins.Used;} }

	}
}
