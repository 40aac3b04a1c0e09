/*
 * Keeps the player's save as a UserData object in memory and mirrors it to a JSON file at
 * PathTool.UserDataPath. On wake it reads the file, or builds a fresh save when no file exists.
 * Every mutator sets a dirty flag instead of writing at once. A repeating timer writes dirty data
 * asynchronously, and OnDestroy writes it synchronously. The _isSavingUserData flag keeps two
 * async writes from running at the same time.
 */
using ProtoBuf;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[ProtoContract]
public class UserData
{
    //psClient id.
    [ProtoMember(1, IsRequired = true)]
    public string UserId;

    //玩家名.
    [ProtoMember(2, IsRequired = true)]
    public string UserName;

    //已经完成的关卡
    [ProtoMember(3, IsRequired = true)]
    public Dictionary<int, LevelData> LevelDatas;

    //是否作弊
    [ProtoMember(4, IsRequired = true)]
    public bool IsCheating;

    //广告次数
    [ProtoMember(5, IsRequired = true)]
    public int AdsCount;

    /// <summary>
    /// Starting with an empty dictionary lets the level queries run on a save that has no levels
    /// yet.
    /// </summary>
    public UserData()
    {
        LevelDatas = new Dictionary<int, LevelData>();
    }

    /// <summary>
    /// Fills UserId from Unity's per-device identifier.
    /// </summary>
    public void SetDefaultData()
    {
        UserId = SystemInfo.deviceUniqueIdentifier;
    }

}

///UserDataManager，Client 存档的管理类.
[AutoCreateAfterResourcesInit]
public class UserDataManager : SingletonBehaviour<UserDataManager>
{
    //client userData.
    public UserData UserData = new UserData();

    //userData脏标记,如果设置为true则需要保存userData.
    private bool _userDataDirty = false;

    //是否正在保存用户数据.
    private bool _isSavingUserData = false;

    //玩家存档,上一次保存或读取的内容.
    private string _archive;


    //是否可以上传存档.
    private bool _canUploadArchive;

    #region 游戏生命周期
    /// <summary>
    /// Init runs first, so UserData is loaded before the resume hook or the save timer can use it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Init();

        GameManager.instance.HandleOnResume += OnResume;
        // The method is found by its string name, so renaming SaveUserDataToFileAsync silently
        // stops autosave. The first tick comes after 1 second, then one every 3 seconds.
        InvokeRepeating("SaveUserDataToFileAsync", 1f, 3f);
    }

    void OnDestroy()
    {
        LogUtil.Log("OnDestroy--Userdatamanager");
        // Uses the blocking write so the file is finished before the object is gone.
        SaveUserDataToFile();
    }
    #endregion

    private void Init()
    {
        LoadUserData();
    }

    /// 加载userData
    private void LoadUserData()
    {
        LogUtil.Log("加载玩家数据");

        if (!CheckExistLocalArchive())
        {
            LogUtil.Log("没有用户数据，新建用户数据");
            // A new save is marked dirty, so the first timer tick writes it to disk.
            CreateNewLocalArchive();
        }
        else
        {
            string archive = GetLocalArchive();
            // GetLocalArchive returns null for an empty file. The string overload then logs an
            // error and keeps the default UserData.
            LoadUserData(archive);
        }
    }

    //存档出现问题删除本地存档并creat new.
    public void DeleteArchiveAndCreateNew()
    {
        // Keeps only the current id; levels, cheating flag and ad count are reset.
        var id = UserData.UserId;
        CreateNewLocalArchive(id);
    }
    //用存档来加载
    private void LoadUserData(string archive)
    {
        if (string.IsNullOrEmpty(archive))
        {
            LogUtil.LogError("加载用户数据失败，存档为空!");
            return;
        }

        // Not marked dirty, since the object matches what is already on disk.
        UserData = JsonHelper.DeserializeObject<UserData>(archive);
    }

    //用userdata来load.
    public void LoadUserData(UserData data)
    {
        if (data == null)
        {
            LogUtil.LogError("加载用户数据失败，data为空!");
            return;
        }

        LogUtil.Log("重新加载用户数据!!!");
        UserData = data;
        // Data from outside the file is marked dirty so the next timer tick persists it.
        _userDataDirty = true;

        MessageDispatcher.SendMessage(DispatcherName.REFRESH_WINDOW);
    }

    private bool CheckExistLocalArchive()
    {
        return System.IO.File.Exists(PathTool.UserDataPath);
    }

    /// <summary>
    /// 新建新的本地存档
    /// </summary>
    /// <param name="userId"> 新的UserId; empty keeps the device identifier</param>
    private void CreateNewLocalArchive(string userId = "")
    {
        LogUtil.Log("新建用户数据");
        UserData = new UserData();
        UserData.SetDefaultData();
        if (!string.IsNullOrEmpty(userId))
            UserData.UserId = userId;
        // Listeners get this message before the dirty flag is set.
        MessageDispatcher.SendMessage(DispatcherName.CREATE_NEW_USER_DATA);

        _userDataDirty = true;
	}

    private void OnResume()
    {
        LogUtil.Log("OnResume --- UserDataManager");
    }

    //本地存档.
    #region 本地存取档.
    private void SaveUserDataToFileAsync()
    {
        // A timer tick with no changes does nothing.
        if (_userDataDirty && UserData != null)
        {
            string archive = JsonHelper.SerializeObject(UserData);
            SaveArchive(archive);
        }
    }

    private void SaveUserDataToFile()
    {
        LogUtil.Log("开始同步保存用户数据");
        if (_userDataDirty && UserData != null)
        {
            string archive = JsonHelper.SerializeObject(UserData);
            // Goes ahead even while an async write is pending, so the last changes reach the file.
            SaveArchive(archive, null, true);
            return;
        }
        LogUtil.Log("用户数据无改变,不做保存!");
    }

    public void SetUserDataDirty()
    {
        _userDataDirty = true;
    }

    /// <summary>
    /// Returns the last string that was read, saved or produced by GetArchiveRealTime, and null
    /// before any of these.
    /// </summary>
    public string GetArchive()
    {
        LogUtil.Log("获取UserData存档!");
        return _archive;
    }

    /// <summary>
    /// Serializes the live state and caches it without touching the dirty flag.
    /// </summary>
    public string GetArchiveRealTime()
    {
        LogUtil.Log("获取UserDataRealTime存档!");
        string archive = JsonHelper.SerializeObject(UserData);
        _archive = archive;
        return archive;
    }

    private string GetLocalArchive()
    {
        string archive = FileHelper.ReadStringFromFile(PathTool.UserDataPath, true);
        if (string.IsNullOrEmpty(archive))
        {
            LogUtil.LogError("客户端存档为空!!!!!");
            return null;
        }

        LogUtil.Log("获取本地存档!archive = " + archive);
        _archive = archive;
        return archive;
    }

    private void SaveArchive(string archive, Action onComplete = null, bool sync = false)
    {
        LogUtil.Log("保存存档,archive = " + archive);

        if (string.IsNullOrEmpty(archive))
        {
            LogUtil.LogError("设置客户端存失败,archive 为空!");
            return;
        }

        if (_isSavingUserData && !sync)
        {
            LogUtil.Log("设置客户端存档失败,正在保存存档!");
            return;
        }

        // The dirty flag is cleared before the write starts. Changes made while an async write
        // runs set it again and are saved on a later tick.
        _archive = archive;
        _userDataDirty = false;

        var path = PathTool.UserDataPath;
        if (sync)
        {
            FileHelper.WriteStringToFile(path, archive, true);
        }
        else
        {
            // Set only for async writes and cleared in the completion callback. Until then every
            // other async SaveArchive call returns early.
            _isSavingUserData = true;
            FileHelper.WriteStringToFileAsync(path, archive, () =>
            {
                _isSavingUserData = false;
                onComplete?.Invoke();
            }, true);
        }
    }

    #endregion

    #region 关卡信息相关
    /// <summary>
    /// Replaces all level progress with levels 1..n and random results. n is clamped to [0,
    /// MaxLevelId]; with MaxLevelId 50, an input of 80 gives 50 levels and -3 gives none.
    /// </summary>
    public void SetMaxPassedLevelId(int maxPassedLevelId)
    {
        UserData.LevelDatas.Clear();

        //随机完成步数(1-9).
        System.Random random = new System.Random();

        int maxLevelId = BattleHelper.MaxLevelId;
        maxPassedLevelId = maxPassedLevelId <= maxLevelId ? maxPassedLevelId : maxLevelId;
        maxPassedLevelId = maxPassedLevelId >= 0 ? maxPassedLevelId : 0;

        for (int i = 1; i <= maxPassedLevelId; i++)
        {
            // Next's upper bound is exclusive, so steps fall in 1–9 and CommitCount in 1–3.
            int stepCount = random.Next(1, 10);
            int star = random.Next(1, 4);//1-3 star.
            var info = new LevelData() { Id = i, StepCount = stepCount, CommitCount = star };

            UserData.LevelDatas.Add(i, info);

        }

        MessageDispatcher.SendMessage(null, DispatcherName.PASS_LEVEL, maxPassedLevelId);

        _userDataDirty = true;

    }

    public int GetMaxPassedLevelId()
    {
        if (UserData.LevelDatas.Count <= 0)
            return 0;

        // Sorting the keys and taking the last one gives the largest key; an empty save gives 0.
        return UserData.LevelDatas.Keys.OrderBy(item => item).Last();
    }
    /// <summary>
    /// 获取最大已解锁关卡Id.
    /// </summary>
    /// <returns></returns>
    public int GetMaxUnlockLevelId()
    {
        int maxLevelId = BattleHelper.MaxLevelId;
        // With 10 levels passed and MaxLevelId 50 this is 11. With 50 passed it would be 51 and is
        // clamped to 50.
        int maxUnlockLevelId = GetMaxPassedLevelId() + 1;
        maxUnlockLevelId = maxUnlockLevelId <= maxLevelId ? maxUnlockLevelId : maxLevelId;

        return maxUnlockLevelId;
    }

    /// <summary>
    /// check check levelId is unlocked.
    /// </summary>
    /// <param name="levelId"></param>
    /// <returns></returns>
    public bool CheckIsLevelUnlock(int levelId)
    {
        // There is no lower or upper bound check, so 0 and negative ids also count as unlocked.
        return levelId <= GetMaxPassedLevelId() + 1;
    }

    /// <summary>
    /// 检测是否通关所有关卡.
    /// </summary>
    /// <returns></returns>
    public bool CheckIsAllLevelPassed()
    {
        return GetMaxPassedLevelId() >= BattleHelper.MaxLevelId;
    }

    /// <summary>
    /// 检测关卡是否已经通过了.
    /// </summary>
    /// <param name="levelId"></param>
    /// <returns></returns>
    public bool CheckIsLevelPass(int levelId)
    {
        if (levelId <= 0)
        {
            LogUtil.LogError(string.Format("检测关卡是否已经通过失败,关卡Id不合法。levelId = {0}", levelId));
            return false;
        }

        // Compares with the highest passed id, not with dictionary membership. With keys {1,5},
        // level 3 counts as passed.
        return levelId <= GetMaxPassedLevelId();
    }

    public LevelData GetLevelData(int levelId)
    {
        LevelData data;
        // Leaves data at its default when the level has no entry.
        UserData.LevelDatas.TryGetValue(levelId, out data);
        return data;
    }

    public void UpdateLevelData(int passedLevelId, int stepCount, int commitCount)
    {
        LogUtil.Log(string.Format("更新关卡信息,passedLevelId = {0},stepCount = {1},star = {2}", passedLevelId, stepCount, commitCount));
        LevelData data;
        if (UserData.LevelDatas.TryGetValue(passedLevelId, out data))
        {
            // Keeps the lower value. With a stored StepCount of 7, a new count of 5 is recorded
            // and a new count of 9 is ignored; CommitCount follows the same rule.
            if (stepCount < data.StepCount)
            {
                data.StepCount = stepCount;
            }

            if (commitCount < data.CommitCount)
            {
                data.CommitCount = commitCount;
            }
        }
        else
        {
            UserData.LevelDatas.Add(passedLevelId, new LevelData() { Id = passedLevelId, StepCount = stepCount, CommitCount = commitCount });
        }
        // Both the new-entry and update paths mark dirty and send PASS_LEVEL, even when nothing
        // changed.
        _userDataDirty = true;
        MessageDispatcher.SendMessage(null, DispatcherName.PASS_LEVEL, passedLevelId);
    }

    public int GetTotalStepCount()
    {
        int totalStep = 0;
        // Sums the stored StepCount over all entries; an empty save gives 0.
        foreach (var item in UserData.LevelDatas.Values)
        {
            totalStep += item.StepCount;
        }
        return totalStep;
    }
    #endregion


    #region 作弊相关

    public void SetCheatingData(bool isTrue)
    {
        UserData.IsCheating = isTrue;
        // Only marks dirty; the value reaches disk on the next timer tick or on destroy.
        _userDataDirty = true;
    }
    #endregion

    #region 观看的广告次数.
    //广告次数+1.
    public void AddAdsCount()
    {
        // Increments without any limit and marks the save for the next write.
        UserData.AdsCount++;
        _userDataDirty = true;
    }
    #endregion
}
