/*
 * Builds server URLs from the current identity's base request URL by joining request types and ids
 * through the shared templates. The configuration and card stream URLs come straight from the
 * identity when it supplies them. Every method reads the current identity when it is called.
 */
using GlobalDataKeys;

/// <summary>
/// Class to manage server requests
/// </summary>
public class ServerRequestGenerator
{
    //Constructors ---------------------------------------------------------------------

    public ServerRequestGenerator()
    {
    }

    // Server Request Defaults ---------------------------------------------------------------------

    public string GetTargetRequestURL(string targetID)
    {
        // The result has the form base/target/vws_target/id/platform?mobile_app_id=app.
        string protocol = GetBaseRequest(IO.ServerRequests.RequestTypes.TARGET_GET, targetID);
        // A slash is added only when the string doesn't already end in one; an empty id leaves
        // base/target/vws_target/, so no second slash is added.
        protocol = (protocol.EndsWith("/") ? protocol : protocol + "/") + App.Main.Configuration.CoreIdentity.Platform;
        protocol = protocol + @"?mobile_app_id=" + ConfigurationManager.CurrentIdentity.AppID;
        return protocol;
    }

    public string GetTargetPostURL(string targetID)
    {
        // The URL carries no id, because PostTarget sends the id in the request body.
        string protocol = GetBaseRequest(IO.ServerRequests.RequestTypes.TARGET_POST);
        return protocol;
    }

    public string GetCardRequestURL(int cardID)
    {
        // With base B, card 7 gives B/card/7.
        return GetBaseRequest(IO.ServerRequests.RequestTypes.CARD, cardID.ToString());
    }

    public string GetCardStreamURL()
    {
        // Application-determined url
        if (!string.IsNullOrEmpty(ConfigurationManager.CurrentIdentity.CardStreamURL))
        {
            return ConfigurationManager.CurrentIdentity.CardStreamURL;
        }
        // Without an identity override the result is base/cards/mobile_app/appID.
        return GetBaseRequest(IO.ServerRequests.RequestTypes.CARD_STREAM, ConfigurationManager.CurrentIdentity.AppID.ToString());
    }

    public string GetConfigurationRequestURL()
    {
        // Application-determined url
        if (!string.IsNullOrEmpty(ConfigurationManager.CurrentIdentity.AppConfigURL))
        {
            return ConfigurationManager.CurrentIdentity.AppConfigURL;
        }
        // Without an identity override the result is base/configuration/appID.
        return GetBaseRequest(IO.ServerRequests.RequestTypes.CONFIGURATION, ConfigurationManager.CurrentIdentity.AppID.ToString());
    }

    // Request Getters ---------------------------------------------------------------------

    string GetBaseRequest(string requestType, string requestID)
    {
        // requestID is inserted as given, so an empty id leaves a trailing slash.
        string url = string.Format(IO.ServerRequests.Templates.SERVER_BASE_REQUEST_TEMPLATE, ConfigurationManager.CurrentIdentity.BaseRequestURL, requestType, requestID);
        return url;
    }

    string GetBaseRequest(string requestType)
    {
        string url = string.Format(IO.ServerRequests.Templates.SERVER_BASE_REQUEST_TEMPLATE_POST, ConfigurationManager.CurrentIdentity.BaseRequestURL, requestType);
        return url;
    }

    public string GetScreenshotURL(string id)
    {
        // The GET form for one screenshot by id; uploads use GetScreenshotUploadURL instead.
        return GetBaseRequest(IO.ServerRequests.RequestTypes.SCREENSHOT, id);
    }

    public string GetScreenshotUploadURL()
    {
        // A '/' is inserted between the base and screenshots.json only when the
        // base does not already end with one.
        string baseURL = ConfigurationManager.CurrentIdentity.BaseRequestURL;
        return (baseURL.EndsWith("/") ? baseURL : baseURL + "/") + IO.ServerRequests.RequestTypes.SCREENSHOT_UPLOAD;
    }
}
