// A native web view laid over the app. Positions and sizes are fractions of the screen, or
// pixels in the *Pixels methods.
public interface INativeWebView
{
	void SetPosition(float x, float y, bool animated = false, float animationDuration = 1.0f);

	void SetPositionPixels(int x, int y, bool animated = false, float animationTime = 1.0f);

	void SetSize(float width, float height, bool animated = false, float animationDuration = 1.0f);

	void SetSizePixels(int width, int height, bool animated = false, float animationTime = 1.0f);

	void SetURL(string URL);

	void SetAllowZooming(bool allow);

	void SetAllowScrolling(bool allow);

	// Saves what the view shows and returns the image's path.
	string Capture(string path = null);

	void Show();

	void Hide();

	void Destroy();
}
