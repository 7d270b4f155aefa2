namespace GlobalDataKeys
{
	// Log priorities; the values are Android's log priorities, as the native logger takes them.
	public enum LogLevel
	{
		VERBOSE = 2,
		DEBUG = 3,
		WARNING = 5,
		ERROR = 6,
	}
}
