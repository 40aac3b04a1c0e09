/*
 * Turns level table data and operator or colour codes into game values for battles. The two level
 * ID properties parse the string keys of ConfigUtil.ConfigLevelData as integers, sort them
 * numerically and cache the result in a static field on first read. A value of -1 marks a field as
 * not yet computed. The converters map each text code to one value, and for any other code they
 * log an error and keep a default.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 战斗工具类 用于配置转换
/// </summary>
public static class BattleHelper
{
    /// <summary>
    /// 关卡最大ID
    /// </summary>
    public static int MaxLevelId
    {
        get
        {
            // Computed once per run, so later changes to the level table are not seen. Sorting by
            // the parsed value matters: keys "2", "10", "9" give 10, whereas text order would pick
            // "9". A non-numeric key makes int.Parse throw, and an empty table makes the index
            // below throw.
            if (_maxLevelId == -1)
            {
                var allLevelIDs = ConfigUtil.ConfigLevelData.Keys.OrderBy(item => int.Parse(item)).ToList();
                _maxLevelId = int.Parse(allLevelIDs[allLevelIDs.Count - 1]);
            }
            return _maxLevelId;
        }
    }

    /// <summary>
    /// 玩家通关的最大ID
    /// </summary>
    public static int MaxPassedLevelId
    {
        get
        {
            if (_maxPassedLevelId == -1)
            {
                // Uses the same one-time caching as MaxLevelId, and Last throws
                // InvalidOperationException if the table has no keys.
                _maxPassedLevelId = int.Parse(ConfigUtil.ConfigLevelData.Keys.OrderBy(item => int.Parse(item)).Last());
            }
            return _maxPassedLevelId;
        }
    }

    private static int _maxLevelId = -1;
    private static int _maxPassedLevelId = -1;

    /// <summary>
    /// 配置操作符转为计算操作符
    /// </summary>
    public static EOperatorType ConvertOperator(string operatorStr)
    {
        // Codes run from "1" to "5". Any other code, null included, logs an error and returns
        // Plus, so "6" gives Plus.
        var result = EOperatorType.Plus;
        if (operatorStr == "1")
        {
            result = EOperatorType.Plus;
        }
        else if (operatorStr == "2")
        {
            result = EOperatorType.Subtract;
        }
        else if (operatorStr == "3")
        {
            result = EOperatorType.Multiply;
        }
        else if (operatorStr == "4")
        {
            result = EOperatorType.Divide;
        }
        else if (operatorStr == "5")
        {
            result = EOperatorType.Pow;
        }
        else
        {
            LogUtil.LogError("操作符配置错误!");
        }
        return result;
    }

    /// <summary>
    /// 配置数字颜色转为计算颜色
    /// </summary>
    public static ENumberColor ConvertColor(string colorStr)
    {
        // Codes run from "1" to "7", and anything else logs an error and returns Red.
        var result = ENumberColor.Red;
        if (colorStr == "1")
        {
            result = ENumberColor.Red;
        }
        else if (colorStr == "2")
        {
            result = ENumberColor.Yellow;
        }
        else if (colorStr == "3")
        {
            result = ENumberColor.Blue;
        }
        else if (colorStr == "4")
        {
            result = ENumberColor.Green;
        }
        else if (colorStr == "5")
        {
            result = ENumberColor.Orange;
        }
        else if (colorStr == "6")
        {
            result = ENumberColor.Purple;
        }
        else if (colorStr == "7")
        {
            result = ENumberColor.DefaultColor;
        }
        else
        {
            LogUtil.LogError("颜色配置错误!");
        }
        return result;
    }

    /// <summary>
    /// 获取具体颜色表现
    /// </summary>
    /// <param name="colorType"></param>
    /// <returns></returns>
    public static Color GetColor(ENumberColor colorType)
    {
        // Any value not matched below keeps white.
        var result = Color.white;
        if (colorType == ENumberColor.Red)
        {
            result = Color.red;
        }
        else if (colorType == ENumberColor.Yellow)
        {
            result = Color.yellow;
        }
        else if (colorType == ENumberColor.Blue)
        {
            result = Color.blue;
        }
        else if (colorType == ENumberColor.Green)
        {
            result = Color.green;
        }
        else if (colorType == ENumberColor.Orange)
        {
            result = new Color(1f, 0.5f, 0f);
        }
        else if (colorType == ENumberColor.Purple)
        {
            result = new Color(0.5f, 0f, 0.5f);
        }
        else if (colorType == ENumberColor.DefaultColor)
        {
            result = Color.white;
        }
        return result;
    }
}
