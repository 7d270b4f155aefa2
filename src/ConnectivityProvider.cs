/// <summary>
/// Unity component that polls Application.internetReachability in a coroutine and notifies
/// registered responders when the status changes. Start launches the loop, discarding any loop
/// already running, and Stop halts it. Unity also calls a MonoBehaviour's Start on its own, so
/// polling begins once the component is active. checkConnectivityInterval is read in milliseconds
/// on each pass.
/// </summary>
public class ConnectivityProvider : UnityEngine.MonoBehaviour, IConnectivityProvider
{
	System.Collections.IEnumerator checkConnectivity = null;
	ConnectivityStatus lastConnectivity;
  System.Action<ConnectivityStatus> connectivityChanged;

  public int checkConnectivityInterval{ get; set; }
  static ConnectivityStatus Connectivity
  {
    get { return UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable ? ConnectivityStatus.DisconnectedConnectivity : ConnectivityStatus.ConnectedConnectivity; }
  }
  
  public ConnectivityProvider()
  {}
  
  // MARK: IConnectivityProvider Methods

  public void Start()
  {
    StartConnectivityCheck();
  }
  
  public void Stop()
  {
    StopConnectivityCheck();
  }

  public static ConnectivityStatus GetConnectivityStatus()
  {
  	return Connectivity;
  }
  
  public void UnregisterConnectivityResponder(IConnectivityResponder responder)
  {
    if(connectivityChanged != null)
      connectivityChanged -= responder.GotConnectionResponse;
  }
  
	public void RegisterConnectivityResponder(IConnectivityResponder responder)
  {
    // Removing the handler first means registering the same responder twice leaves only one
    // subscription.
    this.UnregisterConnectivityResponder(responder);
    this.connectivityChanged += responder.GotConnectionResponse;
  }

	// MARK: Helpers

	System.Collections.IEnumerator CheckConnectivity()
  {
    while(true)
    {
      var response = Connectivity;

      // No callback is sent while the previous status is UnknownConnectivity. On the first pass
      // lastConnectivity holds the enum default, and the getter only returns Connected or
      // Disconnected.
      if( response != lastConnectivity && connectivityChanged != null && lastConnectivity != ConnectivityStatus.UnknownConnectivity )
        connectivityChanged(response);
      
      lastConnectivity = response;
      
      // The interval is in milliseconds: 500 waits 0.5 seconds.
      yield return new UnityEngine.WaitForSeconds( 0.001f * this.checkConnectivityInterval );
    }
  }
  
  void StartConnectivityCheck()
  {
    // Stopping first keeps at most one polling coroutine running.
    StopConnectivityCheck();
		checkConnectivity = CheckConnectivity();
		StartCoroutine( checkConnectivity );
  }
  
  void StopConnectivityCheck()
  {
    if(checkConnectivity != null)
    {
      StopCoroutine( checkConnectivity );
      checkConnectivity = null;
    }
  }
}
