/// <summary>
/// Central table of the string names used for analytics events and their parameters, grouped by
/// category. Each category other than Core nests a Log class for event names and a Parameters class
/// for parameter keys, and Core holds only parameters. Several keys repeat across categories with
/// identical text, such as "duration", "project_id" and "target_id", so events from different
/// categories carry the same parameter names. The values are static readonly fields rather than
/// constants, so they are read at run time.
/// </summary>
public static class AnalyticsKeys
{
    #region Event Parameters

    /// <summary>
    /// Key under which MixpanelImplementation adds its token to every event's data before sending.
    /// </summary>
    public static readonly string TOKEN = "token";
    public static readonly string EVENT_NAME = "event_name";
    /// <summary>
    /// Unlike the other keys, this value has a space and capitals, so it reads as a label rather
    /// than a lowercase snake_case key.
    /// </summary>
    public static readonly string UI_ROOT = "Element Root";

    #endregion

    #region Event Categories

    /// <summary>
    /// Parameter keys only, with no event names: environment, timing, app identity, versions,
    /// session, device and location.
    /// </summary>
    public static class Core
    {
        #region Event Parameters

        public static readonly string ENVIRONMENT = "environment";
        public static readonly string EVENT_TIME = "event_time";
        /// <summary>
        /// The app id, brand, core version and app version keys share one prefix in their text.
        /// </summary>
        public static readonly string GALDARIX_APP_ID = "galdarix_app_id";
        public static readonly string GALDARIX_APP_BRAND = "galdarix_app_brand";
        public static readonly string GALDARIX_CORE_VERSION = "galdarix_core_version";
        public static readonly string GALDARIX_APP_VERSION = "galdarix_app_version";
        public static readonly string ANALYTICS_VERSION = "analytics_version";
        public static readonly string TIME_ZONE = "time_zone";
        /// <summary>
        /// distinct_id, session_counter and session_id are separate keys, so a session carries both
        /// a count and an id.
        /// </summary>
        public static readonly string DISTINCT_ID = "distinct_id";
        public static readonly string SESSION_COUNTER = "session_counter";
        public static readonly string SESSION_ID = "session_id";
        public static readonly string DEVICE_TYPE = "device_type";
        /// <summary>
        /// Same text as App.Parameters.DEVICE_OS_VERSION, so both constants name one parameter.
        /// </summary>
        public static readonly string DEVICE_OS_VERSION = "device_os_version";

        /// <summary>
        /// Latitude and longitude are separate keys, so a location takes two entries in an event's
        /// data.
        /// </summary>
        public static readonly string LATITUDE = "latitude";

        public static readonly string LONGITUDE = "longitude";
        public static readonly string IP_ADDRESS = "ip_address";

        #endregion
    }

    /// <summary>
    /// App-level events such as install, upgrade, session start and end, media playback, link
    /// visits, shares, menu presses and favorites.
    /// </summary>
    public static class App
    {
        #region Events

        public static class Log
        {
            public static readonly string INSTALLED = "app_installed";
            public static readonly string UPGRADED = "app_upgraded";
            public static readonly string SESSION_STARTED = "session_started";
            public static readonly string SESSION_ENDED = "session_ended";
            /// <summary>
            /// Same text as Video.Log.PLAYED, and AUDIO_PLAYED matches Audio.Log.PLAYED, so either
            /// constant names the same event.
            /// </summary>
            public static readonly string VIDEO_PLAYED = "video_played";
            public static readonly string AUDIO_PLAYED = "audio_played";
            public static readonly string URL_VISITED = "url_visited";
            public static readonly string SHARE_EVENT = "share";
            public static readonly string MENU_BUTTON_PRESSED = "menu_button_pressed";
            public static readonly string FAVORITE = "favorite";
        }

        #endregion

        #region Event Parameters

        /// <summary>
        /// Declared as a non-static class, unlike its siblings, but it holds only static fields, so
        /// it is used the same way through the type name.
        /// </summary>
        public class Parameters
        {
            public static readonly string DEVICE_MODEL = "device_model";
            public static readonly string DEVICE_OS_VERSION = "device_os_version";
            public static readonly string RESOLUTION = "resolution";
            public static readonly string CARRIER_NAME = "carrier_name";
            public static readonly string LANGUAGE = "language";
            public static readonly string ADVERTISER_ID = "advertiser_id";
            public static readonly string VENDOR_ID = "vendor_id";
            public static readonly string PROCESSOR_TYPE = "processor_type";
            public static readonly string SYSTEM_MEMORY_SIZE = "system_memory_size";
            public static readonly string GRAPHICS_DEVICE_NAME = "graphics_device_name";
            /// <summary>
            /// OLD_VERSION and NEW_VERSION use camelCase text, unlike the surrounding snake_case
            /// keys, so receivers must match that exact spelling.
            /// </summary>
            public static readonly string OLD_VERSION = "oldVersion";
            public static readonly string NEW_VERSION = "newVersion";
            public static readonly string NETWORK = "network";
            public static readonly string DURATION = "duration";
            public static readonly string OUTSIDE_ACTIVITY_COUNTER = "outside_activity_counter"; //outside_activity_counter
            public static readonly string OUTSIDE_ACTIVITY_TYPE = "outside_activity_type";
            public static readonly string OUTSIDE_ACTIVITY_NAME = "outside_activity_name"; //outside_activity_name
            public static readonly string URL = "url";
            public static readonly string CONTENT_ID = "content_id";
            /// <summary>
            /// Same text as Experience.Parameters.COUNTER.
            /// </summary>
            public static readonly string USER_EXPERIENCE_COUNTER = "user_experience_counter";
            public static readonly string EXPERIENCE_ID = "experience_id";
            public static readonly string TARGET_ID = "target_id";
            /// <summary>
            /// PROJECT_ID, PROJECT_FOLDER and CONTENT_ID repeat with identical text in the Target
            /// and Experience parameters.
            /// </summary>
            public static readonly string PROJECT_ID = "project_id";
            public static readonly string PROJECT_FOLDER = "project_folder";

            public static readonly string REASON_ENDED = "reason_ended";

            /// <summary>
            /// Five share-related keys grouped together; the event name itself is
            /// App.Log.SHARE_EVENT.
            /// </summary>
            public static readonly string SHARE_COUNTER = "share_counter";
            public static readonly string SHARE_TYPE = "share_type";
            public static readonly string CARD_ID = "card_id";
            public static readonly string CARD_URL = "card_url";
            public static readonly string SHARE_SERVICE = "share_service";

            public static readonly string BUTTON_TYPE = "button_type";
            public static readonly string BUTTON_NAME = "button_name";
            public static readonly string EVENT_TYPE = "type";
            public static readonly string TYPE_APP = "app";
            public static readonly string TYPE_EXPERIENCE = "experience";
            public static readonly string CARD_TYPE = "card_type";

            //Video
            public static readonly string VIDEO_TYPE = "video_type";
            /// <summary>
            /// Under the Video heading, parameter keys such as video_type and video_service sit
            /// beside plain words such as "fullscreen", "4D" and service names.
            /// </summary>
            public static readonly string VIDEO_FULLSCREEN = "fullscreen";
            public static readonly string VIDEO_4D = "4D";
            public static readonly string VIDEO_SERVICE = "video_service";
            public static readonly string VIDEO_SERVICE_YOUTUBE = "youtube";
            public static readonly string VIDEO_SERVICE_VIMEO = "vimeo";
            public static readonly string VIDEO_SERVICE_STUDIO = "4dstudio";
        }

        #endregion
    }

    /// <summary>
    /// Target events for acquiring and losing a target and for a new chapter, plus parameters
    /// shared with other categories.
    /// </summary>
    public static class Target
    {
        #region Events

        public static class Log
        {
            public static readonly string ACQUIRED = "target_acquired";
            public static readonly string LOST = "target_lost";
            public static readonly string NEW_CHAPTER = "new_chapter";
        }

        #endregion

        #region Parameters

        public static class Parameters
        {
            public static readonly string ACQUISITION_COUNTER = "target_acquisition_counter";
            /// <summary>
            /// ID has the same text as App.Parameters.TARGET_ID and
            /// Experience.Parameters.TARGET_ID.
            /// </summary>
            public static readonly string ID = "target_id";
            public static readonly string PROJECT_ID = "project_id";
            public static readonly string PROJECT_FOLDER = "project_folder";
            public static readonly string CONTENT_ID = "content_id";
            /// <summary>
            /// The text "duration" also appears in the App, Experience, Video and Audio parameters.
            /// </summary>
            public static readonly string DURATION = "duration";
        }

        #endregion
    }

    /// <summary>
    /// Experience lifecycle events: instantiated, started and ended.
    /// </summary>
    public static class Experience
    {
        #region Events

        public static class Log
        {
            public static readonly string INSTANTIATION = "experience_instantiated";
            public static readonly string STARTED = "experience_started";
            public static readonly string ENDED = "experience_ended";
        }

        #endregion

        #region Parameters

        public static class Parameters
        {
            public static readonly string COUNTER = "user_experience_counter";
            public static readonly string ID = "experience_id";
            public static readonly string TYPE = "experience_type";
            public static readonly string NAME = "experience_name";
            /// <summary>
            /// Unlike App.Parameters.URL, whose text is "url", this key is "experience_url".
            /// </summary>
            public static readonly string URL = "experience_url";
            public static readonly string TARGET_ID = "target_id";
            public static readonly string PROJECT_ID = "project_id";
            public static readonly string PROJECT_FOLDER = "project_folder";
            public static readonly string CONTENT_ID = "content_id";
            public static readonly string INITIATING_CHAPTER = "initiating_chapter";
            public static readonly string DESTINATION_CHAPTER = "destination_chapter";

            /// <summary>
            /// Same text as App.Parameters.REASON_ENDED.
            /// </summary>
            public static readonly string REASON_ENDED = "reason_ended";

            public static readonly string DURATION = "duration";
            public static readonly string SHARE_TITLE = "share_title";
            public static readonly string BUNDLE_NAME = "bundle_name";
        }

        #endregion
    }

    /// <summary>
    /// Video and Audio define identical parameter sets and differ only in the event name text.
    /// </summary>
    public static class Video
    {
        #region Events

        public static class Log
        {
            public static readonly string PLAYED = "video_played";
        }

        #endregion


        #region Parameters

        public static class Parameters
        {
            public static readonly string AUTO_PLAY = "auto_play";
            public static readonly string REASON_STOPPED = "reason_stopped";
            public static readonly string PAUSE_COUNT = "pause_count";
            public static readonly string TARGET_LOSS_COUNT = "target_loss_count";
            public static readonly string PERCENT_PLAYED = "percent_played";
            public static readonly string DURATION = "duration";
        }

        #endregion
    }

    public static class Audio
    {
        #region Events

        public static class Log
        {
            public static readonly string PLAYED = "audio_played";
        }

        #endregion

        #region Parameters

        public static class Parameters
        {
            public static readonly string AUTO_PLAY = "auto_play";
            public static readonly string REASON_STOPPED = "reason_stopped";
            public static readonly string PAUSE_COUNT = "pause_count";
            public static readonly string TARGET_LOSS_COUNT = "target_loss_count";
            public static readonly string PERCENT_PLAYED = "percent_played";
            public static readonly string DURATION = "duration";
        }

        #endregion
    }

    /// <summary>
    /// Error event keys for a code and a name, the two fields AnalyticsDefaultErrorParameters
    /// carries.
    /// </summary>
    public static class Error
    {
        #region Events

        public static class Log
        {
            public static readonly string ERROR = "error";
        }

        #endregion

        #region Parameters

        public static class Parameters
        {
            public static readonly string CODE = "error_code";
            public static readonly string NAME = "error_name";
        }

        #endregion
    }

    /// <summary>
    /// Debug identify event plus device and special-event label keys.
    /// </summary>
    public static class Debug
    {
        #region Events

        public static class Log
        {
            public static readonly string DEBUG_IDENTIFY = "debug_identify";
        }

        #endregion

        #region Parameters

        public static class Parameters
        {
            public static readonly string DEVICE_NAME = "device_name";
            /// <summary>
            /// The key text is "device_department", while the constant name is shortened to
            /// DEVICE_DEPT.
            /// </summary>
            public static readonly string DEVICE_DEPT = "device_department";
            public static readonly string DEVICE_CATEGORY = "device_category";
            public static readonly string SPECIAL_EVENT_NAME = "special_event_name";
        }

        #endregion
    }

    #endregion
}
