/*
 * Maps integer color codes to fixed Color32 palettes and builds Unity rich-text color tags. Codes
 * below 100 index a text palette, codes from 100 to 199 index a button palette where the tens
 * digit picks a pair and the units digit picks within it, and quality levels index a separate
 * palette that also has hex-string twins. The rich-text helpers wrap a string in color tags, using
 * ColorUtility to turn colors into RRGGBBAA hex.
 */
using UnityEngine;

/// <summary>
/// 文本颜色帮助类
/// </summary>
public static class TextColorHelper
{
    private static Color32 Color0 = new Color32(255, 255, 255, 255);
    private static Color32 Color1 = new Color32(255, 255, 255, 255);
    private static Color32 Color2 = new Color32(150, 150, 150, 255);
    private static Color32 Color3 = new Color32(255, 243, 203, 255);
    private static Color32 Color4 = new Color32(251, 214, 155, 255);
    private static Color32 Color5 = new Color32(255, 185, 107, 255);
    private static Color32 Color6 = new Color32(198, 214, 249, 255);
    private static Color32 Color7 = new Color32(106, 213, 248, 255);
    private static Color32 Color8 = new Color32(59, 174, 255, 255);
    private static Color32 Color9 = new Color32(69, 255, 248, 255);
    private static Color32 Color10 = new Color32(156, 243, 63, 255);
    private static Color32 Color11 = new Color32(254, 47, 47, 255);
    private static Color32 Color12 = new Color32(242, 64, 244, 255);
    private static Color32 Color13 = new Color32(65, 34, 02, 255);
    private static Color32 Color14 = new Color32(0, 0, 0, 255);
    private static Color32 Color15 = new Color32(19, 55, 23, 255);
    private static Color32 Color16 = new Color32(2, 36, 65, 255);
    private static Color32 Color17 = new Color32(107, 107, 107, 255);
    private static Color32 Color18 = new Color32(134, 139, 182, 255);
    private static Color32 Color19 = new Color32(48, 38, 58, 255);
    private static Color32 Color20 = new Color32(224, 179, 99, 255);
    private static Color32 Color21 = new Color32(98, 81, 50, 255);
    private static Color32 Color22 = new Color32(255, 215, 0, 255);
    /// <summary>
    /// Positions match the number in each field name, so text codes 0 to 22 are valid; Color0 and
    /// Color1 hold the same white.
    /// </summary>
    private static Color32[] colorList = { Color0, Color1, Color2, Color3, Color4, Color5, Color6, Color7, Color8, Color9, Color10, Color11, Color12, Color13, Color14, Color15, Color16, Color17, Color18, Color19, Color20, Color21, Color22 };
    private static Color32 Color100 = new Color32(255, 255, 255, 255);
    private static Color32 Color110 = new Color32(255, 255, 255, 255);
    private static Color32 Color111 = new Color32(136, 135, 137, 255);
    private static Color32 Color120 = new Color32(255, 255, 255, 255);
    private static Color32 Color121 = new Color32(134, 139, 182, 255);
    private static Color32 Color130 = new Color32(255, 234, 193, 255);
    private static Color32 Color131 = new Color32(158, 161, 197, 255);
    private static Color32 Color140 = new Color32(65, 34, 2, 255);
    private static Color32 Color141 = new Color32(65, 34, 2, 255);
    private static Color32 Color150 = new Color32(255, 251, 238, 255);
    private static Color32 Color151 = new Color32(233, 210, 158, 255);
    private static Color32 Color160 = new Color32(65, 34, 2, 255);
    private static Color32 Color161 = new Color32(65, 34, 2, 255);
    /// <summary>
    /// Color100 comes first, then the pair x0, x1 for each tens digit from 1 to 6, so code 1k0 sits
    /// at position 2k-1 and code 1k1 at position 2k.
    /// </summary>
    private static Color32[] buttonColorList = { Color100, Color110, Color111, Color120, Color121, Color130, Color131, Color140, Color141, Color150, Color151, Color160, Color161 };

    private static Color32 q0 = new Color32(255, 255, 255, 255);
    private static Color32 q1 = new Color32(255, 255, 255, 255);
    private static Color32 q2 = new Color32(156, 243, 63, 255);
    private static Color32 q3 = new Color32(59, 174, 255, 255);
    private static Color32 q4 = new Color32(242, 64, 244, 255);
    private static Color32 q5 = new Color32(255, 243, 203, 255);
    private static Color32 q6 = new Color32(254, 47, 47, 255);
    private static Color32[] qualityColorList = { q0, q1, q2, q3, q4, q5, q6 };

    /// <summary>
    /// 获取颜色
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static Color32 GetColorByIndex(int index)
    {
        // Integer division picks the palette by the hundreds digit: 0 to 99 uses the text palette,
        // 100 to 199 the button palette, and any other code, or one past the end of its palette,
        // falls back to colorList[0].
        int textColorTargetId = index / 100;
        if (textColorTargetId == 0) // 作普通文本
        {
            if (index < colorList.Length)
            {
                return colorList[index];
            }
        }
        else if (textColorTargetId == 1)// 作按钮文本
        {
            // Worked through: 120 gives buttonIndex 20, tens 2, doubled 4, and being even drops to
            // 3, which is Color120; 121 stays at 4, Color121; 100 stays at 0 because the decrement
            // needs a positive value. A code like 105 maps by tens only, to position 0, and 198
            // lands on 17, past the end, so it falls back.
            int buttonIndex = index - 100;
            int buttonTextTargetId = buttonIndex / 10;
            buttonTextTargetId = buttonTextTargetId * 2;
            if (index % 2 == 0 && buttonTextTargetId > 0)
                buttonTextTargetId = buttonTextTargetId - 1;
            if (buttonTextTargetId < buttonColorList.Length)
            {
                return buttonColorList[buttonTextTargetId];
            }
        }
        return colorList[0];
    }

    /// <summary>
    /// 获取品质颜色
    /// </summary>
    /// <param name="quality"></param>
    /// <returns></returns>
    public static Color32 GetColorByQuality(int quality)
    {
        // No bounds check: quality must be 0 to 6, or the array access throws.
        return qualityColorList[quality];
    }

    /// <summary>
    /// 获取品质颜色
    /// </summary>
    /// <param name="quality"></param>
    /// <returns></returns>
    public static string GetColorStringByQuality(int quality)
    {
        return qualityColor[quality];
    }
    //品质颜色
    private static string[] qualityColor = { "ffffffFF", "ffffffFF", "9cf33fFF", "3baeffFF", "f240f4FF", "fff3cbFF", "fe2f2fFF" };


    /// <summary>
    /// 获取指定文本的颜色目标字符串
    /// </summary>
    /// <param name="index"></param>
    /// <param name="targetStr"></param>
    /// <returns></returns>
    public static string GetHtmlColorStringByIndex(int index, string targetStr)
    {
        // Null or empty text yields an empty string with no tags.
        if (string.IsNullOrEmpty(targetStr))
            return string.Empty;
        string htmlColorStr = ColorUtility.ToHtmlStringRGBA(GetColorByIndex(index));
        // For example, index 0 with "Hi" gives "<color=#FFFFFFFF>Hi</color>".
        return string.Format("<color=#{0}>{1}</color>", htmlColorStr, targetStr);
    }


    /// <summary>
    /// 获得富文本
    /// </summary>
    /// <param name="str"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    public static string GetColorRichText(string str, Color color)
    {
        var clr = ColorUtility.ToHtmlStringRGBA(color);
        return "<color=#" + clr + ">" + str + "</color>";
    }

    /// <summary>
    /// 获得富文本
    /// </summary>
    /// <param name="str"></param>
    /// <param name="color16"></param>
    /// <returns></returns>
    public static string GetColorRichText(string str, string color16)
    {
        // color16 is inserted as given, so it must be hex digits without '#', like the
        // qualityColor strings; the text itself is not escaped.
        return "<color=#" + color16 + ">" + str + "</color>";
    }


    /// <summary>
    /// Color32转HTML颜色字符串
    /// </summary>
    /// <param name="color32"></param>
    /// <returns></returns>
    public static string GetHtmlColorString(Color32 color32)
    {
        return ColorUtility.ToHtmlStringRGBA(color32);
    }

}
