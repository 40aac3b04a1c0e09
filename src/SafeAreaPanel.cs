/*
 * Re-anchors this RectTransform at startup: on screens at least twice as tall as wide it shrinks
 * to an inset band, otherwise it covers the screen, and Start then zeroes the offsets so the rect
 * matches its anchors exactly.
 */
using UnityEngine;

public class SafeAreaPanel : MonoBehaviour {

    private RectTransform target;

    [SerializeField]
    private bool xScreenLike;          // 是否是刘海屏幕
    [SerializeField]
    private const float xScreenRate = 2f; // 刘海屏最高宽高比

    void Awake () {
        target = GetComponent<RectTransform>();
        // Any Inspector value is overwritten here; with integer division, 2436/1125 gives 2, so
        // the flag is set exactly when height is at least twice the width.
        xScreenLike = Screen.height/Screen.width>=xScreenRate;
        ApplySafeArea ();
    }

    private void ApplySafeArea()
    {
        var area = SafeAreaUtils.Get();

        if(xScreenLike)
        {
            float Space = 132;
            float resolution = 1125;
            // The inset scales 132 with the screen width: at 1125x2436 it is 132 px, and the steps
            // below give anchorMin (0, 20/2436) and anchorMax (1, 2324/2436).
            Vector2 sizeOffset = new Vector2 (0, area.width * Space / resolution);
            Vector2 sizeDelta = new Vector2 (0, area.width * Space / resolution * 2);
            area.position = area.position + sizeOffset;
            area.size = area.size - sizeDelta;
        }

        var anchorOffset = area.position - Vector2.zero;//原本左下 0 设置后0 相对原0点锚点的偏移 
        var notchOffset = Vector2.zero;
        if(xScreenLike)
        {
            notchOffset.y = 20f;
        }

        area.position = Vector2.zero;
        var finalMin = area.position + notchOffset;
        var finalMax = area.position + area.size+ anchorOffset+notchOffset;
        
        finalMin.x /= Screen.width;
        finalMin.y /= Screen.height;
        finalMax.x /= Screen.width;
        finalMax.y /= Screen.height;
        target.anchorMin = finalMin;
        target.anchorMax = finalMax;
    }

    private void Start()
    {
        target.offsetMax = Vector2.zero;
        target.offsetMin = Vector2.zero;
    }


}
