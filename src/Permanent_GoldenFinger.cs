/*
 * Runs a hidden debug panel as a singleton window. A four-key rapid click from KeyEventManager
 * shows or hides a toggle button, and that button opens or closes the content panel of cheat
 * controls. Awake finds every control by path and then calls OnLoadedUIObj, which attaches
 * handlers and hides both the toggle and the content. The handled actions delete the local archive
 * and quit, store a temporary device id, and set the highest passed level. OnDestroy removes the
 * KeyEventManager subscription before clearing the fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class Permanent_GoldenFinger : SingletonWindow<Permanent_GoldenFinger>, ISingletonWindow
{
    #region UI控件

    public MyButton Btn_Close;
    public Text Txt_Close;

    public Transform Tran_Content;
    public MyButton Btn_InfiniteEnergy;
    public MyButton Btn_DecreaseEnergy;
    public MyButton Btn_IncreaseEnergy;
    public InputField Ipt_GoldCount;
    public MyButton Btn_DeleteArchive;
    public InputField Ipt_PropId;
    public InputField Ipt_PropCount;
    public MyButton Btn_ConfirmChangeProp;
    public InputField Ipt_ChangeTempDeviceId;
    public MyButton Btn_SubscribeVip;
    public MyButton Btn_UnsubscribeVip;
    public MyButton Btn_DeletePropGuide;
    public MyButton Btn_DeleteMatchGuide;
    public InputField Ipt_MaxPassedLevel;
    public MyButton Btn_RandomPassedLevelStar;
    public MyButton Btn_PassedLevelStarMax;
    public InputField Ipt_BattleBgm;

    #endregion

    void OnLoadedUIObj()
    {
        // Removed again in OnRelease, which checks that the manager instance still exists.
        KeyEventManager.instance.HandleOnQuadraClick += OnQuadraClick;

        #region 阻挡初始化

        Btn_IncreaseEnergy.onClick.AddListener(OnIncreaseEnergyBtnClick);
        Btn_DecreaseEnergy.onClick.AddListener(OnDecreaseEnergyBtnClick);
        Btn_InfiniteEnergy.onClick.AddListener(OnInfiniteEnergyBtnClick);
        Btn_DeleteArchive.onClick.AddListener(OnDeleteArchiveBtnClick);

        // Flips content visibility first, then relabels the button from the new state, so the
        // label always describes the next click.
        Btn_Close.onClick.AddListener(() =>
        {
            ShowContent(!Tran_Content.gameObject.activeSelf);
            LoadCloseText();
        });

        Ipt_GoldCount.onEndEdit.AddListener(value => { });

        // Null text is ignored. Any other text, empty included, is stored as the temporary device
        // id.
        Ipt_ChangeTempDeviceId.onEndEdit.AddListener(value =>
        {
            if (value == null)
            {
                return;
            }

            MemoryHelper.SetTempDeviceId(value);
        });

        Ipt_BattleBgm.onEndEdit.AddListener(value => { });

        ShowContent(false);

        Ipt_MaxPassedLevel.onEndEdit.AddListener(value =>
        {
            // Text that is not an integer, such as "abc", is ignored. "12" sets the highest passed
            // level to 12, and negative numbers are passed on unchanged.
            if (!int.TryParse(value, out var intValue))
            {
                return;
            }

            UserDataManager.instance.SetMaxPassedLevelId(intValue);
        });

        #endregion

        // The panel starts fully hidden, and only the four-key click can bring the toggle back.
        Btn_Close.gameObject.SetActive(false);
        Tran_Content.gameObject.SetActive(false);
    }

    /// <summary>
    /// 响应 四键连点
    /// </summary>
    private void OnQuadraClick()
    {
        // Toggles the button's visibility. Hiding it also hides the content, so the content never
        // stays open without a way to close it.
        Btn_Close.gameObject.SetActive(!Btn_Close.gameObject.activeSelf);
        if (!Btn_Close.gameObject.activeSelf)
        {
            Tran_Content.gameObject.SetActive(false);
        }

        LoadCloseText();
    }

    #region 加载文字

    private void LoadCloseText()
    {
        // Shows "关闭" (close) while the content is visible and "打开" (open) while it is hidden.
        Txt_Close.text = Tran_Content.gameObject.activeSelf ? "关闭" : "打开";
    }

    #endregion

    #region 用户操作

    /// <summary>
    /// Does not relabel the toggle button. The click handler in OnLoadedUIObj calls LoadCloseText
    /// right after.
    /// </summary>
    public void ShowContent(bool isTrue)
    {
        Tran_Content.gameObject.SetActive(isTrue);
    }
    
    private void OnIncreaseEnergyBtnClick()
    {
    }

    private void OnDecreaseEnergyBtnClick()
    {
    }

    private void OnInfiniteEnergyBtnClick()
    {
    }

    /// <summary>
    /// 按钮点击事件 - 点击删除本地档
    /// </summary>
    private void OnDeleteArchiveBtnClick()
    {
        // The archive is recreated first, then all MemoryHelper data is deleted. The tip's
        // callback quits the game, because the reset data takes effect only after re-entering.
        UserDataManager.instance.DeleteArchiveAndCreateNew();
        MemoryHelper.DeleteAll();
        Permanent_Tips.instance.Show("重新初始化玩家数据后，需要重新进入游戏！", () =>
            {
                GameManager.instance.QuitGame();
            });
    }

    #endregion

    void OnRelease()
    {
        // Guards against the manager instance already being gone during teardown.
        if (KeyEventManager.instance != null)
            KeyEventManager.instance.HandleOnQuadraClick -= OnQuadraClick;
    }

    #region AutoSupport

    protected override void Awake()
    {
        base.Awake();
    
        // Every path is relative to this window. The cheat controls sit under
        // Tran_Content/Items/Grid, and their input fields sit under its param child.
        Btn_Close = transform.Find("Btn_Close").GetComponent<MyButton>();
        Txt_Close = transform.Find("Btn_Close/Txt_Close").GetComponent<Text>();
        Tran_Content = transform.Find("Tran_Content").GetComponent<Transform>();
        Btn_InfiniteEnergy = transform.Find("Tran_Content/Items/Grid/Btn_InfiniteEnergy").GetComponent<MyButton>();
        Btn_DecreaseEnergy = transform.Find("Tran_Content/Items/Grid/Btn_DecreaseEnergy").GetComponent<MyButton>();
        Btn_IncreaseEnergy = transform.Find("Tran_Content/Items/Grid/Btn_IncreaseEnergy").GetComponent<MyButton>();
        Ipt_GoldCount = transform.Find("Tran_Content/Items/Grid/param/Ipt_GoldCount").GetComponent<InputField>();
        Btn_DeleteArchive = transform.Find("Tran_Content/Items/Grid/Btn_DeleteArchive").GetComponent<MyButton>();
        Ipt_PropId = transform.Find("Tran_Content/Items/Grid/param/Ipt_PropId").GetComponent<InputField>();
        Ipt_PropCount = transform.Find("Tran_Content/Items/Grid/param/Ipt_PropCount").GetComponent<InputField>();
        Btn_ConfirmChangeProp = transform.Find("Tran_Content/Items/Grid/param/Btn_ConfirmChangeProp").GetComponent<MyButton>();
        Ipt_ChangeTempDeviceId = transform.Find("Tran_Content/Items/Grid/param/Ipt_ChangeTempDeviceId").GetComponent<InputField>();
        Btn_SubscribeVip = transform.Find("Tran_Content/Items/Grid/Btn_SubscribeVip").GetComponent<MyButton>();
        Btn_UnsubscribeVip = transform.Find("Tran_Content/Items/Grid/Btn_UnsubscribeVip").GetComponent<MyButton>();
        Btn_DeletePropGuide = transform.Find("Tran_Content/Items/Grid/Btn_DeletePropGuide").GetComponent<MyButton>();
        Btn_DeleteMatchGuide = transform.Find("Tran_Content/Items/Grid/Btn_DeleteMatchGuide").GetComponent<MyButton>();
        Ipt_MaxPassedLevel = transform.Find("Tran_Content/Items/Grid/param/Ipt_MaxPassedLevel").GetComponent<InputField>();
        Btn_RandomPassedLevelStar = transform.Find("Tran_Content/Items/Grid/Btn_RandomPassedLevelStar").GetComponent<MyButton>();
        Btn_PassedLevelStarMax = transform.Find("Tran_Content/Items/Grid/Btn_PassedLevelStarMax").GetComponent<MyButton>();
        Ipt_BattleBgm = transform.Find("Tran_Content/Items/Grid/param/Ipt_BattleBgm").GetComponent<InputField>();
        // Called last, because it subscribes to events on the fields found above.
        OnLoadedUIObj();
    }
    
    private void OnDestroy()
    {
        // Unsubscribes before the fields are nulled.
        OnRelease();
        
        Btn_Close = null;
        Txt_Close = null;
        Tran_Content = null;
        Btn_InfiniteEnergy = null;
        Btn_DecreaseEnergy = null;
        Btn_IncreaseEnergy = null;
        Ipt_GoldCount = null;
        Btn_DeleteArchive = null;
        Ipt_PropId = null;
        Ipt_PropCount = null;
        Btn_ConfirmChangeProp = null;
        Ipt_ChangeTempDeviceId = null;
        Btn_SubscribeVip = null;
        Btn_UnsubscribeVip = null;
        Btn_DeletePropGuide = null;
        Btn_DeleteMatchGuide = null;
        Ipt_MaxPassedLevel = null;
        Btn_RandomPassedLevelStar = null;
        Btn_PassedLevelStarMax = null;
        Ipt_BattleBgm = null;
    }

    #endregion
}
