/*
 * Victory popup. It shows the number passed in, plays the victory sound, pops in the Home, Retry
 * and Next buttons one after another, and spawns a fireworks particle effect between the shade and
 * the page. Each button first destroys the fireworks and then leaves through ReturnBack; Retry and
 * Next also send RETRY_GAME or START_NEXT. OnAutoLoadedUIObj finds the children by path and then
 * wires the buttons.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Page_BattleSuccess : UIBase
{
    public override EWindowType WindowType => EWindowType.Popup;
    public Image Img_Shade;
    public Text Txt_Step;
    public Text Txt_BestStep;
    public MyButton Btn_Home;
    public MyButton Btn_Retry;
    public MyButton Btn_Next;
    public Transform Tran_Fireworks;

    private GameObject _fireworksEffectObj;

    protected override void OnLoadedUIObj()
    {
        Btn_Home.onClick.AddListener(OnHomeBtnClick);
        Btn_Retry.onClick.AddListener(OnRetryBtnClick);
        Btn_Next.onClick.AddListener(OnNextBtnClick);
    }
    public override void InitData(object[] args)
    {
        // args[0] must be a boxed int, because unboxing a double or a long throws
        // InvalidCastException. A value of 7 shows as "7" in Txt_Step.
        var step = (int)args[0];
        Txt_Step.text = step.ToString();

        // The sound plays at once, not after the 0.5 s delay the defeat popup uses.
        AudioManager.instance.PlayAudio("sfx_victory");
        DoAnim();
        LoadFireworksEffect();
    }
    private void LoadFireworksEffect()
    {
        // The shade goes two below the page's SortingOrder and the particles one below it, so the
        // fireworks draw over the shade but under anything at SortingOrder itself. With
        // SortingOrder 10, the shade gets 8 and the particles get 9.
        Util.SetCanvasSortingOrder(Img_Shade.gameObject, this.SortingOrder - 2, true); 
        var effectObj = ResourceManager.instance.LoadAsset<GameObject>("particle_ui_fireworks");
        // The clone has no parent, so it is not removed with the page. _fireworksEffectObj keeps
        // it so each button can destroy it before leaving.
        effectObj = GameObject.Instantiate(effectObj);
        effectObj.transform.position = new Vector3(1.5f, -3f, 0f);
        Util.SetParticleLocalScale(effectObj, Vector3.one * 1.5f, true);
        Util.SetParticleSortingOrder(effectObj, this.SortingOrder - 1, true);
        Util.PlayParticleSystem(effectObj);
        _fireworksEffectObj = effectObj;
    }
    private void OnHomeBtnClick()
    {
        // The fireworks are destroyed before ReturnBack so they do not stay on screen after the
        // popup closes.
        Util.DestroyGameObject(_fireworksEffectObj);
        ReturnBack("Page_City");
    }
    private void OnRetryBtnClick()
    {
        Util.DestroyGameObject(_fireworksEffectObj);
        ReturnBack(ECacheViewLevel.Level_1, () =>
        {
            MessageDispatcher.SendMessage(DispatcherName.RETRY_GAME);
        });
    }

    private void OnNextBtnClick()
    {
        Util.DestroyGameObject(_fireworksEffectObj);
        ReturnBack(ECacheViewLevel.Level_1, () =>
        {
            MessageDispatcher.SendMessage(DispatcherName.START_NEXT);
        });
    }
    private void DoAnim()
    {
        Btn_Home.transform.localScale = Vector3.zero;
        Btn_Next.transform.localScale = Vector3.zero;
        Btn_Retry.transform.localScale = Vector3.zero;
        Img_Shade.SetAlpha(0);
        Img_Shade.DOFade(0.85f, 0.3f);
        // The buttons pop at 0.1 s, 0.4 s and 0.7 s (Home, Retry, Next), and each pop lasts 0.4 s.
        var seq = DOTween.Sequence();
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
        seq.AppendInterval(0.3f);
        seq.AppendCallback(() =>
        {
            AnimBtnScale(Btn_Next.transform);
        });
    }
    private static void AnimBtnScale(Transform btnTrans)
    {
        // The same two-step pop as the defeat popup: 1.3 with InOutBack over 0.3 s, then back to 1
        // over 0.1 s.
        btnTrans.DOScale(1.3f, 0.3f).SetEase(Ease.InOutBack).onComplete = () =>
        {
            btnTrans.DOScale(1f, 0.1f);
        };
    }
    protected override void OnRelease()
    {

    }
    protected override void OnAutoLoadedUIObj()
    {
        // Each path must match the page's hierarchy, or GetComponent throws on the null that Find
        // returns.
        Img_Shade = transform.Find("Img_Shade").GetComponent<Image>();
        Txt_Step = transform.Find("SafePanel/Txt_Step").GetComponent<Text>();
        Txt_BestStep = transform.Find("SafePanel/Best/Txt_BestStep").GetComponent<Text>();
        Btn_Home = transform.Find("SafePanel/Btn_Home").GetComponent<MyButton>();
        Btn_Retry = transform.Find("SafePanel/Btn_Retry").GetComponent<MyButton>();
        Btn_Next = transform.Find("SafePanel/Btn_Next").GetComponent<MyButton>();
        Tran_Fireworks = transform.Find("SafePanel/Tran_Fireworks").GetComponent<Transform>();
        this.OnLoadedUIObj();
    }
    protected override void OnAutoRelease()
    {
        this.OnRelease();
        Img_Shade = null;
        Txt_Step = null;
        Txt_BestStep = null;
        Btn_Home = null;
        Btn_Retry = null;
        Btn_Next = null;
        Tran_Fireworks = null;
    }
}
