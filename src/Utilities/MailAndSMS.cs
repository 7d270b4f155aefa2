/*
 * Exposes the native mail and SMS composers and their availability flags, passing every argument
 * straight to the plugin bindings.
 */
using UnityEngine;

namespace Utilities
{
	public class MailAndSMS {

		// Bindings to native code
		static INativePluginBindings plugins = PluginFactory.UtilityPlugins;

		public static bool IsEmailAvailable { get { return plugins.IsEmailAvailable; } }
		public static bool IsSMSAvailable { get { return plugins.IsSMSAvailable; } }
		
		public static void ShowMailComposer(string toAddress, string subject, string body, bool isHTML){
			plugins.ShowMailComposer(toAddress,subject,body,isHTML);
		}

		/// <summary>
		/// The attachment is given as a file path, a MIME type and a file name, followed by the
		/// usual address, subject, body and HTML flag.
		/// </summary>
		public static void ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML){
			plugins.ShowMailComposerWithAttachment(filePathToAttachment,attachmentMimeType,attachmentFilename,toAddress,subject,body,isHTML);
		}
		
		public static void ShowSMSComposer(string body){
			plugins.ShowSMSComposer(body);
		}
	}
}
