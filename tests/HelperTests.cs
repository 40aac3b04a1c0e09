/*
 * The helpers the game rests on: the rules and branches of Util, BezierHelper, TimeHelper,
 * TextColorHelper, StopwatchHelper, JsonHelper, FileHelper, MemoryHelper, AudioManager,
 * SceneLoader and the resource loader, under the engine stand-in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Every test here inherits a fresh save folder and engine reset from GameTest, and
/// GameTest.Dispose fails the test if any frame threw. Tests that touch pages or managers call
/// StartGame first. The others build bare GameObjects and drive them directly.
/// </summary>
public class HelperTests : GameTest
{
    private static string DataFile(string name) => Path.Combine(Application.persistentDataPath, name);

    /// <summary>Runs frames in real time until the condition holds (work done on other threads), at most five seconds.</summary>
    private static void RunUntil(Func<bool> done)
    {
        // The clock is wall time, not game time, so a slow background write still gets up to five
        // seconds. If the condition never holds, the loop just ends and the caller's asserts
        // report it.
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 5)
        {
            Player.RunFrame(1f / 60f);
            // The short sleep lets work on other threads progress between frames. Callbacks it
            // queues are then picked up by the next RunFrame.
            Thread.Sleep(5);
        }
    }

    #region Util

    [Fact]
    public void GZipStringsRoundTripInTheMappedBase64Alphabet()
    {
        // The input mixes multi-byte CJK characters with ASCII, so the round trip covers more than
        // single-byte text.
        const string raw = "关卡ahovcjqxelszgnubipwdkryfmt";
        var packed = Util.GZipCompressString(raw);

        // The packed text uses letters, digits and three substitutes in place of base64's '+', '/'
        // and '='. The next lines map them back. The Contains check depends on this exact input
        // producing all three, so changing raw can break it.
        Assert.Matches("^[A-Za-z0-9.{}]+$", packed);
        Assert.True(packed.Contains('.') && packed.Contains('{') && packed.Contains('}'), packed);
        var gzip = Convert.FromBase64String(packed.Replace('.', '+').Replace('{', '/').Replace('}', '='));
        // 0x1f 0x8b is the gzip magic header, so the payload is full gzip framing rather than bare
        // deflate.
        Assert.Equal(new byte[] { 0x1f, 0x8b }, gzip.Take(2));
        Assert.Equal(raw, Util.GZipDecompressString(packed));
        // Empty input compresses to empty text, and a null input decompresses to empty text rather
        // than throwing.
        Assert.Equal("", Util.GZipCompressString(""));
        Assert.Equal("", Util.GZipDecompressString(null));
    }

    [Fact]
    public void TypeListsSearchTheAssemblyNamed()
    {
        // Transform is a class, so despite the method name the list holds types assignable to the
        // given base, taken from the assembly named.
        Assert.Contains(typeof(Transform), Util.GetInterfaceList(typeof(Component), "UnityEngine"));
        // No UnityEngine type carries the game's attribute, so the search stays inside the named
        // assembly.
        Assert.Empty(Util.GetAttributeList(typeof(AutoCreateOnGameStartAttribute), "UnityEngine"));
    }

    [Fact]
    public void Md5TextIsUppercaseHexWithoutSeparators()
    {
        // The expected value is the MD5 digest of "abc" written as 32 uppercase hex digits with no
        // dashes.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Util.GetMd5EncryptStr("abc"));
    }

    [Fact]
    public void ShuffleMovesEveryItemIntoANewList()
    {
        // A fixed seed makes the shuffle repeatable, so the NotEqual check below cannot fail by
        // chance.
        UnityEngine.Random.InitState(3);
        var items = new List<int> { 3, 1, 3, 2, 1, 5, 8, 13, 21, 34 };
        var expected = items.OrderBy(i => i).ToList();
        var shuffled = Util.DisorganizeListOrder(items);

        // The shuffle drains its input list, so callers must not expect the original list to keep
        // its items.
        Assert.Empty(items);
        // Sorting both sides shows the same multiset survives, duplicates 3 and 1 included.
        Assert.Equal(expected, shuffled.OrderBy(i => i));
        Assert.NotEqual(new[] { 3, 1, 3, 2, 1, 5, 8, 13, 21, 34 }, shuffled);
        Assert.Null(Util.DisorganizeListOrder<int>(null));
    }

    [Fact]
    public void CanvasSortingKeepsTheActiveStateAndDestroyCanvasRemovesIt()
    {
        // The panel stays inactive to show that adding the Canvas does not switch the object on.
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        Util.SetCanvasSortingOrder(panel, 12);
        Assert.False(panel.activeSelf);
        var canvas = panel.GetComponent<Canvas>();
        Assert.True(canvas.overrideSorting);
        Assert.Equal(12, canvas.sortingOrder);
        Assert.NotNull(panel.GetComponent<GraphicRaycaster>());

        // Turning overrideSorting off and calling again checks that the existing Canvas is reused
        // and re-armed rather than a second one added.
        canvas.overrideSorting = false;
        Util.SetCanvasSortingOrder(panel, 3);
        Assert.Same(canvas, Assert.Single(panel.GetComponents<Canvas>()));
        Assert.Equal((true, 3), (canvas.overrideSorting, canvas.sortingOrder));

        Util.DestroyCanvas(panel);
        // Removal only shows after a frame, as with Unity's deferred Object.Destroy.
        Player.RunFrame(1f / 60f);
        Assert.Empty(panel.GetComponents<Canvas>());
        Assert.Empty(panel.GetComponents<GraphicRaycaster>());

        // With the third argument false and no Canvas present, the call adds nothing.
        Util.SetCanvasSortingOrder(panel, 4, false);
        Assert.Empty(panel.GetComponents<Canvas>());
    }

    [Fact]
    public void ParticleAndSpriteSortingReachInactiveChildren()
    {
        using var logs = new LogCapture();
        var effect = new GameObject("Effect", typeof(ParticleSystem));
        var glow = new GameObject("Glow", typeof(SpriteRenderer));
        // The child is made inactive so the checks prove sorting reaches inactive children.
        glow.transform.SetParent(effect.transform);
        glow.SetActive(false);
        int Order<T>(GameObject go) where T : Renderer => go.GetComponent<T>().sortingOrder;

        // Particle sorting also sets the child SpriteRenderer: both read 5.
        Util.SetParticleSortingOrder(effect, 5);
        Assert.Equal((5, 5), (Order<ParticleSystemRenderer>(effect), Order<SpriteRenderer>(glow)));

        // With children excluded, the root has no SpriteRenderer. Nothing changes, and a log line
        // naming the object is written instead.
        Util.SetSpriteRendererSortingOrder(effect, 9, includeChild: false);
        Assert.Equal(5, Order<SpriteRenderer>(glow));
        Assert.Contains("设置2d图片层级失败，Effect下没有SpriteRenderer", logs.Lines);

        // By default children are included. The sprite moves to 9 while the particle renderer
        // keeps 5.
        Util.SetSpriteRendererSortingOrder(effect, 9);
        Assert.Equal((5, 9), (Order<ParticleSystemRenderer>(effect), Order<SpriteRenderer>(glow)));
    }

    [Theory]
    [InlineData("UI", true, 5, 5)]
    [InlineData("UI", false, 5, 0)]
    public void SetLayerUsesTheLayerNamedAndReachesChildrenOnRequest(string layer, bool recursion, int rootLayer, int childLayer)
    {
        var root = new GameObject("Root");
        var child = new GameObject("Child");
        child.transform.SetParent(root.transform);
        // "UI" resolves to layer 5. Without recursion the child keeps the default layer 0.
        Util.SetLayer(root, layer, recursion);
        Assert.Equal((rootLayer, childLayer), (root.layer, child.layer));
    }

    [Theory]
    [InlineData("open", true, 1)]
    [InlineData("close", true, 0)]
    [InlineData("open", false, 0)]
    public void AnimatorCompleteWaitCallsBackAfterOnePassOfTheNamedState(string state, bool stayActive, int calls)
    {
        using var logs = new LogCapture();
        var go = new GameObject("Door");
        var animator = go.AddComponent<Animator>();
        // Only "open" is playing. Asking for "close" logs a mismatch and never calls back.
        animator.Play("open");
        var completions = 0;
        Util.HandleOnAnimatorComplete(animator, state, () => completions++);
        // Setting the object inactive after registering means the callback does not fire within
        // the window.
        go.SetActive(stayActive);

        // Nothing at 0.9 s but one call by 1.2 s, which brackets the end of one pass of the state.
        Player.RunFor(0.9f);
        Assert.Equal(0, completions);
        Player.RunFor(0.3f);
        Assert.Equal(calls, completions);
        Assert.Equal(state != "open", logs.Lines.Contains("正在播放动画不是" + state));
    }

    [Theory]
    [InlineData(true, "/Art/a.png", "Assets/Art/a.png")]
    [InlineData(false, "/tmp/Art/a.png", "")]
    [InlineData(false, "", "")]
    public void UnityRelativePathStartsAtAssets(bool underDataPath, string path, string relative)
    {
        // A path under Application.dataPath becomes "Assets" plus the remainder. For example,
        // dataPath + "/Art/a.png" gives "Assets/Art/a.png". Paths outside dataPath and empty paths
        // give "".
        Assert.Equal(relative, Util.GetUnityRelativePath((underDataPath ? Application.dataPath : "") + path));
    }

    #endregion

    [Theory]
    [InlineData(900, 100)]
    [InlineData(100, 900)]
    public void RandomBezierMovesAlongItsCurveAndCallsBackAtTheEnd(float endX, float endY)
    {
        var mover = new GameObject("Mover").transform;
        var end = new Vector3(endX, endY, 0);
        var completions = 0;
        // RandomBezier returns the two inner control points of the cubic curve it animates.
        var inner = BezierHelper.RandomBezier(mover, Vector3.zero, end, 1, 2, Ease.Linear, () => completions++);

        Assert.Equal(2, inner.Count);
        for (var i = 0; i < 2; i++)
        {
            // The inner points sit at 1/3 and 2/3 along the dominant axis, offset at random on the
            // other axes. For end (900, 100), inner[0].x is 300 and inner[0].y lies within 33.3 ±
            // 300.
            var onLine = end * (i + 1) / 3;
            Assert.Equal(endX > endY ? onLine.x : onLine.y, endX > endY ? inner[i].x : inner[i].y, 3);
            Assert.InRange(endX > endY ? inner[i].y - onLine.y : inner[i].x - onLine.x, -300, 300);
            Assert.InRange(inner[i].z, -300, 300);
        }

        Player.RunFor(0.5f);
        // The cubic Bezier at t = 0.5 is (P0 + 3P1 + 3P2 + P3) / 8. Matching it at 0.5 s implies a
        // one-second linear move.
        var middle = (Vector3.zero + 3 * inner[0] + 3 * inner[1] + end) / 8;
        Assert.True(Vector3.Distance(middle, mover.position) < 0.5f, $"{mover.position} is not {middle}");
        Assert.Equal(0, completions);
        // At 1.1 s the mover rests exactly on the end point and the callback has run once.
        Player.RunFor(0.6f);
        Assert.Equal(end, mover.position);
        Assert.Equal(1, completions);
    }

    #region TimeHelper, TextColorHelper, StopwatchHelper, JsonHelper

    [Fact]
    public void TimestampsConvertBothWays()
    {
        var moment = new DateTime(2024, 3, 5, 14, 30, 15);
        var stamp = TimeHelper.ConvertDateTimeToTimestamp(moment);
        // Timestamps are whole seconds. The same number parsed from text gives the same DateTime
        // back.
        Assert.Equal(moment, TimeHelper.ConvertTimestampToDateTime(stamp));
        Assert.Equal(moment, TimeHelper.ConvertStringToDateTime(stamp.ToString()));
        Assert.Equal(stamp + 86400, TimeHelper.ConvertDateTimeToTimestamp(moment.AddDays(1)));
        // The two helpers offset forward and back from now in seconds, so 90 + 30 leaves about 120
        // seconds between them.
        Assert.InRange((TimeHelper.GetIncreaseDateTime(90) - TimeHelper.GetDecreaseDateTime(30)).TotalSeconds, 119.9, 120.1);
    }

    [Theory]
    [InlineData(0, 86399, true)]
    [InlineData(0, 86400, false)]
    [InlineData(0, -1, false)]
    public void SameDayFollowsLocalMidnight(long from, long to, bool sameDay)
    {
        // Days split at local midnight. 86399 s later is the same day, 86400 s is the next day,
        // and -1 s is the previous day.
        var midnight = TimeHelper.ConvertDateTimeToTimestamp(new DateTime(2024, 3, 5));
        Assert.Equal(sameDay, TimeHelper.CheckIsTheSameDay(midnight + from, midnight + to));
    }

    [Theory]
    [InlineData(2, 150, 150, 150)]
    [InlineData(30, 255, 255, 255)]
    [InlineData(100, 255, 255, 255)]
    [InlineData(121, 134, 139, 182)]
    [InlineData(130, 255, 234, 193)]
    [InlineData(180, 255, 255, 255)]
    [InlineData(250, 255, 255, 255)]
    public void TextColourByIndexCoversTextAndButtonRows(int index, byte r, byte g, byte b)
    {
        // Indices map to fixed colours. Index 2 gives grey (150, 150, 150) and index 121 gives
        // (134, 139, 182), while 30, 100, 180 and 250 all fall back to white.
        Assert.Equal(new Color32(r, g, b, 255), TextColorHelper.GetColorByIndex(index));
    }

    [Fact]
    public void NumberColoursAreDrawnDistinct()
    {
        // Each ENumberColor value must map to its own colour; any two sharing one shrinks the
        // distinct count.
        var colours = Enum.GetValues<ENumberColor>().Select(BattleHelper.GetColor).ToList();
        Assert.Equal(colours.Count, colours.Distinct().Count());
    }

    [Fact]
    public void QualityColoursAndHtmlStringsAgree()
    {
        for (var quality = 0; quality <= 6; quality++)
        {
            // For qualities 0 to 6, the stored hex string matches the one built from the colour,
            // ignoring case.
            Assert.Equal(TextColorHelper.GetColorStringByQuality(quality),
                TextColorHelper.GetHtmlColorString(TextColorHelper.GetColorByQuality(quality)), ignoreCase: true);
        }
        // The rich text takes the form <color=#RRGGBBAA>text</color>. Grey 150 becomes 96 and
        // alpha 255 becomes FF.
        Assert.Equal("<color=#969696FF>hp</color>", TextColorHelper.GetHtmlColorStringByIndex(2, "hp"));
        // Empty text yields "" rather than a pair of empty tags.
        Assert.Equal("", TextColorHelper.GetHtmlColorStringByIndex(2, ""));
        Assert.Equal("<color=#FF0000FF>x</color>", TextColorHelper.GetColorRichText("x", Color.red));
    }

    [Fact]
    public void StopwatchTimesFromItsFirstStartAndForgetsWhenStopped()
    {
        using var logs = new LogCapture();
        StopwatchHelper.StartStopwatch("load");
        Thread.Sleep(30);
        // A second start under the same name keeps the first start time. After two 30 ms sleeps
        // the result must be at least 55 ms.
        StopwatchHelper.StartStopwatch("load");
        Thread.Sleep(30);
        Assert.InRange(StopwatchHelper.StopStopwatch("load"), 55, 5000);
        Assert.Contains(logs.Lines, l => l.StartsWith("load耗费时长:"));
        // Stopping logs the elapsed time and drops the entry, so a second stop returns 0.
        Assert.Equal(0, StopwatchHelper.StopStopwatch("load"));
    }

    [Fact]
    public void JsonHelperRoundTripsAndReadsNothingFromEmptyText()
    {
        var json = JsonHelper.SerializeObject(new Dictionary<string, int> { ["a"] = 1 });
        Assert.Equal(1, JsonHelper.DeserializeObject<Dictionary<string, int>>(json)["a"]);
        Assert.Equal(1, ((Dictionary<string, int>)JsonHelper.DeserializeObject(json, typeof(Dictionary<string, int>)))["a"]);
        // Empty or null text deserializes to null in both the generic and the Type-based overload.
        Assert.Null(JsonHelper.DeserializeObject<Dictionary<string, int>>(""));
        Assert.Null(JsonHelper.DeserializeObject(null, typeof(Dictionary<string, int>)));
    }

    #endregion

    #region FileHelper

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FilesRoundTripTextBytesAndRecords(bool encode)
    {
        var path = DataFile("note.txt");
        FileHelper.WriteStringToFile(path, "第3关 is a longer text", encode);
        // With encode false the file holds the plain text. With encode true the bytes on disk
        // differ from it.
        Assert.Equal(!encode, File.ReadAllText(path) == "第3关 is a longer text");
        Assert.Equal("第3关 is a longer text", FileHelper.ReadStringFromFile(path, encode));
        // Writing a shorter text over a longer one checks that the file is truncated, not left
        // with an old tail.
        FileHelper.WriteStringToFile(path, "ab", encode);
        Assert.Equal("ab", FileHelper.ReadStringFromFile(path, encode));
        Assert.Equal("ab", FileHelper.ReadStringFromFileRuntime("file://" + path, encode));

        var record = new UserData { UserId = "u1", AdsCount = 3 };
        // The map entry checks that nested records in LevelDatas survive the write and read with
        // the same encode flag.
        record.LevelDatas[2] = new LevelData { Id = 2, StepCount = 5, CommitCount = 1 };
        var recordPath = DataFile("record.bytes");
        FileHelper.WritePbToFile(record, recordPath, encode);
        foreach (var back in new[] { FileHelper.ReadPbFromFile<UserData>(recordPath, encode), FileHelper.ReadPbFromFileRuntime<UserData>("file://" + recordPath, encode) })
        {
            Assert.Equal(("u1", 3), (back.UserId, back.AdsCount));
            Assert.Equal(5, back.LevelDatas[2].StepCount);
        }
    }

    [Fact]
    public void MissingFilesReadAsNothing()
    {
        var path = DataFile("missing.bytes");
        // A missing file reads as null for strings and records alike. The runtime string reader,
        // however, returns "", so its callers must test for empty, not null.
        Assert.Null(FileHelper.ReadStringFromFile(path));
        Assert.Null(FileHelper.ReadPbFromFile<UserData>(path, true));
        Assert.Null(FileHelper.ReadPbFromFileRuntime<UserData>("file://" + path, true));
        Assert.Equal("", FileHelper.ReadStringFromFileRuntime("file://" + path));
    }

    [Fact]
    public void AsyncWritesCallBackOnceTheFileIsWritten()
    {
        string text = null;
        UserData record = null;
        // Each callback reads its file back, so it proves the write finished before it was called.
        // The encode flags match between each write and its read.
        FileHelper.WriteStringToFileAsync(DataFile("save.txt"), "saved", () => text = FileHelper.ReadStringFromFile(DataFile("save.txt"), true), true);
        FileHelper.WritePbToFileAsync(new UserData { UserId = "u2" }, DataFile("save.bytes"), () => record = FileHelper.ReadPbFromFile<UserData>(DataFile("save.bytes"), false), false);
        // Frames must keep running while the writes finish, so the callbacks get their chance to
        // run.
        RunUntil(() => text != null && record != null);
        Assert.Equal("saved", text);
        Assert.Equal("u2", record.UserId);
    }

    [Fact]
    public void GameConfigIsReadOnceAndAMissingFileHoldsNoKeys()
    {
        using var logs = new LogCapture();
        Assert.Equal("Log", FileHelper.ReadGameConfig("LogLevel"));
        // Clearing the log after the first read shows that later lookups log no new "url = " line,
        // because the config was read once and cached.
        logs.Clear();
        Assert.NotNull(FileHelper.ReadGameConfig("MainVersion"));
        Assert.Null(FileHelper.ReadGameConfig("NoSuchKey"));
        Assert.DoesNotContain(logs.Lines, l => l.StartsWith("url = "));
        // An absent key returns null and logs a line naming the key.
        Assert.Contains("gameconfig文件没有NoSuchKey键值对", logs.Lines);

        var dataPath = typeof(Application).GetField("_dataPath", BindingFlags.Static | BindingFlags.NonPublic);
        var cache = typeof(FileHelper).GetField("_configDic", BindingFlags.Static | BindingFlags.NonPublic);
        var assets = Application.dataPath;
        // Pointing dataPath at the save folder, which holds no config, and emptying the cache
        // forces a fresh read that finds no keys.
        dataPath.SetValue(null, SaveFolder);
        cache.SetValue(null, new Dictionary<string, string>());
        try
        {
            Assert.Null(FileHelper.ReadGameConfig("LogLevel"));
        }
        finally
        {
            // Restoring both fields lets later reads load the real config again instead of the
            // empty one.
            dataPath.SetValue(null, assets);
            cache.SetValue(null, new Dictionary<string, string>());
        }
    }

    #endregion

    #region MemoryHelper

    [Fact]
    public void StringListsAddOnlyNewItemsAndRemoveEveryCopy()
    {
        MemoryHelper.AddOpenedAnnouncement(new List<string> { "a", "b" });
        // "b" is already stored, so only "c" is appended.
        MemoryHelper.AddOpenedAnnouncement(new List<string> { "b", "c" });
        Assert.Equal(new[] { "a", "b", "c" }, MemoryHelper.GetAllOpenedAnnouncement());
        // Unknown items such as "x" are ignored.
        MemoryHelper.RemoveOpenedAnnouncement(new List<string> { "b", "x" });
        Assert.Equal(new[] { "a", "c" }, MemoryHelper.GetAllOpenedAnnouncement());

        // The popup list reads as null when nothing is stored, and again after RemoveAll, rather
        // than as an empty list.
        Assert.Null(MemoryHelper.GetAllPopupAnnouncement());
        MemoryHelper.AddPopupAnnouncement(new List<string> { "n1" });
        Assert.Equal(new[] { "n1" }, MemoryHelper.GetAllPopupAnnouncement());
        MemoryHelper.RemoveAllPopupAnnouncement();
        Assert.Null(MemoryHelper.GetAllPopupAnnouncement());
    }

    [Fact]
    public void SkipTimesCountPerDifficulty()
    {
        Assert.Empty(MemoryHelper.GetSkipTimesInfo());
        MemoryHelper.SetSkipTimesInfo(1);
        MemoryHelper.SetSkipTimesInfo(3);
        // Counts are kept per difficulty key: 1 twice gives 2, 3 once gives 1.
        MemoryHelper.SetSkipTimesInfo(1);
        Assert.Equal(new Dictionary<int, int> { [1] = 2, [3] = 1 }, MemoryHelper.GetSkipTimesInfo());
        MemoryHelper.ClearSkipTimesInfo();
        Assert.Empty(MemoryHelper.GetSkipTimesInfo());
    }

    [Fact]
    public void AudioConfigsKeepOneIntervalPerSound()
    {
        MemoryHelper.SetAudioConfig("sfx_a", 0.5f);
        MemoryHelper.SetAudioConfig("sfx_b", 1.25f);
        // A later value replaces the earlier one for the same sound.
        MemoryHelper.SetAudioConfig("sfx_a", 0.75f);
        // An empty sound name is not stored.
        MemoryHelper.SetAudioConfig("", 9f);
        var expected = new Dictionary<string, float> { ["sfx_a"] = 0.75f, ["sfx_b"] = 1.25f };
        Assert.Equal(expected, MemoryHelper.GetAudioConfig());
        // Resetting reloads AudioConfigs with the same pairs GetAudioConfig returns.
        MemoryHelper.ResetAudioConfigs();
        Assert.Equal(expected, MemoryHelper.AudioConfigs);
    }

    [Fact]
    public void AdCoolDownsCountDownFromTheirTimestamps()
    {
        // With no cool-down stored, the rest time is 0.
        Assert.Equal(0, MemoryHelper.GetAdCoolRestTime());
        MemoryHelper.SetAdCoolTime();
        // The lower bound of 28 holds only while the configured AdCoolTime is at least 28.
        Assert.InRange(MemoryHelper.GetAdCoolRestTime(), 28, int.Parse(ConfigUtil.ConfigGlobalData["AdCoolTime"].Value));

        // A stamp 10 s old against a 30 s cool-down leaves 19 to 20 s, allowing for rounding. A 5
        // s cool-down has already passed.
        MemoryHelper.SetEnergyAdsTimeStamp((TimeHelper.NowTimestamp - 10).ToString());
        Assert.InRange(MemoryHelper.GetEnergyAdsColdRest(30), 19, 20);
        Assert.False(MemoryHelper.CanPlayEnergyAds(30));
        Assert.True(MemoryHelper.CanPlayEnergyAds(5));
        Assert.False(MemoryHelper.HaveGoldAdsTimeStamp());
        // With no gold stamp stored, gold ads can always play.
        Assert.True(MemoryHelper.CanPlayGoldyAds(30));
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(-1, false)]
    public void ANewDayClearsTheDailyCounters(int secondsFromMidnight, bool kept)
    {
        // Exit time at today's midnight counts as today. One second earlier is yesterday, which
        // makes the day check clear the popup list, the daily sign flag, the pre-level ads list
        // and the three battle counters.
        MemoryHelper.SetValue("GameExitTime", TimeHelper.ConvertDateTimeToTimestamp(DateTime.Today.AddSeconds(secondsFromMidnight)).ToString());
        MemoryHelper.AddPopupAnnouncement(new List<string> { "n1" });
        MemoryHelper.SetDailySignOpen(true);
        MemoryHelper.SetPreLevelAdsInfoList("1,2");
        MemoryHelper.AddEnterBattleTimes();
        MemoryHelper.AddBattlePauseTimes();
        MemoryHelper.AddBattleOverTimes();

        MemoryHelper.DoAnotherDayCheck();

        Assert.Equal(kept, MemoryHelper.CheckHasPlayGameToday());
        Assert.Equal(kept, MemoryHelper.GetAllPopupAnnouncement() != null);
        Assert.Equal(kept, MemoryHelper.GetDailySignOpen());
        Assert.Equal(kept ? "1,2" : null, MemoryHelper.GetPreLevelAdsInfoList());
        var count = kept ? 1 : 0;
        Assert.Equal((count, count, count), (MemoryHelper.GetEnterBattleTimes(), MemoryHelper.GetBattlePauseTimes(), MemoryHelper.GetBattleOverTimes()));
    }

    #endregion

    #region AudioManager

    [Fact]
    public void AudioKeepsOneSourceForMusicAndHoldsOffQuickEffectRepeats()
    {
        StartGame();
        var audio = AudioManager.instance;
        // Playing looped music again returns the same handle and adds no second source.
        var music = audio.PlayAudio("bgm_game", loop: true);
        Assert.Same(music, audio.PlayAudio("bgm_game", loop: true));
        Assert.Single(audio.GetAudio("bgm_game"));

        var first = audio.PlayAudio("sfx_victory");
        Player.RunFor(0.1f);
        // A repeat of the same effect 0.1 s later is refused with null. By 0.25 s it gets a new
        // source.
        Assert.Null(audio.PlayAudio("sfx_victory"));
        Player.RunFor(0.15f);
        var second = audio.PlayAudio("sfx_victory");
        Assert.NotSame(first, second);
        Player.RunFor(1.2f);
        Assert.False(first.Target.isPlaying || second.Target.isPlaying);
        // Once both sources have finished, the next play reuses the first idle one, so the count
        // stays at two.
        Assert.Same(first, audio.PlayAudio("sfx_victory"));
        Assert.Equal(2, audio.GetAudio("sfx_victory").Count);
    }

    [Fact]
    public void AudioPausesUnpausesStopsAndSwitchesOff()
    {
        StartGame();
        var audio = AudioManager.instance;
        // Background music is already playing once StartGame returns.
        var music = audio.GetAudio("bgm_game")[0].Target;
        audio.PauseAudio("bgm_game");
        Assert.False(music.isPlaying);
        audio.UnpauseAudio("bgm_game");
        Assert.True(music.isPlaying);
        audio.ChangeVolume("bgm_game", 0.3f);
        Assert.Equal(0.3f, music.volume);
        audio.StopAudio("bgm_game");
        Assert.False(music.isPlaying);

        var effect = audio.PlayAudio("sfx_defeat").Target;
        // Switching effects off stops the playing effect and makes later plays return null.
        audio.CanPlayEffectAudio = false;
        Assert.False(effect.isPlaying);
        Assert.Null(audio.PlayAudio("sfx_victory"));
        audio.CanPlayBgAudio = false;
        // Switching music off and back on restarts it.
        audio.CanPlayBgAudio = true;
        Assert.True(music.isPlaying);
        // Both switches are stored in MemoryHelper, which now holds music on and sound off.
        Assert.Equal((true, false), (MemoryHelper.GetMusicState(), MemoryHelper.GetSoundState()));
    }

    [Fact]
    public void IdleAudioSourcesAreReleasedFiveAtATime()
    {
        StartGame();
        var audio = AudioManager.instance;
        foreach (var name in new[] { "sfx_victory", "sfx_defeat" })
        {
            for (var i = 0; i < 4; i++)
            {
                // The 0.25 s gaps keep every play clear of the repeat hold-off, so all eight get
                // sources.
                audio.PlayAudio(name);
                Player.RunFor(0.25f);
            }
        }
        Func<int> sources = () => audio.GetAudio("sfx_victory").Count + audio.GetAudio("sfx_defeat").Count;
        Assert.Equal(8, sources());

        // Untouched for five minutes, they go at the next check: five, then the rest a second later.
        while (sources() == 8 && Time.time < 400) Player.RunFrame(0.25f);
        // The idle sources went at a check between 300 and 400 seconds of game time.
        Assert.InRange(Time.time, 300, 400);
        Assert.Equal(3, sources());
        // The run uses 0.25 s steps, so the second release, one second later, falls inside it.
        Player.RunFor(1.25f, 0.25f);
        Assert.Equal(0, sources());
        // Only the music source is left on the manager.
        Assert.Single(audio.GetComponents<AudioSource>());
        Assert.True(audio.GetAudio("bgm_game")[0].Target.isPlaying);
    }

    #endregion

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ChangeScene2BattleShowsLoadingForTwoSecondsThenComesBackToTheCity(bool fromDeeperPage)
    {
        StartGame();
        // Clicking the start button moves off the city page before the switch. The check below
        // shows the city page comes back either way.
        if (fromDeeperPage) Do("click Page_City/SafePanel/Btn_StartGame");
        var loader = SceneLoader.instance;
        var completions = 0;
        loader.ChangeScene2Battle(1, null, () => completions++);
        Player.RunFor(1.9f);
        // The battle scene is already active by 1.9 s, while the loading page is still shown.
        Assert.Equal("battle", SceneManager.GetActiveScene().name);
        Assert.True(loader.IsLoading);
        Assert.True(Permanent_Loading.instance.IsShow());
        Player.RunFor(0.2f);
        // The callback fires at about two seconds, when loading ends and the loading page hides.
        Assert.Equal(1, completions);
        Assert.False(loader.IsLoading);
        Assert.False(Permanent_Loading.instance.IsShow());
        Assert.IsType<Page_City>(UIController.instance.GetCurrentUIManager());
    }

    #region resource loader

    /// <summary>
    /// Eleven asset names. Each case takes a prefix of the list.
    /// </summary>
    private static readonly string[] Unloaded =
    {
        "Sol_Difficulty", "Sol_Level", "Sol_Donate", "Sol_ClickNumber", "Sol_CurrentValue", "Sol_EnteredNumber",
        "Sol_LevelTag", "Page_Donate", "Page_FunnyBtns", "Page_LevelList", "Page_Battle",
    };

    [Theory]
    [InlineData(5, 1)]
    [InlineData(6, 2)]
    [InlineData(11, 3)]
    public void AtMostFiveAssetsLoadAtOnce(int count, int frames)
    {
        StartGame();
        Dictionary<string, UnityEngine.Object> loaded = null;
        ResourceManager.instance.LoadAssetAsync(Unloaded.Take(count).ToList(), assets => loaded = assets, "test");
        var ran = 0;
        while (loaded == null && ran < 10)
        {
            Player.RunFrame(1f / 60f);
            ran++;
        }
        // Five assets load per frame: 5 takes 1 frame, 6 takes 2, 11 takes 3. The cap of 10 stops
        // a load that never completes.
        Assert.Equal(frames, ran);
        // The callback's dictionary holds every requested asset as a GameObject.
        Assert.Equal(count, loaded.Values.OfType<GameObject>().Count());
    }

    [Theory]
    [InlineData(8, true, 5, 8)]
    [InlineData(8, false, 8, 8)]
    [InlineData(2, true, 0, 0)]
    public void GroupReleaseFreesUnusedAssetsInFives(int count, bool delay, int freedAtOnce, int freedASecondLater)
    {
        StartGame();
        var loaded = false;
        ResourceManager.instance.LoadAssetAsync(Unloaded.Take(count).ToList(), _ => loaded = true, "group");
        RunUntil(() => loaded);
        // The capture starts after loading, so only release lines are counted.
        using var logs = new LogCapture();
        Func<int> freed = () => logs.Lines.Count(l => l.StartsWith("资源被释放了"));

        // The group is left idle for 11 seconds before it is released.
        Player.RunFor(11);
        // With delay, eight assets free five at once and the other three a second later. Without
        // delay, all eight go at once. With only the first two names, nothing is freed at either
        // point.
        ResourceManager.instance.ReleaseAssetWithGroupName("group", delay);
        Assert.Equal(freedAtOnce, freed());
        Player.RunFor(1.1f);
        Assert.Equal(freedASecondLater, freed());
    }

    #endregion
}
