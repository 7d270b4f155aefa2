/*
 * Style assets for the UX components. Each concrete style holds the values for one component and
 * names that component's type through UXType. UXButtonStyle extends UXButtonColorStyle by adding a
 * disabled color, and UXLabelStyle extends UXWidgetStyle, so labels inherit its color field.
 * UXWidgetStyleGroup collects widget styles in an array and a dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region UXStyle
[Serializable]
public abstract class UXStyle : ScriptableObject
{
	/// <summary>
	/// Names the UX component type that consumes this style.
	/// </summary>
	public abstract Type UXType { get; }
}

[Serializable]
public abstract class UXWidgetContainerStyle : UXStyle
{
}

[Serializable]
public class UXButtonColorStyle : UXWidgetContainerStyle
{
	/// <summary>
	/// By default the normal color is a half-transparent gray, and hover and pressed use the same
	/// gray fully opaque.
	/// </summary>
	public Color normal = new Color(0.238f, 0.238f, 0.238f, 0.5f);
	public Color hover = new Color(0.238f, 0.238f, 0.238f, 1f);
	public Color pressed = new Color(0.238f, 0.238f, 0.238f, 1f);
	public float duration = 0.2f;
	public override Type UXType { get { return typeof(UXButtonColor); } }
}

[Serializable]
public class UXButtonStyle : UXButtonColorStyle
{
	public Color disabled = new Color(0, 0, 0, 0);
	public override Type UXType { get { return typeof(UXButton); } }
}

[Serializable]
public class UXFontStyle : UXStyle
{
	public UnityEngine.Font font;
	public override Type UXType { get { return typeof(UXFont); } }
}

[Serializable]
public class UXLabelStyle : UXWidgetStyle
{
	public int size = 16;
	public UILabel.Crispness keepCrisp = UILabel.Crispness.OnDesktop;
	public Vector2 spacing = Vector2.zero;
	public bool encoding = false;
	public bool gradient = false;
	public UILabel.Effect effect = UILabel.Effect.None;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public override Type UXType { get { return typeof(UXLabel); } }
}

[Serializable]
public class UXPanelClipStyle : UXStyle
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public  override Type UXType { get { return typeof(UXPanelClip); } }
}

[Serializable]
public class UXRectStyle : UXStyle
{
	public UIRect.AnchorPoint leftAnchor = new UIRect.AnchorPoint();
	/// <summary>
	/// Right and top are anchored at relative position 1, while left and bottom use the
	/// parameterless constructor.
	/// </summary>
	public UIRect.AnchorPoint rightAnchor = new UIRect.AnchorPoint(1);
	public UIRect.AnchorPoint bottomAnchor = new UIRect.AnchorPoint();
	public UIRect.AnchorPoint topAnchor = new UIRect.AnchorPoint(1);
	public override Type UXType { get { return typeof(UXRect); } }
}

[Serializable]
public class UXWidgetStyle : UXStyle
{
	public Color color = Color.white;
	public override Type UXType { get { return typeof(UXWidget); } }
}
#endregion

[Serializable]
public class UXWidgetStyleGroup : ScriptableObject
{
	public UXWidgetStyle[] styles = new UXWidgetStyle[0];
	/// <summary>
	/// Unity does not serialize Dictionary fields, so only the styles array is saved with the
	/// asset.
	/// </summary>
	public Dictionary<string, UXWidgetStyle> s = new Dictionary<string, UXWidgetStyle>();
}
