/*
 * Configures the CanvasScaler once at startup. The reference resolution is 1080x1920 stretched to
 * the screen's own aspect, keeping 1920 high on wider screens and 1080 wide on taller ones.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Canvas根据暂定的屏幕分辨率自适应
/// </summary>
public sealed class ScreenAdapterCanvas : MonoBehaviour
{
    void Start()
    {
        float width = Screen.width;
        float height = Screen.height;

        Vector2 pixelSize = new Vector2(1080, 1920);
        float standScreenRate = pixelSize.y / pixelSize.x;

        bool heightFixed = true;
        if ((height / width) > standScreenRate)
        {
            heightFixed = false;
        }

        // For screens no taller than the reference, the canvas matches on height: 1440x2160 gives
        // scale 1.125 and a reference of (1280, 1920).
        if (heightFixed)
        {
            float scale = height / pixelSize.y;
            pixelSize.x = width / scale;

            CanvasScaler scaler = GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = pixelSize;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.matchWidthOrHeight = 1;
        }
        else
        {
            // For taller screens it matches on width: 1125x2436 gives a reference of (1080,
            // 2338.56). Because the reference shares the screen's aspect, either match weight
            // yields the same scale factor.
            float scale = width / pixelSize.x;
            pixelSize.y = height / scale;

            CanvasScaler scaler = GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = pixelSize;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.matchWidthOrHeight = 0;
        }
    }
}
