/*
 * Exposes native alert dialogs and one- or two-field text prompts as static calls, each passing
 * its arguments straight to one shared plugin binding.
 */
using UnityEngine;

namespace Utilities
{
    public class AlertViews
    {      
        /// <summary>
        /// Set once by the static initializer from PluginFactory.UtilityPlugins; the class holds no
        /// other state and checks no arguments.
        /// </summary>
        private static INativePluginBindings plugins = PluginFactory.UtilityPlugins;

        public static void ShowAlertWithTitleAndMessage(string title, string message)
        {
            plugins.ShowAlertWithTitleAndMessage(title, message);
        }

        public static void ShowAlertWithTitleMessageAndButtons(string title, string message, string buttons)
        {
            plugins.ShowAlertWithTitleMessageAndButtons(title, message, buttons);
        }

        public static void SetPromptColors(uint borderColor, uint gradientStopOne, uint gradientStopTwo)
        {
            plugins.SetPromptColors(borderColor, gradientStopOne, gradientStopTwo);
        }

        public static void ShowPromptWithOneField(string title, string message, string placeHolder, bool autocomplete)
        {
            plugins.ShowPromptWithOneField(title, message, placeHolder, autocomplete);
        }

        public static void ShowPromptWithTwoFields(string title, string message, string placeHolder1, string placeHolder2, bool autocomplete)
        {
            plugins.ShowPromptWithTwoFields(title, message, placeHolder1, placeHolder2, autocomplete);
        }
    }
}
