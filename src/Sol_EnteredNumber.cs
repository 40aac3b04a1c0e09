/*
 * Shows one entered number in a slot, with its operator text inside a frame whose sprite follows
 * the number's colour. Initialization builds the slot from a prefab with the content hidden, and
 * InitData fills it. DoInAnimation slides and fades the content in from the right, and
 * StopAnimation kills those tweens. DoFlyAnimation detaches the whole slot and moves it to a
 * target while shrinking and fading. Index records the slot position and is changed through
 * UpdateIndex.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Sol_EnteredNumber : MonoBehaviour
{
    public Transform Tran_Content;
    public Image Img_Frame;
    public Text Txt_Number;

    public EnteredNumberData Data { get; private set; }

    public int Index { get; private set; }

    void OnLoadedUIObj()
    {
        // The content stays hidden until DoInAnimation turns it on.
        Tran_Content.gameObject.SetActive(false);
    }

    #region 初始化

    public void InitData(EnteredNumberData data, int index)
    {
        Data = data;
        Index = index;

        Txt_Number.text = data.Data.OperatorNumberStr;
        SpriteLoader.instance.LoadSprite(Img_Frame,
            GetColorSpriteName(data.Data.ColorType));
    }

    #endregion

    public void UpdateIndex(int index)
    {
        Index = index;
    }

    #region 相关方法

    private string GetColorSpriteName(ENumberColor colorType)
    {
        string spriteName = "";

        // Red maps to frame_5, Yellow frame_6, Blue frame_7, Green frame_8, Orange frame_9, Purple
        // frame_10, and DefaultColor frame_4.
        if (colorType == ENumberColor.Red)
        {
            spriteName = "frame_5";
        }
        else if (colorType == ENumberColor.Yellow)
        {
            spriteName = "frame_6";
        }
        else if (colorType == ENumberColor.Blue)
        {
            spriteName = "frame_7";
        }
        else if (colorType == ENumberColor.Green)
        {
            spriteName = "frame_8";
        }
        else if (colorType == ENumberColor.Orange)
        {
            spriteName = "frame_9";
        }
        else if (colorType == ENumberColor.Purple)
        {
            spriteName = "frame_10";
        }
        else if (colorType == ENumberColor.DefaultColor)
        {
            spriteName = "frame_4";
        }

        return spriteName;
    }

    public void DoInAnimation(System.Action onComplete, int sortingOrder)
    {
        float animTime = 0.4f;
        Tran_Content.gameObject.SetActive(true);
        // Starts 200 units to the right and fully transparent. Over 0.4 s it moves to the local
        // origin while both alphas rise to 1.
        Tran_Content.localPosition = new Vector3(200f, 0f, 0f);
        Txt_Number.SetAlpha(0f);
        Img_Frame.SetAlpha(0f);
        Txt_Number.DOFade(1f, animTime);
        Img_Frame.DOFade(1f, animTime);

        // A temporary canvas one order above sortingOrder keeps the sliding content over its
        // neighbours. It is removed only when the move completes.
        Util.SetCanvasSortingOrder(Tran_Content.gameObject, sortingOrder + 1, true);

        Tran_Content.DOLocalMove(Vector3.zero, animTime)
            .onComplete = () =>
        {
            // If StopAnimation kills the move first, DOTween's DOKill skips onComplete. The canvas
            // then stays and the callback never fires.
            Util.DestroyCanvas(Tran_Content.gameObject);
            onComplete?.Invoke();
        };
    }

    public void StopAnimation()
    {
        Txt_Number.DOKill();
        Img_Frame.DOKill();
        Tran_Content.DOKill();
    }

    public void DoFlyAnimation(System.Action onComplete, int sortingOrder, Transform target)
    {
        float animTime = 0.3f;
        Tran_Content.DOKill();
        // Reparents to the grandparent with the world position kept, so the original parent's
        // layout no longer places the slot. This needs the current parent to have a parent.
        transform.SetParent(transform.parent.parent);
        // Alphas reset to 1, so the fade to 0.4 starts from full even if the in-animation was cut
        // off mid-fade.
        Txt_Number.SetAlpha(1f);
        Img_Frame.SetAlpha(1f);
        Util.SetCanvasSortingOrder(Tran_Content.gameObject, sortingOrder + 1, true);
        Txt_Number.DOFade(0.4f, animTime);
        Img_Frame.DOFade(0.4f, animTime);
        // Over 0.3 s the slot halves in size and flies to the target's world position. onComplete
        // fires when the move ends, and the canvas added above stays in place.
        transform.DOScale(0.5f, animTime);
        transform.DOMove(target.position, animTime)
            .SetEase(Ease.InOutCirc)
                .onComplete = () =>
            {
                onComplete?.Invoke();
            };
    }

    #endregion

    /// <summary>
    /// 创建控件
    /// </summary>
    public static Sol_EnteredNumber Initialization(string assetName, Transform parent = null,
        bool setFormatTransformInfo = true, bool active = true)
    {
        GameObject go = ResourceManager.instance.LoadAsset<GameObject>(assetName);
        go = Instantiate(go);

        if (parent != null)
        {
            // SetParent keeps the world position unless the reset below puts the slot at the
            // parent's origin at unit scale.
            go.transform.SetParent(parent);

            if (setFormatTransformInfo)
            {
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }
        }

        go.gameObject.SetActive(active);

        // Fields are filled by path after AddComponent. OnLoadedUIObj runs only after Tran_Content
        // is set, because it hides that content.
        Sol_EnteredNumber enteredNumber = go.AddComponent<Sol_EnteredNumber>();
        enteredNumber.Tran_Content = go.transform.Find("Tran_Content").GetComponent<Transform>();
        enteredNumber.Img_Frame = go.transform.Find("Tran_Content/Img_Frame").GetComponent<Image>();
        enteredNumber.Txt_Number = go.transform.Find("Tran_Content/Txt_Number").GetComponent<Text>();

        enteredNumber.OnLoadedUIObj();

        return enteredNumber;
    }
}
