/*
 * Wraps Unity's PlayerPrefs in typed get and set calls and builds the game's saved player data on
 * top of them: score, settings flags, timestamps, counters and small lists or maps. Every value
 * goes through SetValue and GetValue, which store only strings, ints and floats; bools are kept as
 * the strings "True" or "False". Lists are saved as one string joined with '|', while the skip and
 * audio maps use "key=value" pairs joined with '&'. DoAnotherDayCheck compares the saved exit time
 * with now and clears the daily data when the day has changed. Audio intervals are also held in a
 * static dictionary that is loaded from prefs on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public  static class MemoryHelper
{
    public static void DeleteAll()
    {
        Debug.Log("删除所有PlayerPrefs缓存!");
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Picks the PlayerPrefs setter from the runtime type of value. A bool is saved with ToString,
    /// so true becomes the string "True" and GetValue&lt;bool&gt; must read it back as a string.
    /// Any other type is only logged and nothing is written.
    /// </summary>
    public static void SetValue<T>(string key, T value)
    {
        if (value is string)
        {
            PlayerPrefs.SetString(key, value.ToString());
        }
        else if (value is int)
        {
            PlayerPrefs.SetInt(key, Convert.ToInt32(value));
        }
        else if (value is float)
        {
            PlayerPrefs.SetFloat(key, Convert.ToSingle(value));
        }
        else if (value is bool)
        {
            PlayerPrefs.SetString(key, value.ToString());
        }
        else
        {
            LogUtil.Log("Set memory value error,invalid value type : " + typeof(T).Name);
        }
    }

    /// <summary>
    /// A missing key returns default(T), which is 0 for int, false for bool and null for string.
    /// Callers rely on this: AddScore and the battle counters start from 0 with no special case.
    /// </summary>
    public static T GetValue<T>(string key)
    {
        if (!HasKey(key))
        {
            return default(T);
        }
        var type = typeof(T);
        object value = null;
        if (type == typeof(string))
        {
            value = PlayerPrefs.GetString(key);
        }
        else if (type == typeof(int))
        {
            value = PlayerPrefs.GetInt(key);
        }
        else if (type == typeof(float))
        {
            value = PlayerPrefs.GetFloat(key);
        }
        else if (type == typeof(bool))
        {
            // The bool is true only for the exact string "True", which is what bool.ToString gives
            // in SetValue; any other stored text reads as false.
            value = PlayerPrefs.GetString(key).Equals("True");
        }
        else
        {
            LogUtil.Log("Get memory value error,invalid T type : " + typeof(T).Name);
            return default(T);
        }
        // value is already boxed as exactly T for each of the four handled types, so this unboxing
        // cast matches.
        return (T)value;
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        if (!HasKey(key))
        {
            return;
        }
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// With no saved score, GetScore returns 0, so AddScore(10) stores 10; a second AddScore(5)
    /// then stores 15.
    /// </summary>
    public static void AddScore(int score)
    {
        int cache = GetScore();
        cache += score;
        SetValue("score", cache);
    }

    public static int GetScore()
    {
        return GetValue<int>("score");
    }

    public static  bool HasKeyUsername()
    {
        return HasKey("username");
    }

    public static string GetUserName()
    {
        return GetValue<string>("username");
    }

    public static void SetUserName(string username)
    {
        SetValue("username", username);
    }

    public static void SetUserSex(string sex)
    {
        SetValue("isMale", sex);
    }

    public static String SetPortrait()
    {
        return GetValue<string>("portrait");
    }

    public static String GetPortrait()
    {
        return GetValue<string>("portrait");
    }

    public static void SetBgMusicState(bool bgMusicState)
    {
        SetValue("bgMusicState", bgMusicState);
    }

    public static bool GetBgMusicState()
    {
        return GetValue<bool>("bgMusicState");
    }

    public static void SetEffectMusicState(bool effectMusicState)
    {
        SetValue("effectMusicState", effectMusicState);
    }

    public static bool GetEffectMusicState()
    {
        return GetValue<bool>("effectMusicState");
    }

    public static void SetBattleEnergyFlag(bool shouldDeduct)
    {
        SetValue("shouldDeduct", shouldDeduct);
    }

    public static bool GetBattleEnergyFlag()
    {
        return GetValue<bool>("shouldDeduct");
    }

    /// <summary>
    /// 依据给出的数值修改缓存中保存的体力值上限之外的值
    /// </summary>
    /// <param name="change"></param>
    public static  void ChangeOverstepEnergy(int change)
    {
        var currCacheEnergy = GetOverstepEnergy();
        // Example: a stored value of 2 and change = -5 gives -3, which is then raised to 0 before
        // it is saved.
        var newValue = currCacheEnergy + change;
        //体力值下限为0
        newValue = newValue >= 0 ? newValue : 0;
        SetOverstepEnergy(newValue);

    }

    private  static void SetOverstepEnergy(int overstepEnergy)
    {
        LogUtil.Log($"设置超出上限的体力值，overstepEnergy = {overstepEnergy}");
        SetValue("overstepEnergy", overstepEnergy);
    }

    public static int GetOverstepEnergy()
    {
        return GetValue<int>("overstepEnergy");
    }

    /// <summary>
    /// Ids already in the saved list are skipped, because AddStringListCache is called with
    /// addDuplicated left false.
    /// </summary>
    public static  void AddAwardId(List<string> awardIds)
    {
        AddStringListCache("AwardIdList",awardIds);
    }

    public static void RemoveAwardId(List<string> awardId)
    {
        RemoveStringListCache("AwardIdList",awardId);
    }

    /// <summary>
    /// Returns the raw '|'-joined string, not a split list; for example "a|b" is returned as is.
    /// </summary>
    public static string GetAwardIdList()
    {
        return GetValue<string>("AwardIdList");
    }

    private static void SetAwardIdList(string awardIdList)
    {
        SetValue("AwardIdList",awardIdList);
    }

    /// <summary>
    /// 往目标缓存时添加字符串
    /// </summary>
    /// <param name="key"></param>
    /// <param name="targetCaches"></param>
    /// <param name="addDuplicated">是否允许重复添加</param>
    private static void AddStringListCache(string key, List<string> targetCaches,bool addDuplicated = false)
    {
        // A null or empty input returns before anything is read, so the stored string is left
        // untouched.
        if (targetCaches==null || targetCaches.Count<=0)
        {
            return;
        }
        List<string> currCaches = GetStringListCache(key);
        var toAdds = new List<string>();
        foreach (var targetCache in targetCaches)
        {
            // Only the list that was already stored is checked here, because toAdds is merged into
            // currCaches after the loop.
            if (addDuplicated || !currCaches.Contains(targetCache))
            {
                toAdds.Add(targetCache);
            }
        }
        currCaches.AddRange(toAdds);
        // The whole list is rebuilt and saved again. Entries must not contain '|', or they would
        // split into several entries the next time the list is read.
        GenCachedStr(key,currCaches);
    }

    /// <summary>
    /// 获取目标缓存
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private static List<string> GetStringListCache(string key)
    {

        // A missing or empty key gives an empty list rather than null, so callers can call Find,
        // RemoveAll or Add on it at once.
        List<string> res = new List<string>();
        string currCachedData = GetValue<string>(key);
        if (!string.IsNullOrEmpty(currCachedData))
        {
            res = currCachedData.Split('|').ToList();
        }
 
        return res;
    }

    private static void RemoveStringListCache(string key, List<string> targetStrings)
    {
        if (string.IsNullOrEmpty(key)||targetStrings==null||targetStrings.Count<=0)
        {
            return;
        }
        var cachedData = GetValue<string>(key);
        if (string.IsNullOrEmpty(cachedData))
        {
            return;
        }
        // Every copy of each target string is removed, not just the first one.
        var list = cachedData.Split('|').ToList();
        
        foreach (var targetStr in targetStrings)
        {
            //通过RemoveAt来移除元素会导致计数器无效，请使用for循环。
            for (int i = 0; i < list.Count; i++)
            {
                if (targetStr == list[i])
                {
                    list.Remove(list[i]);
                    // Stepping the index back after a removal makes the next pass look at the
                    // element that moved into slot i, so neighbouring copies such as "x|x" are
                    // both removed.
                    i--;
                }
                
            }
            
        }
        
        GenCachedStr(key,list);

    }

    /// <summary>
    /// Joins with '|' and no trailing separator, so ["a","b","c"] becomes "a|b|c". An empty list
    /// gives "", and GetStringListCache reads that back as an empty list.
    /// </summary>
    private static string GenCachedStr(List<string> ls)
    {
        StringBuilder sb = new StringBuilder();
           
        int count = ls.Count;
        for (int i = 0; i < count; i++)
        {
            if (i==0)
            {
                sb.Append(ls[i]);
            }
            else
            {
                sb.Append("|" + ls[i]);
            }
        }

        return sb.ToString();
    }

    private static void GenCachedStr(string key, List<string> ls)
    {
        var data = GenCachedStr(ls);
        SetValue(key,data);
    }


    public static void AddOpenedAnnouncement(List<string> announcementIds)
    {
        AddStringListCache("OpenedAnnouncement",announcementIds);
    }


    public static void RemoveOpenedAnnouncement(List<string> announcementIds)
    {
        RemoveStringListCache("OpenedAnnouncement",announcementIds);
    }

    public static void RemoveAllOpenedAnnouncement()
    {
        DeleteKey("OpenedAnnouncement");
    }

    /// <summary>
    /// Returns an empty list when nothing is stored.
    /// </summary>
    public static List<string> GetAllOpenedAnnouncement()
    {
        List<string> res = new List<string>();
        var cachedStrs = GetValue<string>("OpenedAnnouncement");
        if (string.IsNullOrEmpty(cachedStrs))
        {
            return res;
        }        
        res = cachedStrs.Split('|').ToList();
        return res;
    }

    public static void AddPopupAnnouncement(List<string> ids)
    {
        AddStringListCache("PopupAnnouncement",ids);
    }

    public static void RemovePopupAnnouncement(List<string> ids)
    {
        RemoveStringListCache("PopupAnnouncement",ids);
    }

    /// <summary>
    /// Unlike GetAllOpenedAnnouncement, this returns null instead of an empty list when nothing is
    /// stored, so callers must check for null.
    /// </summary>
    public static List<string> GetAllPopupAnnouncement()
    {
        var currCached = GetValue<string>("PopupAnnouncement");
        if (string.IsNullOrEmpty(currCached))
        {
            return null;
        }
        return currCached.Split('|').ToList();
    }

    public static void RemoveAllPopupAnnouncement()
    {
        DeleteKey("PopupAnnouncement");
    }

    /// <summary>
    /// 设置本次游戏开始时间
    /// </summary>
    public static void SetLastGameTime()
    {
        // The timestamp is stored as a string because SetValue has no long branch.
        SetValue("GameStartTime",TimeHelper.NowTimestamp.ToString());
    }

    /// <summary>
    /// 获取上次游戏开始时间
    /// </summary>
    /// <returns></returns>
    public static long GetLastGameTime()
    {

        var str = GetValue<string>("GameStartTime");
        if (string.IsNullOrEmpty(str))
        {
            // When no start time has been saved, the current time is returned, so a first run
            // looks like a game that started just now.
            return TimeHelper.NowTimestamp;
        }
        else
        {
            return long.Parse(str);
        }
        
    }

    /// <summary>
    /// 在新的一天时清除弹窗公告、签到开启状态、关卡前广告信息以及今日战斗进入、暂停、结束次数
    /// </summary>
    public static  void DoAnotherDayCheck()
    {
        var currTime = TimeHelper.NowTimestamp;
        // GetGameExitTime returns 0 when no exit time was saved. The result therefore depends on
        // how TimeHelper.CheckIsTheSameDay handles a zero timestamp.
        bool isTheSameDay = TimeHelper.CheckIsTheSameDay(GetGameExitTime(), currTime);
        if (!isTheSameDay)
        {
            // Only the data tied to one day is cleared here: popup announcements, the daily sign
            // open flag, pre-level ads info and the three battle counters. The sign timestamp and
            // the count of continuous days are kept.
            RemoveAllPopupAnnouncement();
            SetDailySignOpen(false);
            DeletePreLevelAdsInfoList();
            DeleteEnterBattleTimes();
            DeleteBattlePauseTimes();
            DeleteBattleOverTimes();
        }
    }

    /// <summary>
    /// 暂时默认为开启
    /// </summary>
    public static void InitSettings()
    {
        // Defaults are written only for keys that are missing, so a choice the player saved
        // earlier is not overwritten.
        if (!HasKey("MusicState"))
        {
            SetMusicState(true);
        }
        if (!HasKey("SoundState"))
        {
            SetSoundState(true);
        }
        if (!HasKey("HintState"))
        {
            SetHintState(true);
        }

    }

    public static void SetMusicState(bool open)
    {
        LogUtil.Log($"SetMusicState,open = {open}");
        SetValue("MusicState", open);
    }

    public static bool GetMusicState()
    {
        return GetValue<bool>("MusicState");
    }

    public static  void SetSoundState(bool open)
    {

        SetValue("SoundState", open);
    }

    public static bool GetSoundState()
    {

        return GetValue<bool>("SoundState"); 

    }

    public static  void SetHintState(bool open)
    {

        SetValue("HintState", open);
    }

    public static bool IsHintOpen()
    {

        return GetValue<bool>("HintState");
    }

    public static  void SetLanguageType(ELanguageType languageType)
    {
        // The enum is saved by name, and GetLanguageType parses that name back with Enum.Parse.
        SetValue("LanguageType", languageType.ToString());

    }

    public static ELanguageType GetLanguageType()
    {
        var str = GetValue<string>("LanguageType");
        if (string.IsNullOrEmpty(str))
        {
            // When nothing has been saved, Zh_cn is the default language.
            return ELanguageType.Zh_cn;
        }
        
        return (ELanguageType)Enum.Parse(typeof(ELanguageType), str);
    }

    public static void SetAdCoolTime()
    {

        // Reads the cooldown length in seconds from the global config and saves the moment it ends
        // as a timestamp string, not the length itself.
        int adCoolTime = int.Parse(ConfigUtil.ConfigGlobalData["AdCoolTime"].Value);
        var timestamp =
            TimeHelper.ConvertDateTimeToTimestamp(TimeHelper.Now.AddSeconds(adCoolTime));
        SetValue("AdCoolTime", timestamp.ToString());
    }

    /// <summary>
    /// 获取广告冷却剩余时间，单位秒
    /// </summary>
    /// <returns></returns>
    public static long GetAdCoolRestTime()
    {
        string cacheStr = GetValue<string>("AdCoolTime");
        if (string.IsNullOrEmpty(cacheStr))
        {
            return 0;
        }
        var cacheDate = TimeHelper.ConvertTimestampToDateTime(long.Parse(cacheStr));
        // The remaining time is the saved end time minus now. Once the end has passed the result
        // is negative, and the cast to long drops the fractional seconds.
        var timeSpan = cacheDate - TimeHelper.Now;
        return (long)timeSpan.TotalSeconds;
    }

    public static void SetGameExitTime()
    {
        var timestamp = TimeHelper.NowTimestamp;
        LogUtil.Log($"设置游戏关闭时间,time = {timestamp}");
        SetValue("GameExitTime",timestamp.ToString());
    }

    public static long GetGameExitTime()
    {
        // TryParse leaves timestamp at 0 when the key is missing or the text is not a number, so
        // this method never throws.
        long.TryParse(GetValue<string>("GameExitTime"), out var timestamp);
        return timestamp;
    }

    public static bool CheckHasPlayGameToday()
    {
        var exitTimestamp = GetGameExitTime();
        var nowTimestamp = TimeHelper.NowTimestamp;
        return TimeHelper.CheckIsTheSameDay(exitTimestamp, nowTimestamp);
    }

    public static void ClearSkipTimesInfo()
    {
        DeleteKey("SkipTimesInfo");
    }

    /// <summary>
    /// Adds one to the skip count for the given difficulty and saves the whole map again as
    /// "difficulty=count" pairs joined with '&amp;'.
    /// </summary>
    public static void SetSkipTimesInfo(int difficulty)
    {
        string GenStr(Dictionary<int, int> dic)
        {
            var sb = new StringBuilder();
            var midIndex = 0;
            var count = dic.Count;
            foreach (var pair in dic)
            {
                // The '&' goes after every pair except the last, so {1:2, 3:1} becomes "1=2&3=1".
                sb.Append(midIndex < count-1 ? $"{pair.Key}={pair.Value}&" : $"{pair.Key}={pair.Value}");
                midIndex++;
            }

            return sb.ToString();
        }

        var endStr = "";
        var tempDif = GetSkipTimesInfo();
        
        if (tempDif == null || tempDif.Count <= 0)
        {
            tempDif = new Dictionary<int, int>();
        }

        // A difficulty seen for the first time starts at 1; otherwise its saved count goes up by
        // one.
        if (!tempDif.TryGetValue(difficulty,out var value))
        {
            value = 1;
        }
        else
        {
            value++;
        }

        tempDif[difficulty] = value;
        endStr = GenStr(tempDif);

        if (!string.IsNullOrEmpty(endStr))
        {
            LogUtil.Log($"设置跳过金币串,endStr = {endStr}");
            SetValue("SkipTimesInfo",endStr);
        }
    }

    /// <summary>
    /// 一个关卡若没进行过跳过金币，则不能从本缓存中获取到任何信息
    /// </summary>
    /// <returns></returns>
    public static Dictionary<int,int> GetSkipTimesInfo()
    {
        var res = new Dictionary<int,int>();
        var cachStr = GetValue<string>("SkipTimesInfo");
        if (string.IsNullOrEmpty(cachStr))
        {
            return res;
        }

        // Each '&' part is split on '=' into a difficulty and a count; for example "1=2&3=1" gives
        // {1:2, 3:1}.
        var resStr = cachStr.Split('&');
        foreach (var s in resStr)
        {
            var vs = s.Split('=');
            var dif = int.Parse(vs[0]);
            var times = int.Parse(vs[1]);
            res[dif] = times;
        }

        return res;
    }

    public static bool ExistTempDeviceId()
    {
        return HasKey("TempDeviceId");
    }

    public static void SetTempDeviceId(string id)
    {
        LogUtil.Log("设置临时设备Id:"+id);
        SetValue("TempDeviceId",id);
    }

    public static string GetTempDeviceId()
    {
        return GetValue<string>("TempDeviceId");
    }

    /// <summary>
    /// Loads the map from prefs whenever the cached copy is null or empty. After ResetAudioConfigs,
    /// the next read of this property reloads the map from saved data.
    /// </summary>
    public static  Dictionary<string, float> AudioConfigs
    {
        get
        {
            if (_audioConfigs == null || _audioConfigs.Count<=0)
            {
                _audioConfigs = GetAudioConfig();
            }

            return _audioConfigs;
        }
    }
    /// <summary>
    /// 音效播放配置，某种音效的类型及其播放间隔时间
    /// </summary>
    /// <param name="audioName"></param>
    /// <param name="intervalTime"></param>
    public static  void SetAudioConfig(string audioName, float intervalTime)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        LogUtil.Log($"SetAudioConfig,{audioName}:{intervalTime}");
        // The map is read fresh from prefs, not from _audioConfigs. The new interval replaces any
        // old one for the same name, and the result also becomes the cached copy.
        var currConfigs = GetAudioConfig();
        currConfigs[audioName] = intervalTime;
        _audioConfigs = currConfigs;

        StringBuilder sb = new StringBuilder();
        int index = 0;
        int count = currConfigs.Count;
        foreach (var config in currConfigs)
        {
            // index is raised before the check, so only the last pair (index == count) is written
            // without a trailing '&'.
            index ++;
            sb.Append(index < count ? $"{config.Key}={config.Value}&" : $"{config.Key}={config.Value}");
        }
        
        SetValue("AudioConfig", sb.ToString());
        
    }

    /// <summary>
    /// 获取目前音效播放配置，某种音效的类型及其播放间隔时间
    /// </summary>
    public static Dictionary<string, float> GetAudioConfig()
    {
        var res  = new Dictionary<string,float>();

        var cacheStr = GetValue<string>("AudioConfig");
        if (string.IsNullOrEmpty(cacheStr))
        {
            return res;
        }

        var splits = cacheStr.Split('&');
        foreach (var split in splits)
        {
            var splitDetails = split.Split('=');
            // Add throws on a name that appears twice. SetAudioConfig writes a map with one entry
            // per name, so its output always parses.
            res.Add(splitDetails[0],float.Parse(splitDetails[1]));
        }
        
        return res;
    }

    public static void ResetAudioConfigs()
    {
        // Clears only the in-memory copy; the saved "AudioConfig" string is left as it is.
        _audioConfigs = new Dictionary<string, float>();
        
    }

    public static void DeleteAllDailySignInfo()
    {
        DeleteKey("DailySignTimestamp");
        DeleteKey("dailySignContinueDays");
        DeleteKey("DailySignOpen");
        
    }

    public static void SetDailySignTimestamp(string timeStamp)
    {
        SetValue("DailySignTimestamp",timeStamp);
    }

    public static long GetDailySignTimestamp()
    {
        var cachedData = GetValue<string>("DailySignTimestamp");
        if (string.IsNullOrEmpty(cachedData))
        {
            return 0;
        }

        // The timestamp is saved as a string by SetDailySignTimestamp. An empty or missing value
        // gives 0, and text that is not a number would make long.Parse throw.
        return long.Parse(cachedData);
    }

    public static void SetDailySignContinueDays(int days)
    {
        SetValue("dailySignContinueDays", days);
    }

    public static int GetDailySignContinueDays()
    {
        return GetValue<int>("dailySignContinueDays");
    }

    public static void SetDailySignOpen(bool open)
    {
        SetValue("DailySignOpen", open);
    }

    public static bool GetDailySignOpen()
    {
        return GetValue<bool>("DailySignOpen");
    }

    public static void SetGoldStoreBuy(bool isBuy)
    {
        SetValue("GoldStoreBuy", isBuy);
    }

    public static bool GetGoldStoreBuy()
    {
        return GetValue<bool>("GoldStoreBuy");
    }

    public static void SetNotVerifyOrder(string str)
    {
        SetValue("NotVerifyOrder",str);
    }

    public static string GetNotVerifyOrder()
    {
        return GetValue<string>("NotVerifyOrder");
    }

    public static void AddGoldItemBuyCount(string id)
    {
        var cachedCount = GetGoldItemBuyCount(id);
        SetGoldItemBuyCount(id, cachedCount + 1);
    }

    /// <summary>
    /// Purchase counts are stored as "id_count" entries in the '|' list under GoldStoreItemInfo.
    /// For example, "a_2|b_5" gives 5 for id "b" and 0 for an id that is not listed.
    /// </summary>
    public static int GetGoldItemBuyCount(string id)
    {
        var caches = GetStringListCache("GoldStoreItemInfo");
        var cachedStr = caches.Find(item => item.Split('_')[0].Equals(id));
        if(string.IsNullOrEmpty(cachedStr))
        {
            return 0;
        }
        return int.Parse(cachedStr.Split('_')[1]);
    }

    public static void SetGoldItemBuyCount(string id, int count)
    {

        //数量读取
        List<string> cachedDatas = GetStringListCache("GoldStoreItemInfo");
        // Removing every entry for this id before adding the new one keeps one entry per id. The
        // updated entry moves to the end of the list.
        cachedDatas.RemoveAll(item => item.Split('_')[0].Equals(id));
        cachedDatas.Add($"{id}_{count}");

        GenCachedStr("GoldStoreItemInfo", cachedDatas);
    }

    public static void ClearGoldItemBuyCount(string id)
    {
        
        // Writes an explicit "id_0" entry instead of removing the entry.
        SetGoldItemBuyCount(id, 0);
    }

    /// <summary>
    /// 是否曾经登陆过FB
    /// </summary>
    /// <param name="haveLoginFB"></param>
    public static void SetFBLogined(bool haveLoginFB)
    {
        SetValue("FBLogined",haveLoginFB);
    }

    /// <summary>
    /// 判断曾经是否登陆过fb
    /// </summary>
    /// <returns></returns>
    public static bool GetFBLogined()
    {
        return GetValue<bool>("FBLogined");
    }

    public static void SetEnergyAdsTimeStamp(string timeStamp)
    {
        SetValue("EnergyAdsTimeStamp",timeStamp);
    }

    public static long GetEnergyAdsTimeStamp()
    {
        var cache = GetValue<string>("EnergyAdsTimeStamp");
        if (string.IsNullOrEmpty(cache))
        {
            return 0;
        }

        return long.Parse(cache);
    }

    public static bool HaveEnergyAdsTimeStamp()
    {
        return HasKey("EnergyAdsTimeStamp");
    }

    public static void DeleteEnergyAdsTimeStamp()
    {
        DeleteKey("EnergyAdsTimeStamp");
    }

    /// <summary>
    /// 获取体力广告冷却
    /// </summary>
    /// <param name="coldTime"></param>
    /// <returns></returns>
    public static long GetEnergyAdsColdRest(int coldTime)
    {
        // Example: a saved stamp of 1000, a current time of 1030 and coldTime 60 give 30 left.
        // Once 60 or more has passed, the result is clamped to 0. With no saved stamp, the stamp
        // is 0, so the elapsed time is the whole current timestamp. coldTime must use the same
        // unit as TimeHelper.NowTimestamp.
        long timeStampCache = GetEnergyAdsTimeStamp();
        long currTime = TimeHelper.NowTimestamp;
        var offsetTime = currTime - timeStampCache;
        var hasRestTime = coldTime - offsetTime;
        hasRestTime = hasRestTime > 0 ? hasRestTime : 0;
        return hasRestTime;
    }

    /// <summary>
    /// 能否播放体力广告
    /// </summary>
    /// <param name="coldTime"></param>
    /// <returns></returns>
    public static bool CanPlayEnergyAds(int coldTime)
    {
        return GetEnergyAdsColdRest(coldTime) <= 0;
    }

    public static void SetGoldAdsTimeStamp(string timeStamp)
    {
        SetValue("GoldAdsTimeStamp", timeStamp);
    }

    public static long GetGoldAdsTimeStamp()
    {
        var cache = GetValue<string>("GoldAdsTimeStamp");
        if (string.IsNullOrEmpty(cache))
        {
            return 0;
        }

        return long.Parse(cache);
    }

    /// <summary>
    /// 获取金币广告冷却
    /// </summary>
    /// <param name="coldTime"></param>
    /// <returns></returns>
    public static long GetGoldAdsColdRest(int coldTime)
    {
        // Same calculation as GetEnergyAdsColdRest, but using the gold ads stamp: coldTime minus
        // the time since the stamp, with 0 as the lowest value.
        long timeStampCache = GetGoldAdsTimeStamp();
        long currTime = TimeHelper.NowTimestamp;
        var offsetTime = currTime - timeStampCache;
        var hasRestTime = coldTime - offsetTime;
        hasRestTime = hasRestTime > 0 ? hasRestTime : 0;
        return hasRestTime;
    }

    /// <summary>
    /// 能否播放金币广告
    /// </summary>
    /// <param name="coldTime"></param>
    /// <returns></returns>
    public static bool CanPlayGoldyAds(int coldTime)
    {
        return GetGoldAdsColdRest(coldTime) <= 0;
    }

    public static bool HaveGoldAdsTimeStamp()
    {
        return HasKey("GoldAdsTimeStamp");
    }

    public static void DeleteGoldAdsTimeStamp()
    {
        DeleteKey("GoldAdsTimeStamp");
    }

    public static void SetPreLevelAdsInfoList(string infos)
    {
        LogUtil.Log("SetPreLevelAdsInfoList!!!");
        SetValue("PreLevelAdsInfoList",infos);
    }

    public static string GetPreLevelAdsInfoList()
    {
        return GetValue<string>("PreLevelAdsInfoList");
    }

    /// <summary>
    /// Private because only DoAnotherDayCheck clears this on a new day. The same holds for the
    /// three battle counter Delete methods below.
    /// </summary>
    private static  void DeletePreLevelAdsInfoList()
    {
        DeleteKey("PreLevelAdsInfoList");
    }

    private static  void SetEnterBattleTimes(int times)
    {
        LogUtil.Log($"SetEnterBattleTimes!!!times = {times}");
        SetValue("EnterBattleTimes",times);
    }

    /// <summary>
    /// Reading a missing counter gives 0, so the first call of the day saves 1.
    /// </summary>
    public static  void AddEnterBattleTimes()
    {
        SetEnterBattleTimes(GetEnterBattleTimes()+1);
    }

    /// <summary>
    /// 获取今天大关卡的进入战斗的次数
    /// </summary>
    /// <returns></returns>
    public static int GetEnterBattleTimes()
    {
        return GetValue<int>("EnterBattleTimes");
    }

    private static void DeleteEnterBattleTimes()
    {
        DeleteKey("EnterBattleTimes");
    }

    private static void SetBattlePauseTimes(int times)
    {
        LogUtil.Log($"SetBattlePauseTimes!!!times = {times}");
        SetValue("BattlePauseTimes",times);
    }

    public static void AddBattlePauseTimes()
    {
        SetBattlePauseTimes(GetBattlePauseTimes()+1);
    }

    /// <summary>
    /// 获取今日战斗中暂停的次数
    /// </summary>
    /// <returns></returns>
    public static int GetBattlePauseTimes()
    {
        return GetValue<int>("BattlePauseTimes");
    }

    private static void DeleteBattlePauseTimes()
    {
        DeleteKey("BattlePauseTimes");
    }

    private static  void SetBattleOverTimes(int times)
    {
        LogUtil.Log($"SetBattleOverTimes!!!times = {times}");
        SetValue("BattleOverTimes",times);
    }

    public static  void AddBattleOverTimes()
    {
        SetBattleOverTimes(GetBattleOverTimes()+1);
    }

    /// <summary>
    /// 获取今日战斗结束的次数
    /// </summary>
    /// <returns></returns>
    public static int GetBattleOverTimes()
    {
        return GetValue<int>("BattleOverTimes");
    }

    private static  void DeleteBattleOverTimes()
    {
        DeleteKey("BattleOverTimes");
    }

    public static  void SetAcceptPrivacyInfo()
    {
        // Only the presence of the key matters: CheckWhetherAcceptPrivacyInfo uses HasKey and
        // never reads the stored value.
        SetValue("AcceptPrivacyInfo",true);
    }

    public static bool CheckWhetherAcceptPrivacyInfo()
    {
        return HasKey("AcceptPrivacyInfo");
    }

    public static void SetRateUsInfo()
    {
        SetValue("RateUsInfo",true);
    }

    public static bool CheckWhetherRateUs()
    {
        return HasKey("RateUsInfo");
    }

    /// <summary>
    /// 设置通关某一章节是否领取过奖励
    /// </summary>
    /// <param name="chapterId">章节序号</param>
    /// <param name="flag">领取flag</param>
    public static  void SetChapterStoryInfo(int chapterId,int flag)
    {
        LogUtil.Log($"设置关卡剧情:chapterId = {chapterId},flag = {flag}");
        // Only one chapter is stored at a time, as "chapterId|flag"; for example, chapter 3 with
        // flag 1 is saved as "3|1" and replaces any earlier chapter.
        var infoStr = $"{chapterId}|{flag}";
        SetValue("ChapterStoryInfo",infoStr);
    }

    public static bool ExistChapterStoryInfo()
    {
        return HasKey("ChapterStoryInfo");
    }

    /// <summary>
    /// 获取关卡剧情
    /// </summary>
    /// <param name="chapterId"></param>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static bool GetChapterStoryInfo(out int chapterId,out int flag)
    {
        var cached = GetValue<string>("ChapterStoryInfo");
        if (string.IsNullOrEmpty(cached))
        {
            chapterId = 0;
            flag = 0;
            return false;
        }

        // The text is split on '|': the first part is the chapter id and the second part is the
        // flag.
        var tempStrs = cached.Split('|');
        chapterId = int.Parse(tempStrs[0]);
        flag = int.Parse(tempStrs[1]);
        return true;
    }

    public static void DeleteChapterStoryInfo()
    {
        DeleteKey("ChapterStoryInfo");
    }
    
    /// <summary>
    /// In-memory copy of the audio intervals. It is filled by the AudioConfigs property and by
    /// SetAudioConfig, and emptied by ResetAudioConfigs.
    /// </summary>
    static Dictionary<string, float> _audioConfigs = new Dictionary<string, float>();//音效配置（音频类型及其播放间隔）



}
