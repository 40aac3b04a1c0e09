/*
 * One difficulty entry of Page_DifficultyChoose. It shows the difficulty's name and a lock that is
 * visible while the difficulty is locked. A difficulty is unlocked when the first level of it (the
 * row with the lowest Section among the level rows of that difficulty) is unlocked for the player.
 * A click on the item is passed to HandleClick, locked or not; the page decides what to do.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Sol_Difficulty : MonoBehaviour
{
    public Action<Sol_Difficulty> HandleClick;

    #region 界面控件

    public Text Txt_Difficulty;
    public Transform Tran_Lock;

    #endregion

    public int Difficulty { get; private set; }

    /// <summary>
    /// 难度是否已解锁: 该难度的第一关已解锁. Read from the live user data, so it is current even
    /// between two rebuilds of the list.
    /// </summary>
    public bool IsUnlock
    {
        get
        {
            return UserDataManager.instance.CheckIsLevelUnlock(GetFirstLevelId(Difficulty));
        }
    }

    void OnLoadedUIObj()
    {
        GetComponent<MyButton>().onClick.AddListener(() => { HandleClick?.Invoke(this); });
    }

    #region 初始化

    public void InitData(int difficulty)
    {
        Difficulty = difficulty;

        Txt_Difficulty.text = GetDifficultyName(difficulty);
        Tran_Lock.gameObject.SetActive(!IsUnlock);
    }

    #endregion

    #region 相关方法

    /// <summary>
    /// 难度名称, for example 2 gives "普通"; a difficulty without a name shows "难度N".
    /// </summary>
    public static string GetDifficultyName(int difficulty)
    {
        string name;
        if (difficulty == 1)
        {
            name = "简单";
        }
        else if (difficulty == 2)
        {
            name = "普通";
        }
        else if (difficulty == 3)
        {
            name = "困难";
        }
        else
        {
            name = "难度" + difficulty;
        }
        return name;
    }

    /// <summary>
    /// 难度第一关的Id: the row of that difficulty with the lowest Section.
    /// </summary>
    public static int GetFirstLevelId(int difficulty)
    {
        return ConfigUtil.ConfigLevelData.Values
            .Where(item => item.Difficulty == difficulty)
            .OrderBy(item => item.Section)
            .First().Id;
    }

    #endregion

    /// <summary>
    /// 创建控件
    /// </summary>
    public static Sol_Difficulty Initialization(string assetName, Transform parent = null,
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

        Sol_Difficulty difficulty = go.AddComponent<Sol_Difficulty>();
        difficulty.Txt_Difficulty = go.transform.Find("Txt_Difficulty").GetComponent<Text>();
        difficulty.Tran_Lock = go.transform.Find("Tran_Lock").GetComponent<Transform>();

        difficulty.OnLoadedUIObj();

        return difficulty;
    }
}
