/*
 * Shows one sprite per page in a UITable and lights the current page's sprite. Prepare rebuilds
 * the sprites and repositions the table, whose reposition callback shifts the row left. SetPage
 * only swaps sprite names, so Prepare must run first.
 */
using UnityEngine;

class PageIndicator : MonoBehaviour
{
    public UIAtlas atlas;

    public string on_sprite = "pageball_on";
    public string off_sprite = "pageball_off";

    Transform cachedTransform;
    UITable table;
    UISprite[] indicators;

    int currentPage = 0;

    public void Prepare(int pageRequested, int size)
    {
        // Attach runs lazily so the table callback is set before the first Reposition.
        if (cachedTransform == null)
            Attach();

        var panel = cachedTransform.FindInParents<UIPanel>();
    
        currentPage = pageRequested;

        // Clean previous icons
        for (int i = 0, imax = cachedTransform.childCount; i < imax; ++i)
        {
            GameObject go = cachedTransform.GetChild(i).gameObject;
            go.name = string.Empty;
            Destroy(go.gameObject);
        }

        // Create new icons
        indicators = new UISprite[size];

        for (int i = 0; i < size; ++i)
        {
            // The sprite at pageRequested gets on_sprite; all others get off_sprite.
            UISprite sprite = NGUITools.AddSprite(gameObject, atlas, currentPage == i ? on_sprite : off_sprite);
            // Two-digit index in the name, e.g. 3 gives "03 - Indicator".
            sprite.gameObject.name = string.Format("{0:00} - Indicator", i);

            var trans = sprite.cachedTransform;
            trans.parent = cachedTransform;
            trans.MakeLocalIdentity();

            sprite.MakePixelPerfect();

            indicators[i] = sprite;
            sprite.ParentHasChanged();

            panel.AddWidget(sprite);
            sprite.SetDirty();
        }

        // Reposition the table we're attached to
        table.Reposition();
    }

    public void SetPage (int newPage)
    {
        currentPage = newPage;
        Apply();
    }
    
    void Attach()
    {            
        cachedTransform = transform;
        table = GetComponent<UITable>();
        table.onReposition = OnTableReposition;
    }

    void OnTableReposition()
    {
        Vector3 localPos = cachedTransform.localPosition;

        // Moves the row left by its half-width plus padding, scaled: extents.x 40, padding.x 5 and
        // scale 1 give x = -45.
        localPos.x = (-NGUIMath.CalculateRelativeWidgetBounds(cachedTransform).extents.x - table.padding.x) * cachedTransform.localScale.x;
        cachedTransform.localPosition = localPos;
    }

    void Apply()
    {
        // Update the indicators
        for (int i = 0, imax = indicators.Length; i < imax; ++i)
            indicators[i].spriteName = i == currentPage ? on_sprite : off_sprite;
    }
}
