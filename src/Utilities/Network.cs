/*
 * Sends HEAD requests whose response headers are gathered on background threads and passed to a
 * callback on the main thread. Also registers URL handlers through the native bindings and Core.
 */
using System;
using UnityEngine;
using Utilities;
using System.Net;

namespace Utilities
{
	public class Network {
		
		// Bindings to native code
		static INativePluginBindings plugins = PluginFactory.UtilityPlugins;

		public static string ActiveNetworkType {get {return plugins.ActiveNetworkType;} }
		
		public static void AsyncGetHeaders(String url, Action<CaseInsensitiveOrdinalDictionary<string>> handler) {
			var request = WebRequest.Create(url) as HttpWebRequest;
			// When the created request is not an HTTP request, nothing is sent and the handler is
			// never called.
			if (request != null)
			{
				request.Credentials = CredentialCache.DefaultCredentials;
				request.Method = "HEAD";

				DoWithResponse(request, (CaseInsensitiveOrdinalDictionary<string> 
				                         headerDictionary) =>{
					Log.Debug("Got response dictionary with " + headerDictionary.Count + " entries");
					// dispatch the result onto the main thread
					Loom.QueueOnMainThread (() => {
						// send the dictionary to the handler
						handler(headerDictionary);
					});
				});
			}
		}

		public static void 
		RegisterURLHandler(String pattern, Action<string> handler) {

			// With no Core instance, the pattern is neither registered natively nor routed.
			if (Core.instance) {
				var urlHandler = plugins.RegisterURLHandler(pattern);
				Core.instance.registerURLHandler(urlHandler, handler);
			}
		}
		
		private static AsyncCallback rr;
		private static void DoWithResponse(HttpWebRequest request, Action<CaseInsensitiveOrdinalDictionary<string>> responseAction) {
			// Each path through the response callback ends in a call to responseAction. On success
			// it passes all response headers; on failure it passes an "error" entry, plus a
			// "statusCode" entry when an HTTP response came back.
			Action wrapperAction = () =>
			{
				var headerDictionary = new CaseInsensitiveOrdinalDictionary<string>();
				request.BeginGetResponse(new AsyncCallback((iar) =>
				{
				                                           try {
					var request2 = (HttpWebRequest)iar.AsyncState;
					using (var response = (HttpWebResponse)request2.EndGetResponse(iar)) {
					foreach (var k in response.Headers.AllKeys) {
						headerDictionary.Add (k, response.Headers [k]);
					}
					}
					responseAction(headerDictionary);
				} catch (WebException e) {
					var response = e.Response as HttpWebResponse;
					if (response != null) {
						headerDictionary["statusCode"] = response.StatusCode.ToString();	
					}
					// The error response is closed here because the using block above never
					// received it.
					if (e.Response != null) e.Response.Close();
					headerDictionary["error"] = e.Message;
					responseAction(headerDictionary);
				} catch (Exception e) {
					headerDictionary["error"] = e.Message;
					responseAction(headerDictionary);
				}
				}), request);
			};
			
			// The delegate runs on the thread pool.
			System.Threading.ThreadPool.QueueUserWorkItem(state => wrapperAction());
		}

	}
}
