/*
 * Shows a modal message with either two labelled buttons or one centre button, keeping the
 * caller's actions and running the matching one when its button is pressed. Every Show hides both
 * button groups and the title, then enables only the layout it needs, so SetTitle must be called
 * after Show for the title to stay visible. Any button, including the close button, closes the
 * window, and closing drops all stored actions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Permanent_Tips : SingletonWindow<Permanent_Tips>, ISingletonWindow
{
    #region 事件

    /// <summary>
    /// Callbacks for the current dialog; each Show sets only those of its own layout.
    /// </summary>
    Action _handleLeft;
    Action _handleRight;
    Action _handleCnter;

    #endregion

    #region 脚本工具生成的代码

    public Transform Tran_Title;
    public Text Txt_Title;
    public Text Txt_TipsContent;
    public Transform Tran_TwoBtn;
    public MyButton Btn_Left;
    public Text Txt_LeftBtn;
    public MyButton Btn_Right;
    public Text Txt_RightBtn;
    public Transform Tran_OneBtn;
    public MyButton Btn_Center;
    public Text Txt_Center;
    public MyButton Btn_Close;

    /// <summary>
    /// Called from Awake after the lookups, since the button fields are null until then.
    /// </summary>
    public void OnLoadedUIObj()
    {
        Btn_Left.onClick.AddListener(OnLeftBtnClick);
        Btn_Right.onClick.AddListener(OnRightBtnClick);
        Btn_Center.onClick.AddListener(OnCenterBtnClick);
        Btn_Close.onClick.AddListener(OnCloseBtnClick);
    }

    #endregion

    #region 按钮事件

    /// <summary>
    /// Two-button form: the labels default to the shown literals, and a null action makes its
    /// button just close the window.
    /// </summary>
    public void Show(string tips, Action handleLeft, Action handleRight, string left = "确定", string right = "取消")
    {
        Show();
        DeactiveElements();
        ShowTwoBtn(true);
        Txt_TipsContent.text = tips;
        _handleLeft = handleLeft;
        _handleRight = handleRight;
        Txt_LeftBtn.text = left;
        Txt_RightBtn.text = right;
    }

    /// <summary>
    /// One-button form; the centre label keeps whatever text it already had.
    /// </summary>
    public void Show(string tips, Action handleCenter)
    {
        Show();
        DeactiveElements();
        ShowOneBtn(true);
        Txt_TipsContent.text = tips;
        _handleCnter = handleCenter;
    }

    public void SetTitle(string title)
    {
        // A null or empty title leaves the title hidden, as Show left it.
        if (string.IsNullOrEmpty(title))
        {
            return;
        }

        ShowTitle(true);
        Txt_Title.text = title;
    }

    /// <summary>
    /// Resets the layout so that a one-button dialog never shows leftovers from a two-button one.
    /// </summary>
    private void DeactiveElements()
    {
        ShowOneBtn(false);
        ShowTwoBtn(false);
        ShowTitle(false);
    }

    private void ShowOneBtn(bool isTrue)
    {
        Tran_OneBtn.gameObject.SetActive(isTrue);
    }

    private void ShowTwoBtn(bool isTrue)
    {
        Tran_TwoBtn.gameObject.SetActive(isTrue);
    }

    private void ShowTitle(bool isTrue)
    {
        Tran_Title.gameObject.SetActive(isTrue);
    }

    void OnLeftBtnClick()
    {
        // The action runs before the window closes; if it throws, Close is not reached.
        _handleLeft?.Invoke();
        Close();
    }

    void OnRightBtnClick()
    {
        _handleRight?.Invoke();
        Close();
    }

    void OnCenterBtnClick()
    {
        _handleCnter?.Invoke();
        Close();
    }

    void OnCloseBtnClick()
    {
        // Dismisses the dialog without running any stored action.
        Close();
    }

    #endregion

    #region 窗口生命周期

    /// <summary>
    /// Clears all three actions so they don't fire in a later dialog.
    /// </summary>
    protected override void OnClose()
    {
        _handleLeft = null;
        _handleRight = null;
        _handleCnter = null;
    }

    public void OnRelease()
    {
    }


    protected override void Awake()
    {
        base.Awake();
        // Looks up children by fixed hierarchy paths; renaming or moving a child in the prefab
        // makes Find return null and GetComponent throw here.
        Tran_Title = transform.Find("Tran_Title").GetComponent<Transform>();
        Txt_Title = transform.Find("Tran_Title/Image_Frame/Txt_Title").GetComponent<Text>();
        Txt_TipsContent = transform.Find("Txt_TipsContent").GetComponent<Text>();
        Tran_TwoBtn = transform.Find("Tran_TwoBtn").GetComponent<Transform>();
        Btn_Left = transform.Find("Tran_TwoBtn/Btn_Left").GetComponent<MyButton>();
        Txt_LeftBtn = transform.Find("Tran_TwoBtn/Btn_Left/Txt_LeftBtn").GetComponent<Text>();
        Btn_Right = transform.Find("Tran_TwoBtn/Btn_Right").GetComponent<MyButton>();
        Txt_RightBtn = transform.Find("Tran_TwoBtn/Btn_Right/Txt_RightBtn").GetComponent<Text>();
        Tran_OneBtn = transform.Find("Tran_OneBtn").GetComponent<Transform>();
        Btn_Center = transform.Find("Tran_OneBtn/Btn_Center").GetComponent<MyButton>();
        Txt_Center = transform.Find("Tran_OneBtn/Btn_Center/Txt_Center").GetComponent<Text>();
        Btn_Close = transform.Find("Btn_Close").GetComponent<MyButton>();
        OnLoadedUIObj();
    }

    private void OnDestroy()
    {
        OnRelease();
        Tran_Title = null;
        Txt_Title = null;
        Txt_TipsContent = null;
        Tran_TwoBtn = null;
        Btn_Left = null;
        Txt_LeftBtn = null;
        Btn_Right = null;
        Txt_RightBtn = null;
        Tran_OneBtn = null;
        Btn_Center = null;
        Txt_Center = null;
        Btn_Close = null;
    }

    #endregion
}
