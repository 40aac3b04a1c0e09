/*
 * Shows a target number on a colour-coded badge beside a changeable current number. Initialization
 * instantiates the prefab, attaches this component, finds its three child controls by path and
 * returns it. InitData sets the target, the current value and both colours, and the
 * UpdateCurrentNumber overloads change the current value afterwards. IsSuccess compares current to
 * target exactly. DoValueScaleAnim pulses the current text, and LoadValueTextPos lays that text
 * out centred, right-aligned or left-aligned.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Sol_CurrentValue : MonoBehaviour
{
    public Image Img_Bg_Target;
    public Text Txt_Target;
    public Text Txt_Current;

    public double TargetNumber { get; private set; }
    public ENumberColor TargetColorType { get; private set; }

    public double CurrentNumber { get; private set; }
    public ENumberColor CurrentColorType { get; private set; }

    void OnLoadedUIObj()
    {
    }

    #region 初始化

    public void InitData(double currentNumber, double targetNumber, ENumberColor targetColorType, ENumberColor currentColorType)
    {
        CurrentNumber = currentNumber;
        TargetNumber = targetNumber;
        TargetColorType = targetColorType;
        CurrentColorType = currentColorType;

        Txt_Target.text = targetNumber.ToString();
        // The badge sprite comes from the target colour only. The current colour is stored but
        // changes no sprite here.
        SpriteLoader.instance.LoadSprite(Img_Bg_Target, GetTargetColorSpriteName(targetColorType));
        UpdateCurrentNumber();
    }

    #endregion

    #region 更新当前值展示

    public void UpdateCurrentNumber(double number, ENumberColor colorType)
    {
        CurrentNumber = number;
        CurrentColorType = colorType;

        // Only the text is redrawn. The colour passed in is kept in CurrentColorType.
        UpdateCurrentNumber();
    }

    public void UpdateCurrentNumber(double number)
    {
        CurrentNumber = number;
        UpdateCurrentNumber();
    }

    private void UpdateCurrentNumber()
    {
        // Uses the default double formatting, so 2.5 shows as "2.5" and 3 shows as "3".
        Txt_Current.text = CurrentNumber.ToString();
    }

    #endregion

    public bool IsSuccess()
    {
        // Exact double equality, so a current value of 0.30000000000000004 does not match a target
        // of 0.3.
        return CurrentNumber == TargetNumber;
    }

    public void DoValueScaleAnim()
    {
        // Scales to 1.3 over 0.15 s and then back, 0.3 s in all, because a yoyo loop count of 2 is
        // one out and one return. The return goes to whatever scale the text had before.
        Txt_Current.transform.DOScale(1.3f, 0.15f).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// pos 0 uses an 800-wide box centred at x 5. pos 1 uses a 400-wide box pivoted on its right
    /// edge at x 50, so the text grows leftward. pos 2 pivots on the left edge at x -50 and grows
    /// rightward. All three sit at y -88, and any other value leaves the layout unchanged.
    /// </summary>
    public void LoadValueTextPos(int pos)
    {
        if (pos == 0)
        {
            Txt_Current.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(800f, 150f);
            Txt_Current.transform.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            Txt_Current.transform.localPosition = new Vector3(5f, -88f);
            Txt_Current.alignment = TextAnchor.MiddleCenter;
        }
        else if (pos == 1)
        {
            Txt_Current.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 150f);
            Txt_Current.transform.GetComponent<RectTransform>().pivot = new Vector2(1f, 0.5f);
            Txt_Current.alignment = TextAnchor.MiddleRight;
            Txt_Current.transform.localPosition = new Vector3(50f, -88f);
        }
        else if (pos == 2)
        {
            Txt_Current.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 150f);
            Txt_Current.transform.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
            Txt_Current.alignment = TextAnchor.MiddleLeft;
            Txt_Current.transform.localPosition = new Vector3(-50f, -88f);
        }
    }

    #region 相关方法

    private string GetTargetColorSpriteName(ENumberColor colorType)
    {
        string spriteName = "";

        // Maps each colour to its badge: Red is icon_7, Yellow icon_8, Blue icon_9, Green icon_10,
        // Orange icon_11, Purple icon_12, and DefaultColor icon_6.
        if (colorType == ENumberColor.Red)
        {
            spriteName = "icon_7";
        }
        else if (colorType == ENumberColor.Yellow)
        {
            spriteName = "icon_8";
        }
        else if (colorType == ENumberColor.Blue)
        {
            spriteName = "icon_9";
        }
        else if (colorType == ENumberColor.Green)
        {
            spriteName = "icon_10";
        }
        else if (colorType == ENumberColor.Orange)
        {
            spriteName = "icon_11";
        }
        else if (colorType == ENumberColor.Purple)
        {
            spriteName = "icon_12";
        }
        else if (colorType == ENumberColor.DefaultColor)
        {
            spriteName = "icon_6";
        }

        return spriteName;
    }

    #endregion

    /// <summary>
    /// 创建控件
    /// </summary>
    public static Sol_CurrentValue Initialization(string assetName, Transform parent = null, bool setFormatTransformInfo = true, bool active = true)
    {
        // The loaded asset serves only as a template. Instantiate makes the copy that is parented
        // and returned.
        GameObject go = ResourceManager.instance.LoadAsset<GameObject>(assetName);
        go = Instantiate(go);

        if (parent != null)
        {
            // SetParent keeps the world position. The reset below moves the copy to the parent's
            // origin at unit scale.
            go.transform.SetParent(parent);

            if (setFormatTransformInfo)
            {
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }
        }

        go.gameObject.SetActive(active);

        // The component is added at runtime, so its fields are filled by path lookup here instead
        // of being set on the prefab.
        Sol_CurrentValue currentValue = go.AddComponent<Sol_CurrentValue>();
        currentValue.Img_Bg_Target = go.transform.Find("Target/Img_Bg_Target").GetComponent<Image>();
        currentValue.Txt_Target = go.transform.Find("Target/Txt_Target").GetComponent<Text>();
        currentValue.Txt_Current = go.transform.Find("Current/Txt_Current").GetComponent<Text>();

        currentValue.OnLoadedUIObj();

        return currentValue;
    }
}
