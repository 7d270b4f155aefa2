// The provider reports Unknown, Connected and Disconnected; listeners test the other names,
// which share those values.
public enum ConnectivityStatus
{
	Unknown = 0,
	UnknownConnectivity = Unknown,

	ConnectedConnectivity = 1,
	FullConnectivity = ConnectedConnectivity,

	DisconnectedConnectivity = 2,
	None = DisconnectedConnectivity,
	Offline = DisconnectedConnectivity,
}
