// The device camera, with the app's own names for directions, focus modes and pixel formats.
public interface ICameraDevice
{
	bool Init(CameraDirection direction);

	bool DeInit();

	bool Start();

	bool SetFocusMode(CameraFocusMode focusMode);

	bool SetFlashlightEnabled(bool enable);

	bool SetFrameFormat(CameraPixelFormat pixelFormat, bool enable);

	Image GetImage(CameraPixelFormat pixelFormat);
}

public enum CameraDirection
{
	DEFAULT,
	BACK,
	FRONT,
}

public enum CameraFocusMode
{
	CONTINUOUS_AUTO,
	TRIGGER_AUTO,
}

public enum CameraPixelFormat
{
	RGBA8888,
	GRAYSCALE,
}
