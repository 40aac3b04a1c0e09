/*
 * Keeps registries of Text components keyed by instance ID, so that ReloadAllLoadedLanguage can
 * refresh them after GameManager's LanguageType changes. Keyed labels keep their key and format
 * arguments in _loadedLanguages and are resolved again through GetValue. Labels given literal text
 * go into _noKeyLoadedLanguages and only get their font swapped. GetValue reads
 * ConfigUtil.ConfigLanguageData, picks the column for the current language, formats it and turns
 * literal "\n" into line breaks. GetFont caches one Font per language type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public static class LanguageLoader
{
    /// <summary>
    /// Entries reach their Text through a WeakReference, so a destroyed label leaves a dead entry
    /// until RemoveAllNullReferenceLoadedLanguage prunes it.
    /// </summary>
    private static Dictionary<int, BaseLoadedLanguage> _loadedLanguages = new Dictionary<int, BaseLoadedLanguage>();
    private static Dictionary<int, NoKeyLoadedLanguage> _noKeyLoadedLanguages = new Dictionary<int, NoKeyLoadedLanguage>();
    private static Dictionary<ELanguageType, Font> _fonts = new Dictionary<ELanguageType, Font>();
    public static void LoadLanguage(string key, Text text, params object[] par)
    {
        if (string.IsNullOrEmpty(key) || text == null)
            return;

        var id = text.GetInstanceID();
        if (!_loadedLanguages.TryGetValue(id, out var language))
        {
            language = new TextLoadedLanguage()
            {
                Target = new WeakReference(text), Key = key, Params = par
            };
            _loadedLanguages.Add(id, language);
        }

        // Calling again for the same Text keeps one entry but overwrites its key and params, so
        // the latest call wins on reload.
        language.Key = key;
        language.Params = par;
        string value = GetValue(key, par);
        Font font = GetFont();
        language.LoadText(value, font);
    }

    public static void LoadLanguage(Text text, string value)
    {
        if (text == null) return;

        int id = text.GetInstanceID();
        // Only the first call for a Text registers it. The value itself is never stored, so a
        // reload can change the font but not the text.
        if (!_noKeyLoadedLanguages.TryGetValue(id, out var _))
        {
            _noKeyLoadedLanguages.Add(id, new NoKeyLoadedLanguage(text));
        }

        Font font = GetFont();
        text.font = font;
        text.text = value;
    }

    public static string GetValue(string key, object[] targetParams)
    {
        if (!ConfigUtil.ConfigLanguageData.TryGetValue(key, out var configLanguage))
        {
            LogUtil.LogError($"多语言加载失败,多语言表里没有键值：key = {key}");
            // A missing key comes back as the key itself, so the label shows the key rather than
            // staying blank.
            return key;
        }

        string value = GetLanguageConfigValue(configLanguage);
        if (targetParams != null && targetParams.Length > 0)
        {
            try
            {
                // If formatting throws, for example "{1}" with only one argument, the error is
                // logged and the unformatted text is kept.
                value = string.Format(value, targetParams);
            }
            catch (Exception)
            {
                LogUtil.LogError($"多语言加载失败,参数个数不一致：key = {key}");
            }
        }

        // 替换换行符
        value = value.Replace("\\n", "\n");
        return value;
    }

    public static Font GetFont()
    {
        string fontResourceName = "";
        var languageType = GameManager.instance.LanguageType;
        switch (languageType)
        {
            case ELanguageType.Zh_cn:
                fontResourceName = "FONT_RZ";
                break;
            case ELanguageType.English:
                fontResourceName = "BRLNSDB";
                break;
            case ELanguageType.Zh_tw:
                fontResourceName = "FONT_RZ";
                break;
            default:
                fontResourceName = "FONT_RZ";
                break;
        }

        // The first request for a language loads the font and caches whatever LoadAsset returns.
        // Later requests reuse it without loading again.
        if (!_fonts.TryGetValue(languageType, out var font))
        {
            font = ResourceManager.instance.LoadAsset<Font>(fontResourceName);
            _fonts.Add(languageType, font);
        }

        return font;
    }

    private static string GetLanguageConfigValue(ConfigLanguage config)
    {
        string value = "";
        // Any language type not listed falls back to the zhcn column.
        switch (GameManager.instance.LanguageType)
        {
            case ELanguageType.Zh_cn:
                value = config.zhcn;
                break;
            case ELanguageType.English:
                value = config.en;
                break;
            case ELanguageType.Zh_tw:
                value = config.zhtw;
                break;
            default:
                value = config.zhcn;
                break;
        }

        return value;
    }

    /// <summary>
    /// 当切换语言，重新加载文本
    /// </summary>
    public static void ReloadAllLoadedLanguage()
    {
        // The font is looked up once for the current language and applied to every registered
        // label.
        var font = GetFont();
        // Text组件
        foreach (var textLanguage in _loadedLanguages.Values)
        {
            string value = GetValue(textLanguage.Key, textLanguage.Params);
            textLanguage.LoadText(value, font);
        }

        // 没有key的文本，不用缓存，直接刷新字体
        foreach (var noKeyTextLanguage in _noKeyLoadedLanguages.Values)
        {
            // Entries whose Text is gone are skipped, but they stay in the table.
            if (noKeyTextLanguage.Target.Target != null)
            {
                (noKeyTextLanguage.Target.Target as Text).font = font;
            }
        }
    }

    /// <summary>
    /// 移除所有空引用的Text组件的缓存
    /// </summary>
    public static void RemoveAllNullReferenceLoadedLanguage()
    {
        // ToList copies the pairs so entries can be removed during the loop. The no-key table is
        // not pruned here.
        foreach (var textValuePair in _loadedLanguages.ToList())
        {
            if (textValuePair.Value.Target.Target == null)
                _loadedLanguages.Remove(textValuePair.Key);
        }
    }

    private static Dictionary<string, ConfigLanguage> _ConfigLanguageData;

    /// <summary>
    /// 编辑器下加载多语言数据进行输出，如果表格不能点击等情况下使用
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string LoadLanguageInEditor(string key)
    {
        if (string.IsNullOrEmpty(key))
            return null;
        string resValue;
        // The table is built on the first call and reused. If the JSON has no ConfigLanguage
        // entry, it stays empty and every key is returned unchanged.
        if (_ConfigLanguageData == null)
        {
            _ConfigLanguageData = new Dictionary<string, ConfigLanguage>();
            string jsons = Resources.Load<TextAsset>(PathTool.TableDataPath_Resources_WithoutExtentions).text;
            var file_data = JsonHelper.DeserializeObject<Dictionary<string, string>>(jsons);
            if (file_data.TryGetValue(nameof(ConfigLanguage), out string json))
            {
                var data = JsonHelper.DeserializeObject<ConfigLanguage[]>(json);
                for (int i = 0, count = data.Length; i < count; i++)
                {
                    // Rows are keyed by StringID as a string, so a repeated ID overwrites the
                    // earlier row.
                    _ConfigLanguageData[data[i].StringID.ToString()] = data[i];
                }
            }
        }

        resValue = key;
        if (_ConfigLanguageData.TryGetValue(key, out ConfigLanguage configLanguage))
        {
            // Only the zhcn text is returned, whatever the current language.
            resValue = configLanguage.zhcn;
        }

        return resValue;
    }
}
