namespace GlobalDataKeys
{
	// Localization keys of texts the app fills in itself.
	public static class MessageKeys
	{
		public static readonly string SHARE_SUBJECT = "shareSubject";
		public static readonly string SHARE_CONTENT = "shareContent";
	}
}
