/*
 * Crops a UITexture horizontally to a fraction (the bias, 0 to 1) of a base UV rectangle, fading
 * it out as the bias nears zero. SetUVRect sets the base rectangle. With cullOutLeft the visible
 * part keeps the right edge; otherwise it keeps the left edge.
 */
using ExtensionMethods;
using UnityEngine;

namespace UI.Cards.Element.Header
{
    [RequireComponent(typeof(UITexture))]
    public class HorizontalCulledTexture : MonoBehaviour
    {
        private const float BIAS_VALUE_TO_BEGIN_FADE = 0.2f;
        private const float BIAS_VALUE_TO_BEGIN_FADE_MULTIPLIER = 5f;
        
        [SerializeField]
        private bool cullOutLeft;

        private UITexture uiTexture;
        
        /// <summary>
        /// Defaults to the whole texture until SetUVRect supplies a crop.
        /// </summary>
        private Rect uvRect = new Rect(0f, 0f, 1f, 1f);


        /// <summary>
        /// Only stores the rectangle; it takes effect on the next SetBias call.
        /// </summary>
        public void SetUVRect(Rect uvRect)
        {
            this.uvRect = uvRect;
        }


        public void SetBias(float bias)
        {
            Texture mainTexture = uiTexture.mainTexture;
            if (mainTexture == null)
            {
                // Without a texture the call changes nothing, so a bias set before a texture
                // arrives has no effect until SetBias is called again.
                return;
            }

            Rect newRect = uvRect;
            newRect.width *= bias;
            if (cullOutLeft)
            {
                // Example with base x 0, width 1 and bias 0.25: width becomes 0.25 and x becomes
                // 0.75, so the right quarter remains.
                newRect.x = 1f - newRect.width - uvRect.x;
            }

            uiTexture.uvRect = newRect;

            if (bias > BIAS_VALUE_TO_BEGIN_FADE)
            {
                uiTexture.alpha = 1f;
            }
            else
            {
                // Below 0.2 the alpha is 5 × bias: bias 0.1 gives 0.5, and bias 0 gives fully
                // transparent.
                uiTexture.alpha = Mathf.Lerp(0f, 1f, BIAS_VALUE_TO_BEGIN_FADE_MULTIPLIER * bias);
            }
        }


        private void Awake()
        {
            uiTexture = GetComponent<UITexture>();
            if (uiTexture == null)
            {
                Utilities.Log.Error("UI.Cards.Element.Header.CulledTexture: Awake: Could not access the UITexture.");
                enabled = false;
                return;
            }

            uiTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            // Starts fully cropped and transparent when a texture is already assigned.
            SetBias(0f);
        }
    }
}
