/*
 * Prints an image given its file path and reports whether printing is supported, both through the
 * native plugin bindings.
 */
using System;
using UnityEngine;

namespace Utilities
{
	public class Printing {
		
		// Bindings to native code
  		 static INativePluginBindings plugins = PluginFactory.UtilityPlugins;
		
		public static void PrintImage(String imagePath)
		{
			plugins.PrintImage(imagePath);
		}
		
		public static bool PrintingIsAvailable()
		{
			return plugins.PrintingIsAvailable();
		}

	}
}
