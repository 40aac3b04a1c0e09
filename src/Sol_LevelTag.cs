/*
 * Shows one clickable level-tag label. Initialization builds it from a prefab and hooks its
 * MyButton to raise HandleOnClick with itself. InitData looks up the tag's config by id for the
 * label text and parses the same id into EBattleTag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Sol_LevelTag : MonoBehaviour
{
    public Action<Sol_LevelTag> HandleOnClick;

    public Text Txt_Tag;

    public ConfigLevelTag Config { get; private set; }
    public EBattleTag BattleTag { get; private set; }

    void OnLoadedUIObj()
    {
        // The prefab root itself must carry a MyButton, because GetComponent searches only this
        // object.
        GetComponent<MyButton>().onClick.AddListener(() => { HandleOnClick?.Invoke(this); });
    }

    #region 初始化

    public void InitData(string tagId)
    {
        // A missing id is only logged, and execution goes on with the default config value.
        if (!ConfigUtil.ConfigLevelTagData.TryGetValue(tagId, out var config))
        {
            LogUtil.LogError("加载词缀错误!tagId = " + tagId);
        }

        Config = config;
        // Enum.Parse is case-sensitive and throws when tagId matches no EBattleTag name, so config
        // ids have to equal enum names exactly.
        BattleTag = (EBattleTag) Enum.Parse(typeof(EBattleTag), tagId);

        Txt_Tag.text = config.Name;
    }

    #endregion

    /// <summary>
    /// 创建控件
    /// </summary>
    public static Sol_LevelTag Initialization(string assetName, Transform parent = null,
        bool setFormatTransformInfo = true, bool active = true)
    {
        GameObject go = ResourceManager.instance.LoadAsset<GameObject>(assetName);
        go = Instantiate(go);

        if (parent != null)
        {
            go.transform.SetParent(parent);

            if (setFormatTransformInfo)
            {
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }
        }

        go.gameObject.SetActive(active);

        Sol_LevelTag levelTag = go.AddComponent<Sol_LevelTag>();
        levelTag.Txt_Tag = go.transform.Find("Txt_Tag").GetComponent<Text>();

        levelTag.OnLoadedUIObj();

        return levelTag;
    }
}
