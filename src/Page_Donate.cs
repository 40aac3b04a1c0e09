/*
 * Supporter list popup with an animated shade. It creates one Sol_Donate item per entry in
 * ConfigDonateData, with the largest Donate amount first. The back button leaves through
 * ReturnBack, and release only clears the two references.
 */
using System.Linq;
using UnityEngine;

public class Page_Donate :  UIBase
{
    public override EWindowType WindowType => EWindowType.Popup;
    protected override bool IsShowShade => true;
    protected override bool IsPlayShadeAnimation => true;
    public Transform Tran_Donates;
    public MyButton Btn_Back;
    protected override void OnLoadedUIObj()
    {
        Btn_Back.onClick.AddListener(() =>
        {
            ReturnBack(ECacheViewLevel.Level_1);
        });
    }
    public override void InitData(object[] args)
    {
        LoadDonateList();
    }
    private void LoadDonateList()
    {
        // Donate is held as text and parsed as a double for the sort, so every entry must hold a
        // number or double.Parse throws FormatException. For example, "5", "50" and "20" sort as
        // 50, 20, 5. Equal amounts keep config order because OrderByDescending is stable.
        var donateItems = ConfigUtil.ConfigDonateData.Values.OrderByDescending(item =>
        {
            return double.Parse(item.Donate);
        });
        // Items are created in sorted order, so their sibling order under Tran_Donates follows the
        // amounts.
        foreach(var item in donateItems)
        {
            var sol = Sol_Donate.Initialization("Sol_Donate",Tran_Donates);
            sol.InitData(item);
        }
    }
    protected override void OnRelease()
    {

    }
    protected override void OnAutoLoadedUIObj()
    {
        this.Tran_Donates = transform.Find("SafePanel/Sccr_Donates/Tran_Donates").GetComponent<Transform>();
        Btn_Back = transform.Find("SafePanel/Btn_Back").GetComponent<MyButton>();
        this.OnLoadedUIObj();
    }
    protected override void OnAutoRelease()
    {
        this.OnRelease();
        this.Tran_Donates = null;
        this.Btn_Back = null;
    }
}
