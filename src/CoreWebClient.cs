/// <summary>
/// WebClient subclass that applies its Timeout in milliseconds, 4000 by default, to every request
/// it creates. It can also force GET or POST; for POST, postData is written as the request body.
/// </summary>
public class CoreWebClient : System.Net.WebClient
{
	public int Timeout;

	public HTTPMethod httpMethod = HTTPMethod.NONE;
	public byte[] postData = null;

	public enum HTTPMethod
	{
		NONE,
		GET,
		POST
	}

	public CoreWebClient() : this( 4000, HTTPMethod.NONE, null ) {}
  public CoreWebClient( int timeout, HTTPMethod method = HTTPMethod.NONE, byte[] postData = null )
  {
		Timeout = timeout;
    httpMethod = method;
    this.postData = postData;
  }

  protected override System.Net.WebRequest GetWebRequest(System.Uri uri)
  {
    System.Net.WebRequest w = base.GetWebRequest(uri);

    if(httpMethod == HTTPMethod.GET || httpMethod == HTTPMethod.POST)
    {
      w.Method = httpMethod.ToString();

      Utilities.Log.Debug("httpMethod = " + httpMethod.ToString());

      if(w.Method == "POST" && postData != null)
      {
        // ContentLength is set before the request stream is opened, and the body is written in
        // full here.
        w.ContentLength = postData.Length;
        using (var stream = w.GetRequestStream())
        {
          stream.Write(postData, 0, postData.Length);
        }
      }
    }

    Utilities.Log.Debug("SETTING TIMEOUT");
		if( w != null )
		{
    	w.Timeout = this.Timeout;
    }

    return w;
  }
}
