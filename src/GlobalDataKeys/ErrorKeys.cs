/*
 * Gives each kind of hard error one fixed string id, so the code that raises an error and the code
 * that handles it match on a shared value.
 */
namespace GlobalDataKeys
{
	// Kinds of hard errors, passed to ErrorSystem.RaiseHardError.
	public static class ErrorKeys
	{
		/// <summary>
		/// These are static readonly rather than const, so callers read the value at run time.
		/// </summary>
		public static readonly string INTERNAL_ERROR = "internalError";
		public static readonly string NO_CONNECTIVITY_ERROR = "noConnectivityError";
		public static readonly string LOCAL_CONTENT_ERROR = "localContentError";
		public static readonly string DOWNLOAD_ERROR = "downloadError";
		public static readonly string BUNDLE_ERROR = "bundleError";
		public static readonly string UPLOAD_ERROR = "uploadError";
		public static readonly string DATETIME_ERROR = "dateTimeError";
		public static readonly string CLOUD_CONTENT_ERROR = "cloudContentError";
	}
}
