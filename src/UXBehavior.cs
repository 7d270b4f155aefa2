/*
 * A generic base pairs a ScriptableObject style asset with a sibling component of type Tbehavior
 * and copies the style's values onto it, and each subclass supplies OnApplyStyle for its own
 * component type. ApplyStyle runs from Awake, which also happens in edit mode because of
 * ExecuteInEditMode, from the "Apply" context menu, or for every loaded instance of a subtype
 * through ApplyAllStyles. When no style is assigned, it logs the object's hierarchy path and
 * leaves the component untouched. The behavior property looks up the component once and reuses the
 * result.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class UXBehaviour<Tstyle, Tbehavior> : MonoBehaviour
    where Tstyle : UXStyle
    where Tbehavior : MonoBehaviour
{
    public Tstyle style;

    public static void ApplyAllStyles<T>()
        where T : UXBehaviour<Tstyle, Tbehavior>
    {
        // FindObjectsOfTypeAll also returns objects that are not in an open scene, so hidden or
        // internal ones are filtered out below.
        foreach (T behaviorObject in Resources.FindObjectsOfTypeAll<T>())
        {
            GameObject go = behaviorObject.gameObject;
            // The flags are compared by equality, so only objects whose flags are exactly one of
            // these two values are skipped.
            if (go.hideFlags == HideFlags.NotEditable || go.hideFlags == HideFlags.HideAndDontSave)
                continue;

            behaviorObject.ApplyStyle();
        }
    }

    Tbehavior internalBehavior = null;
    public Tbehavior behavior {
        get {
            // Unity's overloaded comparison treats a destroyed component as null, so the lookup
            // runs again after the cached component is destroyed.
            if (internalBehavior != null)
                return internalBehavior;

            return internalBehavior = GetComponent<Tbehavior>();
        }
    }

    [ContextMenu("Apply")]
    public void ApplyStyle() {
        // Unity's implicit bool conversion is false both for an unassigned style and for a
        // destroyed asset.
        if (!style)
        {
            var path = name;
            // Each ancestor is prepended to the path, so a "Title" under "Panel" under "UI" is
            // reported as "UI/Panel/Title".
            for (var parent = transform.parent; parent != null; parent = parent.parent)
            {
                path = string.Format("{0}/{1}", parent.name, path);
            }
            Debug.LogError(string.Format("UXBehavior: ApplyStyle: Missing style for \"{0}\" of type \"{1}\".", path, GetType().ToString()), this);
            return;
        }

        OnApplyStyle();
        MarkAsChanged();
    }

    protected abstract void OnApplyStyle();

    void Awake()
    {
        ApplyStyle();
    }

    void MarkAsChanged()
    {
        // Actually nothing to mark as changed, in this case.
    }
}

[RequireComponent(typeof(UIButton))]
[ExecuteInEditMode]
public class UXButton : UXBehaviour<UXButtonStyle, UIButton>
{
    protected override void OnApplyStyle()
    {
        // The widget on the tween target gets the resting color right away, so it matches the
        // style before any hover or press happens.
        if (behavior.tweenTarget != null)
        {
            UIWidget widget = behavior.tweenTarget.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.color = style.normal;
                widget.MarkAsChanged();
            }
        }

        // UXButtonStyle extends UXButtonColorStyle, which gives this class the shared color fields
        // plus disabled.
        behavior.hover = style.hover;
        behavior.pressed = style.pressed;
        behavior.duration = style.duration;
        behavior.disabledColor = style.disabled;
    }
}

[ExecuteInEditMode][RequireComponent(typeof(UIButtonColor))]
public class UXButtonColor : UXBehaviour<UXButtonColorStyle, UIButtonColor>
{
    protected override void OnApplyStyle() 
    {
        // Unlike UXButton, the tween target's color is set only outside play mode.
        if (!Application.isPlaying && behavior.tweenTarget)
        {
            UIWidget widget = behavior.tweenTarget.GetComponent<UIWidget>();
            if (widget)
            {
                widget.color = style.normal;
                widget.MarkAsChanged();
            }
        }

        behavior.hover = style.hover;
        behavior.pressed = style.pressed;
        behavior.duration = style.duration;
    }
}

[ExecuteInEditMode][RequireComponent(typeof(UILabel))]
public class UXFont : UXBehaviour<UXFontStyle, UILabel>
{
    protected override void OnApplyStyle() { behavior.ambigiousFont = style.font; }
}

[ExecuteInEditMode][RequireComponent(typeof(UILabel))]
public class UXLabel : UXBehaviour<UXLabelStyle, UILabel>
{
    protected override void OnApplyStyle()
    {
        behavior.color = style.color;
        behavior.fontSize = style.size;
        behavior.keepCrispWhenShrunk = style.keepCrisp;
        // The cast truncates toward zero, so a spacing of (2.7, -1.5) becomes 2 and -1.
        behavior.spacingX = (int)style.spacing.x;
        behavior.spacingY = (int)style.spacing.y;
        behavior.supportEncoding = style.encoding;
        behavior.applyGradient = style.gradient;
        behavior.effectStyle = style.effect;
        behavior.gradientTop = style.gradientTop;
        behavior.gradientBottom = style.gradientBottom;
        behavior.effectColor = style.effectColor;
        behavior.effectDistance = style.effectDistance;
    }
}

[ExecuteInEditMode][RequireComponent(typeof(UIPanel))]
public class UXPanelClip : UXBehaviour<UXPanelClipStyle, UIPanel>
{
    protected override void OnApplyStyle()
    {
        behavior.clipping = style.clipping;
    }
}

[ExecuteInEditMode][RequireComponent(typeof(UIRect))]
public class UXRect : UXBehaviour<UXRectStyle, UIRect>
{
    protected override void OnApplyStyle() {
        behavior.leftAnchor = style.leftAnchor;
        behavior.rightAnchor = style.rightAnchor;
        behavior.bottomAnchor = style.bottomAnchor;
        behavior.topAnchor = style.topAnchor;
    }
}

[ExecuteInEditMode][RequireComponent(typeof(UIWidget))]
public class UXWidget : UXBehaviour<UXWidgetStyle, UIWidget>
{
    protected override void OnApplyStyle() {
        behavior.color = style.color;
        behavior.MarkAsChanged();
    }
}
