/// <summary>
/// Receives each connectivity status the provider reports, through one callback.
/// </summary>
public interface IConnectivityResponder
{
	void GotConnectionResponse(ConnectivityStatus connectivityStatus);
}
