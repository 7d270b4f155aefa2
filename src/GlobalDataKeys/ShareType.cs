namespace GlobalDataKeys
{
	// Where content may be shared; combined as flags.
	[System.Flags]
	public enum ShareType
	{
		NONE = 0,
		FACEBOOK = 1 << 0,
		TWITTER = 1 << 1,
		PINTEREST = 1 << 2,
		EMAIL = 1 << 3,
		PRINT = 1 << 4,
		SAVEIMAGE = 1 << 5,
		ALL = FACEBOOK | TWITTER | PINTEREST | EMAIL | PRINT | SAVEIMAGE,
	}
}
