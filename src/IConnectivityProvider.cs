// Watches the network and tells the registered responders when the connectivity changes.
public interface IConnectivityProvider
{
	// Milliseconds between two checks.
	int checkConnectivityInterval { get; set; }

	void Start();

	void RegisterConnectivityResponder(IConnectivityResponder responder);

	void UnregisterConnectivityResponder(IConnectivityResponder responder);
}
