/*
 * Drives the main city screen. It wires three buttons, shows a music on/off icon that follows
 * AudioManager's background-audio flag, and opens the difficulty-choice or funny-buttons windows.
 * The icon is refreshed on InitData, after each music click, and whenever a CREATE_NEW_USER_DATA
 * message arrives. OnAutoLoadedUIObj finds the buttons by path before calling OnLoadedUIObj, which
 * needs them. The dispatcher listener added on load is removed in OnRelease.
 */
using UnityEngine.UI;

public class Page_City : UIBase
{
    /// <summary>
    /// Cached in OnLoadedUIObj so LoadMusicInfo can swap the button's sprite.
    /// </summary>
    private Image _musicImg;

    #region 界面控件

    public MyButton Btn_Music;
    public MyButton Btn_StartGame;
    public MyButton Btn_FunnyBtns;

    #endregion

    #region UIBase

    protected override void OnLoadedUIObj()
    {
        TGSDKManager.instance.Init();
        Btn_StartGame.onClick.AddListener(OnStartGameBtnClick);
        Btn_Music.onClick.AddListener(OnMusicBtnClick);
        Btn_FunnyBtns.onClick.AddListener(OnFunnyBtnsBtnClick);
        _musicImg = Btn_Music.GetComponent<Image>();

        MessageDispatcher.AddListener(DispatcherName.CREATE_NEW_USER_DATA, OnReceivedCreateNewUserDataMsg);
    }

    public override void InitData(params object[] args)
    {
        LoadData();
    }

    #endregion

    #region 加载数据

    private void LoadData()
    {
        LoadMusicInfo();
    }

    #region 加载背景音乐信息

    private void LoadMusicInfo()
    {
        // "btn_5" shows while background audio is on and "btn_6" while it is off. The effect-audio
        // flag plays no part in the choice.
        string musicSprite = AudioManager.instance.CanPlayBgAudio ? "btn_5" : "btn_6";
        SpriteLoader.instance.LoadSprite(_musicImg, musicSprite);
    }

    #endregion

    #endregion

    #region 按钮点击事件响应

    private void OnStartGameBtnClick()
    {
        UIController.instance.ShowWindow("Page_DifficultyChoose");
    }

    private void OnMusicBtnClick()
    {
        // Each flag is flipped on its own rather than set from one value. If they ever differ,
        // they stay different: background on and effects off becomes background off and effects
        // on.
        AudioManager.instance.CanPlayBgAudio = !AudioManager.instance.CanPlayBgAudio;
        AudioManager.instance.CanPlayEffectAudio = !AudioManager.instance.CanPlayEffectAudio;
        LoadMusicInfo();
    }

    private void OnFunnyBtnsBtnClick()
    {
        UIController.instance.ShowWindow("Page_FunnyBtns");
    }

    private void OnReceivedCreateNewUserDataMsg(IMessage msg)
    {
        LoadData();
    }

    #endregion

    protected override void OnReshow()
    {
    }

    protected override void OnRefocus()
    {
    }

    protected override void OnLoseFocus()
    {
    }

    protected override void OnHide()
    {
    }

    protected override void OnRelease()
    {
        // Pairs with the AddListener in OnLoadedUIObj, so the dispatcher keeps no handler for a
        // released page.
        MessageDispatcher.RemoveListener(DispatcherName.CREATE_NEW_USER_DATA, OnReceivedCreateNewUserDataMsg);
    }

    #region AutoSupport

    protected override void OnAutoLoadedUIObj()
    {
        // Paths are relative to this page's transform. A renamed child makes Find return null, and
        // the GetComponent call then throws.
        Btn_Music = transform.Find("SafePanel/Btn_Music").GetComponent<MyButton>();
        Btn_StartGame = transform.Find("SafePanel/Btn_StartGame").GetComponent<MyButton>();
        Btn_FunnyBtns = transform.Find("SafePanel/Btn_FunnyBtns").GetComponent<MyButton>();
        // Runs only after all three fields are set, because OnLoadedUIObj subscribes to their
        // click events.
        OnLoadedUIObj();
    }

    protected override void OnAutoRelease()
    {
        // Unsubscribes before the fields are cleared.
        OnRelease();
        Btn_Music = null;
        Btn_StartGame = null;
        Btn_FunnyBtns = null;
    }

    #endregion
}
