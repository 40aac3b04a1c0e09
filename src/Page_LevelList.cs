/*
 * Level picker of one difficulty, opened by Page_DifficultyChoose with the difficulty as its only
 * argument. It builds one Sol_Level item per level row of that difficulty, in Section order, and
 * opens Page_Battle with the level id when an unlocked item is picked; a locked item does nothing.
 * It listens for PASS_LEVEL from load until OnRelease, and each such message rebuilds the items
 * from current data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Page_LevelList : UIBase
{
    /// <summary>
    /// 当前难度
    /// </summary>
    private int _difficulty = 0;

    #region 界面控件

    public MyButton Btn_Back;
    public Text Txt_Difficulty;
    public Transform Tran_Levels;

    #endregion

    #region UIBase

    protected override void OnLoadedUIObj()
    {
        Btn_Back.onClick.AddListener(() =>
        {
            ReturnBack(ECacheViewLevel.Level_1);
        });
        // Added here and removed in OnRelease, which OnAutoRelease calls.
        MessageDispatcher.AddListener(DispatcherName.PASS_LEVEL, OnReceivedPassedLevelMsg);
    }

    public override void InitData(object[] args)
    {
        _difficulty = (int)args[0];
        LoadDifficultyInfo();
        LoadLevels();
    }

    protected override void OnRelease()
    {
        MessageDispatcher.RemoveListener(DispatcherName.PASS_LEVEL, OnReceivedPassedLevelMsg);
    }

    #endregion

    #region 加载数据

    private void LoadDifficultyInfo()
    {
        Txt_Difficulty.text = Sol_Difficulty.GetDifficultyName(_difficulty);
    }

    private void LoadLevels()
    {
        // Old items are destroyed first, so a rebuild on PASS_LEVEL replaces the list.
        Tran_Levels.DestroyAllChild();
        var levels = ConfigUtil.ConfigLevelData.Values
            .Where(item => item.Difficulty == _difficulty)
            .OrderBy(item => item.Section);
        foreach (var config in levels)
        {
            var item = Sol_Level.Initialization("Sol_Level", Tran_Levels);
            item.InitData(config);
            item.HandleClick = OnLevelItemClick;
        }
    }

    #endregion

    #region 按钮点击事件响应

    private void OnLevelItemClick(Sol_Level sol)
    {
        // Locked levels do nothing.
        if (sol.State == ELevelState.NotPassed)
        {
            LogUtil.Log(string.Format("关卡未解锁,levelId = {0}", sol.LevelId));
            return;
        }
        LogUtil.Log(string.Format("OnLevelItemClick,levelId = {0}", sol.LevelId));
        UIController.instance.ShowWindow("Page_Battle", new object[] { sol.LevelId });
    }

    private void OnReceivedPassedLevelMsg(IMessage msg)
    {
        LoadLevels();
    }

    #endregion

    #region AutoSupport

    protected override void OnAutoLoadedUIObj()
    {
        Btn_Back = transform.Find("SafePanel/TopLeft/Btn_Back").GetComponent<MyButton>();
        Txt_Difficulty = transform.Find("SafePanel/TopLeft/Txt_Difficulty").GetComponent<Text>();
        Tran_Levels = transform.Find("SafePanel/Scrr_Levels/Tran_Levels").GetComponent<Transform>();
        OnLoadedUIObj();
    }

    protected override void OnAutoRelease()
    {
        OnRelease();
        Btn_Back = null;
        Txt_Difficulty = null;
        Tran_Levels = null;
    }

    #endregion
}
