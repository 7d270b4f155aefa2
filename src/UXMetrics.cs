/*
 * Works out a design-unit resolution for the camera it sits on. A positive fixedHeight wins over
 * fixedWidth, and with neither set, raw pixels are used. The two conversion factors are stored,
 * and the orthographic size is set to half the design height. Find reaches the camera that renders
 * an object's layer and adds this component there when it is missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UXMetrics : MonoBehaviour
{
    [SerializeField]
    int fixedWidth = 0;
    [SerializeField]
    int fixedHeight = 960;

    internal int height = 960;
    internal int width = 640;
    internal float du_from_screen = 1f;
    internal float screen_from_du = 1f;

    void Awake()
    {
        Vector2 screensize = new Vector2(Screen.width, Screen.height);
        if (fixedHeight > 0) {
            height = fixedHeight;
            // For example, with fixedHeight 960 on a 1920×1080 screen, du_from_screen = 960/1080 ≈
            // 0.889 and width = ceil(1920 × 0.889) = 1707.
            du_from_screen = height / screensize.y;
            screen_from_du = screensize.y / height;
            width = Mathf.CeilToInt(screensize.x * du_from_screen);
        } else if (fixedWidth > 0) {
            width = fixedWidth;
            du_from_screen = width / screensize.x;
            screen_from_du = screensize.x / width;
            height = Mathf.FloorToInt(screensize.y * du_from_screen);
        } else {
            width = (int)screensize.x;
            height = (int)screensize.y;
            du_from_screen = screen_from_du = 1f;
        }
        float os = height / 2f;
        // The orthographic size is half the visible height, so one world unit maps to one design
        // unit vertically.
        if (camera.orthographicSize != os) camera.orthographicSize = os;
    }

    public static UXMetrics Find(GameObject obj)
    {
        Camera cam = NGUITools.FindCameraForLayer(obj.layer);
        GameObject uiCameraObj = cam.gameObject;
        UXMetrics instance = uiCameraObj.GetComponent<UXMetrics>();
        if (instance == null)
        {
            Debug.LogWarning("UXMetrics script was missing on " + uiCameraObj.name + " for layer " + obj.layer);
            instance = uiCameraObj.AddComponent<UXMetrics>();
        }
        return instance;
    }

}
