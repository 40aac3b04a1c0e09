/*
 * Defeat popup that shows one or two step counts, each with a Txt_X text that fades in, plays the
 * defeat sound and pops in the Home and Retry buttons. OnAutoLoadedUIObj finds every child by path
 * and then runs OnLoadedUIObj, which wires the buttons and hides all number rows. InitData then
 * shows only the rows that match its arguments and starts the animations. OnAutoRelease calls
 * OnRelease and then drops every reference.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Page_BattleFailed : UIBase
{
    public override EWindowType WindowType => EWindowType.Popup;
    public Image Img_Shade;
    public MyButton Btn_Home;
    public MyButton Btn_Retry;
    public Transform Tran_Number_1;
    public Text Txt_Step_1;
    public Text Txt_X_1;
    public Transform Tran_Number_2;
    public Text Txt_Step_2;
    public Text Txt_X_2;
    public Transform Tran_Number_3;
    public Text Txt_Step_3;
    public Text Txt_X_3;
    protected override void OnLoadedUIObj()
    {
        Btn_Home.onClick.AddListener(OnHomeBtnClick);
        Btn_Retry.onClick.AddListener(OnRetryBtnClick);

        // All rows start hidden, so only the rows that InitData turns on are seen.
        Tran_Number_1.gameObject.SetActive(false);
        Tran_Number_2.gameObject.SetActive(false);
        Tran_Number_3.gameObject.SetActive(false);
    }
    public override void InitData(object[] args)
    {
        // Arguments must be boxed doubles, because unboxing an int or a float throws
        // InvalidCastException. One value fills row 1, two values fill rows 2 and 3, and any other
        // count shows no row. For example, {12.0} puts "12" in row 1, and {3.0, 5.0} puts "3" in
        // row 2 and "5" in row 3.
        if (args.Length == 1)
        {
            var step = (double)args[0];
            Txt_Step_1.text = step.ToString();
            Tran_Number_1.gameObject.SetActive(true);
            // Alpha is set to zero first so the text fades from invisible to full, between 0.5 s
            // and 1.3 s. The true argument makes the delay ignore Time.timeScale.
            Txt_X_1.SetAlpha(0);
            DOVirtual.DelayedCall(0.5f, () =>
            {
                Txt_X_1.DOFade(1, 0.8f);
            }, true);
        }
        else if (args.Length == 2)
        {
            var step2 = (double)args[0];
            Txt_Step_2.text = step2.ToString();
            Tran_Number_2.gameObject.SetActive(true);
            Txt_X_2.SetAlpha(0);
            DOVirtual.DelayedCall(0.5f, () =>
            {
                Txt_X_2.DOFade(1, 0.8f);
            }, true);

            var step = (double)args[1];
            Txt_Step_3.text = step.ToString();
            Tran_Number_3.gameObject.SetActive(true);
            Txt_X_3.SetAlpha(0);
            DOVirtual.DelayedCall(0.5f, () =>
            {
                Txt_X_3.DOFade(1, 0.8f);
            }, true);
        }
        // The sound plays 0.5 s in, at the same moment the fades start, whichever rows were shown.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            AudioManager.instance.PlayAudio("sfx_defeat");
        }, true);
        DoAnim();
    }
    private void DoAnim()
    {
        // Buttons start at zero scale and the shade at zero alpha, so nothing shows before the
        // animation runs; the shade reaches 0.85 after 0.3 s.
        Btn_Home.transform.localScale = Vector3.zero;
        Btn_Retry.transform.localScale = Vector3.zero;
        Img_Shade.SetAlpha(0);
        Img_Shade.DOFade(0.85f, 0.3f);
        var seq = DOTween.Sequence();
        // Home pops from 0.1 s to 0.5 s and Retry from 0.4 s to 0.8 s, so the two overlap briefly.
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
        {
            AnimBtnScale(Btn_Home.transform);
        });
        seq.AppendInterval(0.3f);
        seq.AppendCallback(() =>
        {
            AnimBtnScale(Btn_Retry.transform);
        });
    }
    private static void AnimBtnScale(Transform btnTrans)
    {
        // Overshoots to 1.3 over 0.3 s with InOutBack, then settles back to 1 over 0.1 s.
        // Assigning onComplete directly replaces any callback already on that tween.
        btnTrans.DOScale(1.3f, 0.3f).SetEase(Ease.InOutBack).onComplete = () =>
        {
            btnTrans.DOScale(1f, 0.1f);
        };
    }
    private void OnHomeBtnClick()
    {
        ReturnBack("Page_City");
    }
    private void OnRetryBtnClick()
    {
        ReturnBack(ECacheViewLevel.Level_1, () =>
        {
            MessageDispatcher.SendMessage(DispatcherName.RETRY_GAME);
        });
    }
    protected override void OnRelease()
    {
    }
    protected override void OnAutoLoadedUIObj()
    {
        // Each path must match the page's hierarchy. Transform.Find returns null for a wrong path,
        // and calling GetComponent on that null throws NullReferenceException.
        Img_Shade = transform.Find("Img_Shade").GetComponent<Image>();
        Btn_Home = transform.Find("SafePanel/Btn_Home").GetComponent<MyButton>();
        Btn_Retry = transform.Find("SafePanel/Btn_Retry").GetComponent<MyButton>();
        Tran_Number_1 = transform.Find("SafePanel/Numbers/Tran_Number_1").GetComponent<Transform>();
        Txt_Step_1 = transform.Find("SafePanel/Numbers/Tran_Number_1/Txt_Step_1").GetComponent<Text>();
        Txt_X_1 = transform.Find("SafePanel/Numbers/Tran_Number_1/Txt_X_1").GetComponent<Text>();
        Tran_Number_2 = transform.Find("SafePanel/Numbers/Tran_Number_2").GetComponent<Transform>();
        Txt_Step_2 = transform.Find("SafePanel/Numbers/Tran_Number_2/Txt_Step_2").GetComponent<Text>();
        Txt_X_2 = transform.Find("SafePanel/Numbers/Tran_Number_2/Txt_X_2").GetComponent<Text>();
        Tran_Number_3 = transform.Find("SafePanel/Numbers/Tran_Number_3").GetComponent<Transform>();
        Txt_Step_3 = transform.Find("SafePanel/Numbers/Tran_Number_3/Txt_Step_3").GetComponent<Text>();
        Txt_X_3 = transform.Find("SafePanel/Numbers/Tran_Number_3/Txt_X_3").GetComponent<Text>();
        // Wiring runs only after every field has been found, because OnLoadedUIObj uses those
        // fields.
        this.OnLoadedUIObj();
    }
    protected override void OnAutoRelease()
    {
        // OnRelease runs before the fields are cleared, so it can still reach them.
        this.OnRelease();
        Img_Shade = null;
        Btn_Home = null;
        Btn_Retry = null;
        Tran_Number_1 = null;
        Txt_Step_1 = null;
        Txt_X_1 = null;
        Tran_Number_2 = null;
        Txt_Step_2 = null;
        Txt_X_2 = null;
        Tran_Number_3 = null;
        Txt_Step_3 = null;
        Txt_X_3 = null;
    }
}
