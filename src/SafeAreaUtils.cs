/*
 * Returns a rectangle covering the whole screen in pixels, with its origin at the bottom-left
 * corner.
 */
using UnityEngine;

public class SafeAreaUtils 
{
    public static Rect Get() 
    {
        float x = 0;
        float y = 0;

        float width = Screen.width;
        float height = Screen.height;

        return new Rect(x, y, width, height);
    }

}
