/*
 * Holds shared string constants for file input and output: cache file and folder names, URL scheme
 * prefixes, server request path segments, screenshot upload form field names, URL format templates
 * and an error message.
 */
namespace GlobalDataKeys
{
    public static class IO
    {
        /// <summary>
        /// Passed as the error argument to a batch download's completion callback when the batch is
        /// cancelled.
        /// </summary>
        public static readonly string CANCELED = "CANCELED";

        public static class FileNames
        {
            /// <summary>
            /// Joined to the application cache path to locate the download manifest.
            /// </summary>
            public static readonly string JSON_MANIFEST_FILE_NAME = "manifest.json";
            public static readonly string JSON_APP_CONFIG_FILE_NAME = "appconfig.json";
            public static readonly string IDENTITY_JSON_FILE_NAME = "identity.json";
            public static readonly string JSON_LOCAL_TEXT_FILE_NAME = "localText.json";
            /// <summary>
            /// The screenshot is written and then read back under this name in the persistent data
            /// path before upload.
            /// </summary>
            public static readonly string TEMP_SCREENSHOT_FILE_NAME = "temp.png";
        }

        public static class DirectoryNames
        {
            public static readonly string FILE_CACHE_DIRECTORY = "downloads";
        }

        public static class Protocols
        {
            public static readonly string HTTP = "http://";
            public static readonly string HTTPS = "https://";
            /// <summary>
            /// Prefixed to a local file path to form the URL that a local load returns.
            /// </summary>
            public static readonly string FILE = "file://";
            public static readonly string JAR = "jar:";
        }

        /// <summary>
        /// Strings denoting the request types that are in the url
        /// </summary>
        public static class ServerRequests
        {
            public static class RequestTypes
            {
                public static readonly string SCREENSHOT = "screenshots";
                /// <summary>
                /// Joined to the base URL with a '/' rather than by a template.
                /// </summary>
                public static readonly string SCREENSHOT_UPLOAD = "screenshots.json";
                public static readonly string CONFIGURATION = "configuration";
                /// <summary>
                /// Used for GET requests; the target id and then the platform are appended after
                /// it.
                /// </summary>
                public static readonly string TARGET_GET = "target/vws_target";
                public static readonly string TARGET_POST = "target";
                public static readonly string CARD = "card";
                public static readonly string CARD_STREAM = "cards/mobile_app";
            }

            public static class UploadFields
            {
                public static class Screenshots
                {
                    public static readonly string APP_ID = @"screenshot[app_id]";
                    public static readonly string CONTENT_ID = "screenshot[content_id]";
                    public static readonly string EXPERIENCE_ID = "screenshot[experience_id]";
                    /// <summary>
                    /// Form field that carries the screenshot file; the other three fields carry
                    /// the ids.
                    /// </summary>
                    public static readonly string FILE = "screenshot[file]";
                }
            }

            public static class Templates
            {
                /// <summary>
                /// {0} is the base request URL, {1} the request type and {2} the id; base B, card
                /// and 7 give B/card/7.
                /// </summary>
                public static readonly string SERVER_BASE_REQUEST_TEMPLATE = "{0}/{1}/{2}";
                /// <summary>
                /// Used for requests without an id, such as the target POST, where the id goes in
                /// the body instead.
                /// </summary>
                public static readonly string SERVER_BASE_REQUEST_TEMPLATE_POST = "{0}/{1}";
            }
        }

        public static class Errors
        {
            public const string CONTENT_LENGTH_MISMATCH = "Content length mismatch! File download aborted early?";
        }
    }
}
