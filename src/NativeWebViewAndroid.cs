/*
 * Wraps one Android web view that PluginBindingsAndroid creates and keys by a uint ID, and
 * forwards each call with that ID. A static dictionary holds every live wrapper until Destroy
 * removes it. The pixel setters and Capture only log a warning.
 */
using Utilities.Android;
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;


public class NativeWebViewAndroid: INativeWebView
{
	/// <summary>
	/// Shared by all wrappers, so a wrapper stays reachable here until its Destroy is called.
	/// </summary>
	private static Dictionary<uint, INativeWebView>	instances = new Dictionary<uint, INativeWebView>();

	private uint	instanceID;

	public NativeWebViewAndroid()
	{
		// IDs come from a static counter that the binding increments before use, so the first view
		// gets 1.
		instanceID = PluginBindingsAndroid.CreateWebView();

        if (instances.ContainsKey(instanceID))
			throw new ApplicationException("Native Plugin returned same instanceID twice ?!");

		instances.Add(instanceID, this);
        Debug.Log("######Step 2");
	} // end NativeWebView()

	public void SetPosition(float x, float y, bool animated=false, float animationDuration=1.0f)
	{
		PluginBindingsAndroid.SetWebViewPosition(instanceID, x, y, animated, animationDuration);
	} // end SetPosition()


	public void SetPositionPixels(int x, int y, bool animated=false, float animationTime=1.0f)
	{
		Utilities.Log.Warning("NativeWebViewAndroid::SetPositionPixels not implemented");
	} // end SetPositionPixels()


	public void SetSize(float width, float height, bool animated=false, float animationDuration=1.0f)
	{
		PluginBindingsAndroid.SetWebViewSize(instanceID, width, height, animated, animationDuration);
	} // end SetSize()


	public void SetSizePixels(int width, int height, bool animated=false, float animationTime=1.0f)
	{
		Utilities.Log.Warning("NativeWebViewAndroid::SetSizePixels not implemented");
	} // end SetSizePixels()


	public void SetURL(string URL)
	{
		PluginBindingsAndroid.SetWebViewURL(instanceID, URL);
	} // end SetURL()


	public void SetAllowZooming(bool allow)
	{
		PluginBindingsAndroid.SetWebViewAllowZooming(instanceID, allow);
	} // end SetAllowZooming()


	public void SetAllowScrolling(bool allow)
	{
		PluginBindingsAndroid.SetWebViewAllowScrolling(instanceID, allow);
	} // end SetAllowScrolling()


	/// <summary>
	/// Returns the literal text rather than a file path, whatever path is passed.
	/// </summary>
	public string Capture(string path=null)
	{
		Utilities.Log.Warning("NativeWebViewAndroid::Capture not implemented");
		return "Not Implemented";
	} // end Capture()


	public void Show()
	{
		PluginBindingsAndroid.ShowWebView(instanceID);
	} // end Show()


	public void Hide()
	{
		PluginBindingsAndroid.HideWebView(instanceID);
	} // end Hide()


	/// <summary>
	/// Once destroyed, the position, size, URL, show and hide calls do nothing, because the binding
	/// checks for the ID first; a second Destroy is harmless.
	/// </summary>
	public void Destroy()
	{
		PluginBindingsAndroid.DestroyWebView(instanceID);
		instances.Remove(instanceID);
	} // end Destroy()

} // end class NativeWebViewAndroid
