/// <summary>
/// The web view outside a device: every call goes to PluginBindingsEditor's web-view methods, which
/// show nothing, so the app's web-view code runs unchanged without a native view.
/// </summary>
public class NativeWebViewEditor: INativeWebView
{
	/// <summary>
	/// The editor bindings hand out IDs without tracking them, so no map of live views is kept.
	/// </summary>
	private uint	instanceID;

	public NativeWebViewEditor()
	{
		instanceID = PluginBindingsEditor.CreateWebView();
		Utilities.Log.Debug("NativeWebViewEditor: created web view " + instanceID);
	} // end NativeWebViewEditor()

	public void SetPosition(float x, float y, bool animated=false, float animationDuration=1.0f)
	{
		PluginBindingsEditor.SetWebViewPosition(instanceID, x, y, animated, animationDuration);
	} // end SetPosition()


	public void SetPositionPixels(int x, int y, bool animated=false, float animationTime=1.0f)
	{
		// The editor bindings have no pixel positioning; like on Android it has no effect.
	} // end SetPositionPixels()


	public void SetSize(float width, float height, bool animated=false, float animationDuration=1.0f)
	{
		PluginBindingsEditor.SetWebViewSize(instanceID, width, height, animated, animationDuration);
	} // end SetSize()


	public void SetSizePixels(int width, int height, bool animated=false, float animationTime=1.0f)
	{
	} // end SetSizePixels()


	public void SetURL(string URL)
	{
		Utilities.Log.Debug("NativeWebViewEditor: web view " + instanceID + " URL: " + URL);
		PluginBindingsEditor.SetWebViewURL(instanceID, URL);
	} // end SetURL()


	public void SetAllowZooming(bool allow)
	{
		PluginBindingsEditor.SetWebViewAllowZooming(instanceID, allow);
	} // end SetAllowZooming()


	public void SetAllowScrolling(bool allow)
	{
		PluginBindingsEditor.SetWebViewAllowScrolling(instanceID, allow);
	} // end SetAllowScrolling()


	public string Capture(string path=null)
	{
		Utilities.Log.Warning("NativeWebViewEditor::Capture not implemented");
		return "Not Implemented";
	} // end Capture()


	public void Show()
	{
		Utilities.Log.Debug("NativeWebViewEditor: show web view " + instanceID);
		PluginBindingsEditor.ShowWebView(instanceID);
	} // end Show()


	public void Hide()
	{
		Utilities.Log.Debug("NativeWebViewEditor: hide web view " + instanceID);
		PluginBindingsEditor.HideWebView(instanceID);
	} // end Hide()


	public void Destroy()
	{
		Utilities.Log.Debug("NativeWebViewEditor: destroy web view " + instanceID);
		PluginBindingsEditor.DestroyWebView(instanceID);
	} // end Destroy()

} // end class NativeWebViewEditor
