using System;
using System.Threading;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.Sockets;

namespace Utilities
{
// Used to manage requests for the device's current IP address.
internal class RequestManager
{
	/// <summary>
	/// Sentinel passed to the IP callback whenever no address could be read or parsed.
	/// </summary>
	internal const string IP_ADDRESS_ERROR = "error";
	private Action<IAsyncResult> finishedUpdateAction;
	private Action<string> setIPAction;
	
	// Constructor.
	internal RequestManager(Action<string> setIPAction)
	{
		this.setIPAction = setIPAction;
		// Routing through a field lets Abort drop the callback while a request is still in flight.
		this.finishedUpdateAction = new Action<IAsyncResult>(this.ProcessFinishedUpdatingIP);

		var request = WebRequest.Create("http://checkip.dyndns.org/");
		// Timeout in milliseconds, i.e. five seconds.
		request.Timeout = 5000;
		request.BeginGetResponse(new AsyncCallback(this.FinishUpdatingIP), request);
	}
	
	// Cancels requests.
	internal void Abort()
	{
		// Abort does not cancel the web request; it only nulls the callbacks so a late response is
		// ignored.
		this.finishedUpdateAction = null;
		this.setIPAction = null;
	}
	
	// Reads the stream that comes in when the request has finished.
	private static string ReadResponseStream(IAsyncResult result)
	{
		// Any failure returns an empty string, which ParseIpAddress turns into the error sentinel.
		var output = string.Empty;
		if (result == null)
		{
			Utilities.Log.Warning("Utilities.RequestManager: ReadResponseStream: result was null.");
			return output;
		}
		
		if (!(result.AsyncState is WebRequest))
		{
			Utilities.Log.Warning("Utilities.RequestManager: ReadResponseStream: result.AsyncState was not a Web request.");
			return output;
		}

		var request = (WebRequest)result.AsyncState;
		if (request != null)
		{
			try {
				using (var response = request.EndGetResponse(result))
				{
					if (response != null)
					{
						using (var reader = new StreamReader(response.GetResponseStream()))
						{
							if (reader != null)
								output = reader.ReadToEnd();
							
							reader.Close();
						}
					}
				}
			}
			catch(WebException exception)
			{
				string responseuri = (exception.Response != null && exception.Response.ResponseUri != null) ? exception.Response.ResponseUri.ToString() : "null";
				Utilities.Log.Warning("Finish Updating IP: WebException raised! " + exception.Message + " " + exception.Status + " Source : " + exception.Source + " ResponseUri: " + responseuri);
			}
			catch(Exception exception)
			{
				Utilities.Log.Warning("Finish Updating IP: Exception raised! Source : " + exception.Source + "Message : " + exception.Message);
			}
		}
		
		return output;
	}

	// Parses response for IP address.
	private static string ParseIpAddress(string webData)
	{
		// If the data is empty, no address can be parsed.
		if (string.IsNullOrEmpty(webData))
			return RequestManager.IP_ADDRESS_ERROR;
		
		// Substitute first and last instance for bounds.
		var startIndex = webData.IndexOf("Address: ");
		var endIndex = webData.LastIndexOf("</body>");
		
		// No bounds can't parse the string at all.
		if (startIndex == -1 || endIndex == -1)
			return RequestManager.IP_ADDRESS_ERROR;
		
		// Otherwise skip past "Address: " in the string.
		startIndex += 9;
		
		// If "</body>" comes before "Address: ", the length is negative and Substring throws.
		var addressString = webData.Substring(startIndex, endIndex - startIndex);
		IPAddress ipAddress;
		
		// Requires both a dotted-quad shape and a successful IPAddress parse, so IPv6 responses
		// yield the error sentinel.
		if (string.IsNullOrEmpty(addressString) ||
		    !Regex.IsMatch(addressString, @"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b") ||
			!IPAddress.TryParse(addressString, out ipAddress))
		{
			return RequestManager.IP_ADDRESS_ERROR;
		}
		
		return addressString;
	}
	
	// Called when the request has completed.
	private void FinishUpdatingIP(IAsyncResult result)
	{
		if (this.finishedUpdateAction != null)
			this.finishedUpdateAction(result);
	}
	
	// Called when the system has finished retrieving the IP.
	private void ProcessFinishedUpdatingIP(IAsyncResult result)
	{
		if (result != null &&
		    result.AsyncState is WebRequest)
		{
			var webData = RequestManager.ReadResponseStream(result);
			var address = RequestManager.ParseIpAddress(webData);
			if (this.setIPAction != null)
				this.setIPAction(address);
		}
	}
}
}
