/*
 * Page of extra buttons, opened from Page_City. The back button leaves through ReturnBack, the
 * donate button opens Page_Donate, and the cheat switch plays an ad: the open-cheating ad while
 * cheat mode is off and the close-cheating ad while it is on. Only when that ad is closed does the
 * switch flip cheat mode, count one more watched ad and refresh its text.
 */
using UnityEngine.UI;

public class Page_FunnyBtns : UIBase
{
    #region 界面控件

    public MyButton Btn_Back;
    public MyButton Btn_Donate;
    public MyButton Btn_Cheating;
    public Text Txt_Cheating;

    #endregion

    #region UIBase

    protected override void OnLoadedUIObj()
    {
        Btn_Back.onClick.AddListener(() =>
        {
            ReturnBack(ECacheViewLevel.Level_1);
        });
        Btn_Donate.onClick.AddListener(OnDonateBtnClick);
        Btn_Cheating.onClick.AddListener(OnCheatingBtnClick);
    }

    public override void InitData(params object[] args)
    {
        LoadCheatingInfo();
    }

    protected override void OnRelease()
    {
    }

    #endregion

    #region 加载数据

    private void LoadCheatingInfo()
    {
        bool isCheating = UserDataManager.instance.UserData.IsCheating;
        Txt_Cheating.text = isCheating ? "作弊模式:开" : "作弊模式:关";
    }

    #endregion

    #region 按钮点击事件响应

    private void OnDonateBtnClick()
    {
        UIController.instance.ShowWindow("Page_Donate");
    }

    private void OnCheatingBtnClick()
    {
        bool isCheating = UserDataManager.instance.UserData.IsCheating;
        string sceneId = isCheating ? TGSDKSceneId.SCENE_CLOSE_CHEATING : TGSDKSceneId.SCENE_OPEN_CHEATING;
        TGSDKManager.instance.PlayAds(sceneId,
            () => { LogUtil.Log("作弊广告开始播放," + sceneId); },
            () => { LogUtil.Log("作弊广告播放失败," + sceneId); },
            OnCheatingAdsClosed);
    }

    /// <summary>
    /// 广告关闭: 切换作弊模式, 广告次数+1, 刷新显示
    /// </summary>
    private void OnCheatingAdsClosed()
    {
        UserDataManager userDataManager = UserDataManager.instance;
        userDataManager.SetCheatingData(!userDataManager.UserData.IsCheating);
        userDataManager.AddAdsCount();
        LogUtil.Log(string.Format("切换作弊模式,IsCheating = {0},AdsCount = {1}",
            userDataManager.UserData.IsCheating, userDataManager.UserData.AdsCount));
        // The page may have been released while the ad played; its text is then gone.
        if (Txt_Cheating != null)
        {
            LoadCheatingInfo();
        }
    }

    #endregion

    #region AutoSupport

    protected override void OnAutoLoadedUIObj()
    {
        Btn_Back = transform.Find("SafePanel/TopLeft/Btn_Back").GetComponent<MyButton>();
        Btn_Donate = transform.Find("SafePanel/Btn_Donate").GetComponent<MyButton>();
        Btn_Cheating = transform.Find("SafePanel/Btn_Cheating").GetComponent<MyButton>();
        Txt_Cheating = transform.Find("SafePanel/Btn_Cheating/Txt_Cheating").GetComponent<Text>();
        OnLoadedUIObj();
    }

    protected override void OnAutoRelease()
    {
        OnRelease();
        Btn_Back = null;
        Btn_Donate = null;
        Btn_Cheating = null;
        Txt_Cheating = null;
    }

    #endregion
}
