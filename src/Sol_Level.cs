/*
 * One level entry of Page_LevelList. It shows the level's id and its state: Passed when the player
 * has passed it, Current when it is unlocked but not passed yet, NotPassed while it is locked. Each
 * state has its own child object, and only the one of the current state is shown. A click on the
 * item is passed to HandleClick whatever the state; the page decides what to do.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Sol_Level : MonoBehaviour
{
    public Action<Sol_Level> HandleClick;

    #region 界面控件

    public Text Txt_LevelId;
    public Transform Tran_Passed;
    public Transform Tran_Current;
    public Transform Tran_Lock;

    #endregion

    public int LevelId { get; private set; }
    public ELevelState State { get; private set; }

    void OnLoadedUIObj()
    {
        GetComponent<MyButton>().onClick.AddListener(() => { HandleClick?.Invoke(this); });
    }

    #region 初始化

    public void InitData(ConfigLevel config)
    {
        LevelId = config.Id;
        State = GetLevelState(LevelId);

        Txt_LevelId.text = LevelId.ToString();
        LoadStateInfo();
    }

    #endregion

    #region 加载状态

    private void LoadStateInfo()
    {
        Tran_Passed.gameObject.SetActive(State == ELevelState.Passed);
        Tran_Current.gameObject.SetActive(State == ELevelState.Current);
        Tran_Lock.gameObject.SetActive(State == ELevelState.NotPassed);
    }

    #endregion

    #region 相关方法

    /// <summary>
    /// 关卡状态: passed first, then unlocked, otherwise locked.
    /// </summary>
    public static ELevelState GetLevelState(int levelId)
    {
        UserDataManager userDataManager = UserDataManager.instance;
        if (userDataManager.CheckIsLevelPass(levelId))
        {
            return ELevelState.Passed;
        }
        if (userDataManager.CheckIsLevelUnlock(levelId))
        {
            return ELevelState.Current;
        }
        return ELevelState.NotPassed;
    }

    #endregion

    /// <summary>
    /// 创建控件
    /// </summary>
    public static Sol_Level Initialization(string assetName, Transform parent = null,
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

        Sol_Level level = go.AddComponent<Sol_Level>();
        level.Txt_LevelId = go.transform.Find("Txt_LevelId").GetComponent<Text>();
        level.Tran_Passed = go.transform.Find("Tran_Passed").GetComponent<Transform>();
        level.Tran_Current = go.transform.Find("Tran_Current").GetComponent<Transform>();
        level.Tran_Lock = go.transform.Find("Tran_Lock").GetComponent<Transform>();

        level.OnLoadedUIObj();

        return level;
    }
}
