using UnityEngine;

public class TargetImage : MonoBehaviour {
    public static Texture2D target;
    private ViewElement _element;

    void OnEnable() {
        // Use the existing element to bind for the call back rather than the parameter
        // since the param is the element that is currently loaded rather than the element
        // that the callback belongs to. Since we're loading the elements at the same time
        // we need to get the right callback instead.
        _element = GetComponent<ViewElement>();

        if(_element)
            _element.on_end_transition += SetTarget;
    }

    void OnDisable() {
        if(_element)
            _element.on_end_transition -= SetTarget;
    }

    void SetTarget() {
        // This reads the texture only after the element's transition ends, when the child
        // UITexture holds its final image.
        target = GetComponentInChildren<UITexture>().mainTexture as Texture2D;
    }
}
