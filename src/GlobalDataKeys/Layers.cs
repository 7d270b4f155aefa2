namespace GlobalDataKeys
{
	// Names of the layers the app renders on.
	public static class Layers
	{
		public static readonly string BACKGROUND_CAMERA_LAYER = "Background";
	}
}
