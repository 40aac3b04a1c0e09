/*
 * The game's config tables, read once, on first use, from the Resources text asset TableData: a
 * JSON object mapping each table's row class name (ConfigLevel, ConfigLanguage, ...) to the JSON
 * text of that table's row array. Every table is a dictionary keyed by the row's Id as text
 * (StringID for ConfigLanguage); a repeated key keeps the later row, and a table missing from the
 * file comes back empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 配置表工具
/// </summary>
public static class ConfigUtil
{
    private static Dictionary<string, ConfigLevel> _configLevelData;
    private static Dictionary<string, ConfigLevelTag> _configLevelTagData;
    private static Dictionary<string, ConfigDonate> _configDonateData;
    private static Dictionary<string, ConfigGlobal> _configGlobalData;
    private static Dictionary<string, ConfigLanguage> _configLanguageData;

    #region 配置表

    /// <summary>
    /// 关卡表，key为关卡Id
    /// </summary>
    public static Dictionary<string, ConfigLevel> ConfigLevelData
    {
        get
        {
            LoadAllConfig();
            return _configLevelData;
        }
    }

    /// <summary>
    /// 关卡标签表，key为标签Id
    /// </summary>
    public static Dictionary<string, ConfigLevelTag> ConfigLevelTagData
    {
        get
        {
            LoadAllConfig();
            return _configLevelTagData;
        }
    }

    /// <summary>
    /// 捐赠表，key为捐赠等级Id
    /// </summary>
    public static Dictionary<string, ConfigDonate> ConfigDonateData
    {
        get
        {
            LoadAllConfig();
            return _configDonateData;
        }
    }

    /// <summary>
    /// 全局配置表，key为配置Id
    /// </summary>
    public static Dictionary<string, ConfigGlobal> ConfigGlobalData
    {
        get
        {
            LoadAllConfig();
            return _configGlobalData;
        }
    }

    /// <summary>
    /// 多语言表，key为StringID
    /// </summary>
    public static Dictionary<string, ConfigLanguage> ConfigLanguageData
    {
        get
        {
            LoadAllConfig();
            return _configLanguageData;
        }
    }

    #endregion

    #region 加载

    private static bool _isLoaded;

    private static void LoadAllConfig()
    {
        if (_isLoaded)
        {
            return;
        }

        _isLoaded = true;
        string jsons = Resources.Load<TextAsset>(PathTool.TableDataPath_Resources_WithoutExtentions).text;
        var tableDic = JsonHelper.DeserializeObject<Dictionary<string, string>>(jsons);
        _configLevelData = LoadTable<ConfigLevel>(tableDic, row => row.Id.ToString());
        _configLevelTagData = LoadTable<ConfigLevelTag>(tableDic, row => row.Id.ToString());
        _configDonateData = LoadTable<ConfigDonate>(tableDic, row => row.Id);
        _configGlobalData = LoadTable<ConfigGlobal>(tableDic, row => row.Id);
        _configLanguageData = LoadTable<ConfigLanguage>(tableDic, row => row.StringID);
    }

    /// <summary>
    /// 表名对应的json文本解析成行数组，按getKey建字典
    /// </summary>
    private static Dictionary<string, T> LoadTable<T>(Dictionary<string, string> tableDic, Func<T, string> getKey)
    {
        var dic = new Dictionary<string, T>();
        if (tableDic.TryGetValue(typeof(T).Name, out var json))
        {
            foreach (var row in JsonHelper.DeserializeObject<T[]>(json))
            {
                dic[getKey(row)] = row;
            }
        }

        return dic;
    }

    #endregion
}
