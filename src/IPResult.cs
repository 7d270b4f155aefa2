/// <summary>
/// Outcome of an IP lookup: a flag, an address that starts empty, and an unsignaled manual-reset
/// handle.
/// </summary>
public class IPResult
{
	public bool acquired;
	public string ip;
	public System.Threading.EventWaitHandle aquiredEvent = new System.Threading.EventWaitHandle( false, System.Threading.EventResetMode.ManualReset );

	public IPResult()
	{
		acquired = false;
		ip = string.Empty;
	}
}
