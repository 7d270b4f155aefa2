/*
 * Fetches a number over HTTP when fired and passes it to ResultReceiver. Fire starts an
 * asynchronous request and records the send time. The response callback reads the whole body,
 * parses it as a float and raises a flag. UpdateBehavior, called each frame, either aborts the
 * request once Timeout seconds have passed or hands the parsed value to ResultReceiver and clears
 * both flags.
 */
using UnityEngine;
using System.Net;
using System.IO;
using System;

public abstract class HTTPRequestsReactorImpl : FireReactorBase
{
    public string RequestURL;
    public FloatLogicBase ResultReceiver;

    public float Timeout = 5.0f;

    /// <summary>
    /// The current request is kept so a new Fire can abort the previous one and UpdateBehavior can
    /// abort it on timeout.
    /// </summary>
    private WebRequest webRequest;
    /// <summary>
    /// number and valueChanged are written by the response callback and read by UpdateBehavior; the
    /// flag marks a value not yet forwarded.
    /// </summary>
    private float number = 0.0f;
    private bool valueChanged = false;

    private bool requestIsSent = false;
    private float startTime = 0.0f;

    public override void Fire()
    {
        this.SendRequest(Time.time);
    }

    private void SendRequest(float time)
    {
        // Aborting first means only the latest request stays active.
        if (this.webRequest != null)
        {
            this.webRequest.Abort();
        }

        try
        {
            this.webRequest = WebRequest.Create(this.RequestURL);
            // requestIsSent and startTime start the timeout clock that UpdateBehavior checks.
            this.requestIsSent = true;
            this.startTime = time;
            this.webRequest.BeginGetResponse(new AsyncCallback(FinishGetResponse), this.webRequest);
        }
        catch (WebException webex)
        {
            Debug.LogError("WebException raised! " + webex.Message + " " + webex.Status + " Source : " + webex.Source + " ResponseUri: " + (webex.Response != null ? webex.Response.ResponseUri : null));
            if (this.webRequest != null)
            {
                this.webRequest.Abort();
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception raised! Source : " + ex.Source + "Message : " + ex.Message);
            if (this.webRequest != null)
            {
                this.webRequest.Abort();
            }
        }
    }

    /// <summary>
    /// Runs as the BeginGetResponse callback, so it only stores the parsed value and flag;
    /// forwarding to ResultReceiver waits for UpdateBehavior.
    /// </summary>
    private void FinishGetResponse(IAsyncResult result)
    {
        try
        {
            String newString = String.Empty;
            using (WebResponse response = (result.AsyncState as WebRequest).EndGetResponse(result))
            {
                using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                {

                    newString = stream.ReadToEnd();
                }
            }

            Debug.Log("Stream: " + newString);
            // A body that is not a float, such as an empty one, leaves valueChanged unset, so the
            // request ends only through the timeout.
            if (float.TryParse(newString, out this.number))
            {
                this.valueChanged = true;
            }
            else
            {
                Debug.LogError("Unable to parse response stream to float!");
            }
        }
        catch (WebException webex)
        {
            Debug.LogError("Finish Updating IP: WebException raised! " + webex.Message + " " + webex.Status + " Source : " + webex.Source + " ResponseUri: " + (webex.Response != null ? webex.Response.ResponseUri : null));
            (result.AsyncState as WebRequest).Abort();
        }
        catch (Exception ex)
        {
            Debug.LogError("Finish Updating IP: Exception raised! Source : " + ex.Source + "Message : " + ex.Message);
            (result.AsyncState as WebRequest).Abort();
        }
    }

    public override void UpdateBehavior()
    {
        if (this.requestIsSent)
        {
            // Example: with Timeout 5 and a send at Time.time 10, any frame at 15 or later aborts.
            // The timeout check runs first, so a value arriving on that frame is not forwarded
            // then.
            if (Time.time - this.startTime >= this.Timeout && this.webRequest != null)
            {
                this.webRequest.Abort();
                this.requestIsSent = false;
                Debug.LogError("WebRequest Timed Out!");
            }
            else if (this.valueChanged)
            {
                this.ResultReceiver.SetValue(this.number);
                this.valueChanged = false;
                this.requestIsSent = false;
            }
        }
    }
}
