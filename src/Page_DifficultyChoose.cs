/*
 * Difficulty picker that builds one Sol_Difficulty item for each difficulty from 1 to 3. It shows
 * Img_Cheating only when the user data has IsCheating set, and opens Page_LevelList when an
 * unlocked item is picked. It listens for PASS_LEVEL from load until OnRelease, and each such
 * message rebuilds the items from current data.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Page_DifficultyChoose : UIBase
{
    public MyButton Btn_Back;
    public Image Img_Cheating;
    public Transform Tran_Difficulties;

    protected override void OnLoadedUIObj()
    {
        Btn_Back.onClick.AddListener(() =>
        {
            ReturnBack(ECacheViewLevel.Level_1);      
        });
        // Added here and removed in OnRelease, which OnAutoRelease calls, so the listener goes
        // away when the UI is released.
        MessageDispatcher.AddListener(DispatcherName.PASS_LEVEL, OnReceivedPassedLevelMsg);    
    }

    private void OnReceivedPassedLevelMsg(IMessage msg)
    {
        LoadDifficulties();
    }

    protected override void OnRelease()
    {
        MessageDispatcher.RemoveListener(DispatcherName.PASS_LEVEL, OnReceivedPassedLevelMsg); 
    }

    public override void InitData(object[] args)
    {
        LoadCheatingInfo();
        LoadDifficulties();
    }

    private void LoadCheatingInfo()
    {
       Img_Cheating.gameObject.SetActive(UserDataManager.instance.UserData.IsCheating);
    }

    private void LoadDifficulties()
    {
        // Old items are destroyed first, so a rebuild on PASS_LEVEL replaces the list instead of
        // adding three more items.
        Tran_Difficulties.DestroyAllChild();
        var diffcultyMax = 3; 
        for(var diff = 1; diff <= diffcultyMax; diff++)
        {
            // Each item receives its difficulty before its click handler is set; for example, the
            // second pass creates the item for difficulty 2.
            var item = Sol_Difficulty.Initialization("Sol_Difficulty", Tran_Difficulties);
		    item.InitData(diff);
            item.HandleClick = OnDifficultyItemClick;
        }
    }

    private void OnDifficultyItemClick(Sol_Difficulty sol)
    {
        // Clicks on items whose IsUnlock is false do nothing.
        if (!sol.IsUnlock)
            return;
        var difficulty = sol.Difficulty;  
        LogUtil.Log(string.Format("OnDifficultyItemClick,Difficulty = {0}", difficulty));  
        // The chosen difficulty is the only argument that Page_LevelList receives.
        UIController.instance.ChangeWindow("Page_LevelList", new object[] { difficulty });
    }

    protected override void OnAutoLoadedUIObj()
    {
         Btn_Back = transform.Find("SafePanel/TopLeft/Btn_Back").GetComponent<MyButton>();
        Img_Cheating = transform.Find("SafePanel/Img_Cheating").GetComponent<Image>();
        Tran_Difficulties = transform.Find("SafePanel/Tran_Difficulties").GetComponent<Transform>();
        this.OnLoadedUIObj();
    }

    protected override void OnAutoRelease()
    {
        this.OnRelease();
        Btn_Back = null;
        Img_Cheating = null;
        Tran_Difficulties = null;
    }
}
