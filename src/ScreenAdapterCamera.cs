/*
 * Sets the orthographic size from the 1080x1920 reference at 100 pixels per world unit. Screens no
 * taller than the reference keep its 1920 height, and taller screens keep its 1080 width.
 */
using UnityEngine;

/// <summary>
/// 屏幕自适应 设置摄像机orthographicSize
/// </summary>
public sealed class ScreenAdapterCamera : MonoBehaviour
{
    void Start()
    {
        //获取屏幕宽高，得到屏幕的宽高比
        float width = Screen.width;
        float height = Screen.height;

        Vector2 pixelSize = new Vector2(1080, 1920);
        float standScreenRate = pixelSize.y / pixelSize.x;

        bool heightFixed = true;
        if((height / width) > standScreenRate)
        {
            heightFixed = false;
        }

        if(heightFixed)
        {
            float scale = height / pixelSize.y;
            pixelSize.x = width / scale;
        }
        else
        {
            float scale = width / pixelSize.x;
            pixelSize.y = height / scale;
        }

        // At 1125x2436 the height becomes 2338.56, giving a size of 11.69.
        GetComponent<Camera>().orthographicSize = pixelSize.y / 100f / 2f;

    }

}
