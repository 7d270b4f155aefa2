// UXWidgetStyle (UXStyle.cs) is not partial, so the callers' OnValidate is given here.
public static class UXWidgetStyleExtensions
{
	// After a style's values change, every loaded UXWidget applies its style again, as
	// UXAppIconStyle.OnValidate does for the icons.
	public static void OnValidate(this UXWidgetStyle style)
	{
		UXWidget.ApplyAllStyles<UXWidget>();
	}
}
