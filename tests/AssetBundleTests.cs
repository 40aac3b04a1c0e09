/*
 * Asset bundle mode (the bundles shipped in Assets/StreamingAssets) and bundle updates from a
 * static file server (the game server stand-in serving a temp folder): playing as in Resources
 * mode, dependencies, releasing unused bundles, and what an update downloads and where.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test instance gets its own temp folder, served by a GameServer started on port 0; tests
/// reach it only through _server.Url. Here the shipped bundles under StreamingAssets are read as
/// JSON objects, so With and Serve can add entries and write new bundle files as plain text.
/// </summary>
public class AssetBundleTests : GameTest
{
    private const string AB = "ResourceLoadType=AssetBundle";
    private const string UseUpdates = "IgnoreAssetBundleUpdate=False";
    private static string Shipped => Application.streamingAssetsPath;
    /// <summary>
    /// The Guid gives every test instance a folder of its own, so served files from one test never
    /// reach another.
    /// </summary>
    private readonly string _serverFolder = Path.Combine(Path.GetTempPath(), "ab-server-" + Guid.NewGuid().ToString("N"));
    private readonly GameServer _server;

    public AssetBundleTests()
    {
        // The folder is created before the server starts so that it has something to serve from
        // the first request.
        Directory.CreateDirectory(_serverFolder);
        _server = new GameServer(0, _serverFolder).Start();
    }

    /// <summary>
    /// The server is stopped before its folder is deleted, and the base class is torn down last.
    /// </summary>
    public override void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_serverFolder, true);
        base.Dispose();
    }

    /// <summary>
    /// Goes through the running game's ResourceManager singleton, so it is only usable after
    /// StartGame or Restart.
    /// </summary>
    private static T Load<T>(string name) where T : Object => ResourceManager.instance.LoadAsset<T>(name);

    /// <summary>A new run in the same test, without the listeners left by the pages of the last run.</summary>
    private void Restart(params string[] args)
    {
        Player.Reset();
        // Every static non-public field holding an IDictionary is emptied; a field of any other
        // type gives null from the cast and is skipped.
        foreach (var f in typeof(MessageDispatcher).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            (f.GetValue(null) as IDictionary)?.Clear();
        StartGame(args);
    }

    /// <summary>
    /// Steps 60 fps frames until done returns true, or gives false once 10 seconds of wall time
    /// have passed.
    /// </summary>
    private static bool StepUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > 10) return false;
            Player.RunFrame(1f / 60f);
            // The short sleep gives up the thread between frames, so downloads and file writes on
            // other threads can move on while the loop waits.
            Thread.Sleep(1);
        }
        return true;
    }

    #region play

    private const string Battle = "Page_Battle/SafePanel/";
    /// <summary>
    /// From the city screen to a won battle: start, pick a difficulty, pick a level, click two
    /// numbers, then Go.
    /// </summary>
    private static readonly string[] Moves =
    {
        "click Page_City/SafePanel/Btn_StartGame",
        "click Page_DifficultyChoose/SafePanel/Tran_Difficulties/Sol_Difficulty(Clone)",
        "click Page_LevelList/SafePanel/Scrr_Levels/Tran_Levels/Sol_Level(Clone)",
        "click " + Battle + "Tran_ClickNumbers/Sol_ClickNumber(Clone)",
        "click " + Battle + "Tran_ClickNumbers/Sol_ClickNumber(Clone)",
        "click " + Battle + "Btn_Go",
    };

    private string Play(string mode)
    {
        Player.Reset(); // the last run's save is written as it ends
        // Each mode keeps its saves in its own subfolder of SaveFolder, so a Resources run does
        // not start from the save left by an AssetBundle run.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(SaveFolder, mode));
        Restart("ResourceLoadType=" + mode);
        // The transcript is the first screen plus one screen after each move, so two modes compare
        // equal only when every step shows the same thing.
        var screens = new List<string> { Run("show") };
        foreach (var move in Moves)
        {
            Assert.StartsWith("clicked", Do(move, 2));
            screens.Add(Run("show"));
        }
        // The victory sound has to load in both modes, which shows that audio also comes through
        // the mode's loader.
        Assert.NotEmpty(AudioManager.instance.GetAudio("sfx_victory"));
        return string.Join("\n----\n", screens);
    }

    [Fact]
    public void AssetBundleModePlaysAsResourcesMode()
    {
        var fromBundles = Play("AssetBundle");
        Assert.Contains("Btn_Music [button] sprite=btn_5", fromBundles);
        Assert.Contains("Img_Frame sprite=frame_11", fromBundles);
        Assert.Contains("Page_BattleSuccess", fromBundles);
        // The Resources run goes second; Play resets the player and switches the save folder, so
        // the earlier run leaves nothing behind.
        Assert.Equal(Play("Resources"), fromBundles);
    }

    #endregion

    #region loading and releasing

    /// <summary>An AssetBundleLoader of its own, beside a game that is launched but kept inactive.</summary>
    private static BaseResourceLoader NewLoader()
    {
        Player.Reset();
        // The game is launched in AssetBundle mode and deactivated, so its components do not run
        // frames while the test drives a loader of its own.
        GameHost.Launch(AB).gameObject.SetActive(false);
        // The loader type is found by name in the game's assembly and used only through
        // BaseResourceLoader.
        var type = typeof(ResourceManager).Assembly.GetType("AssetBundleLoader");
        var loader = (BaseResourceLoader)new GameObject("Loader").AddComponent(type);
        loader.Init(null);
        return loader;
    }

    /// <summary>A loaded bundle can't be loaded a second time.</summary>
    private static void AssertLoaded(params string[] bundles)
    {
        foreach (var bundle in bundles)
            Assert.Null(AssetBundle.LoadFromFile(Shipped + "/AssetBundles/" + bundle));
    }

    [Fact]
    public void DependenciesAreLoadedWithTheBundleAndKept()
    {
        var loader = NewLoader();
        // A synchronous load of Sol_Level must also load the items bundle's dependencies,
        // common_icon_asset and common.
        Assert.NotNull(loader.LoadAsset<GameObject>("Sol_Level", null, null, false));
        AssertLoaded("items", "common_icon_asset", "common");
        // btn_5 and FONT_RZ are loaded here without naming any bundle, so they must come from the
        // dependency bundles that are still loaded.
        Assert.NotNull(loader.LoadAsset<Sprite>("btn_5", null, null, false));
        Assert.NotNull(loader.LoadAsset<Font>("FONT_RZ", null, null, false));

        // A fresh loader after Player.Reset repeats the same check on the asynchronous path, where
        // the callback gets a dictionary keyed by asset name.
        loader = NewLoader();
        Dictionary<string, Object> loaded = null;
        loader.LoadAssetAsync(new List<string> { "Page_LevelList" }, d => loaded = d, "Page_LevelList");
        Assert.True(StepUntil(() => loaded != null));
        Assert.NotNull(loaded["Page_LevelList"]);
        AssertLoaded("page_levels", "common_icon_asset", "common");
        Assert.NotNull(loader.LoadAsset<Sprite>("btn_5", null, null, false));
    }

    [Fact]
    public void AnAtlasLoadsTwiceAndAFailedOneIsReported()
    {
        var loader = NewLoader();
        bool? once = null, again = null;
        // Both requests use the same group "g"; the second asks again for the atlas the first one
        // loads, plus an atlas that does not exist.
        loader.LoadAtlasAsync(new List<string> { "common_icon_asset" }, "g", ok => once = ok);
        loader.LoadAtlasAsync(new List<string> { "common_icon_asset", "no_such_atlas" }, "g", ok => again = ok);
        Assert.True(StepUntil(() => once != null && again != null));
        // Reloading a loaded atlas still reports success, but one missing atlas makes the whole
        // second request report false.
        Assert.Equal((true, false), (once.Value, again.Value));
    }

    [Fact]
    public void ABundleThatFailsToLoadGivesNoAssetAndLoadsOnceFree()
    {
        var loader = NewLoader();
        var taken = AssetBundle.LoadFromFile(Shipped + "/AssetBundles/items"); // the loader's copy is refused
        // While the test holds the items bundle, the loader's own LoadFromFile gives null, so the
        // synchronous load returns no asset.
        Assert.Null(loader.LoadAsset<GameObject>("Sol_Level", null, null, false));
        Dictionary<string, Object> loaded = null;
        void LoadAsync()
        {
            loaded = null;
            loader.LoadAssetAsync(new List<string> { "Sol_Level" }, d => loaded = d, "g");
            Assert.True(StepUntil(() => loaded != null));
        }
        LoadAsync();
        // The asynchronous path also finishes and calls back, with a null entry rather than no
        // entry.
        Assert.Null(loaded["Sol_Level"]);

        // Once the test's copy is unloaded, the next asynchronous request loads the bundle, so the
        // earlier failure was not remembered.
        taken.Unload(true);
        LoadAsync();
        Assert.NotNull(loaded["Sol_Level"]);
    }

    [Fact]
    public void ClosedPagesAndUnusedBundlesAreUnloadedByTheReleaseCheck()
    {
        StartGame(AB);
        Do("click Page_City/SafePanel/Btn_StartGame");
        Do("click Page_DifficultyChoose/SafePanel/Tran_Difficulties/Sol_Difficulty(Clone)");
        var page = Load<GameObject>("Page_LevelList");
        var item = Load<GameObject>("Sol_Level");
        var city = Load<GameObject>("Page_City");
        var sprite = Load<Sprite>("btn_5");
        // The level list stays open for 11 seconds of game time before Back closes it.
        Player.RunFor(11);
        Do("click Page_LevelList/SafePanel/TopLeft/Btn_Back");
        Assert.DoesNotContain("Page_LevelList", Run("show"));
        // Comparisons with null use Unity's destroyed-object equality: closing the page leaves its
        // prefab loaded.
        Assert.True(page != null); // released by the check only

        // Runs until the game clock reaches 31 seconds; by then the release check must have
        // unloaded the closed page and the list item, but not the open city page or the btn_5
        // sprite.
        Player.RunFor(31 - Time.time);
        Assert.True(page == null && item == null);
        Assert.True(city != null && sprite != null); // the open page, the permanent atlas

        // Opening the difficulty page after the release must still work, which shows that unloaded
        // bundles load again when needed.
        Do("click Page_City/SafePanel/Btn_StartGame");
        Assert.Contains("Sol_Difficulty(Clone) [button]", Run("show"));
    }

    #endregion

    #region updates

    /// <summary>
    /// Serves the shipped ABconfig.json with an entry for each bundle given; a bundle's file goes
    /// in the served folder under its plain name.
    /// </summary>
    private void Serve(params (string Name, string Content)[] bundles)
    {
        var config = JObject.Parse(File.ReadAllText(Shipped + "/ABconfig.json"));
        foreach (var (name, content) in bundles)
        {
            // Only the file name part is kept for the served file, so "../escape" is written as
            // "escape" inside the folder, while the config keeps the full name.
            File.WriteAllText(Path.Combine(_serverFolder, Path.GetFileName(name)), content);
            // The md5 is the lowercase hex digest of the content's UTF-8 bytes.
            var md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(content))).ToLowerInvariant();
            config["BundleInfoList"][name] = new JObject { ["bundleName"] = name, ["md5"] = md5 };
        }
        // The config is written after every bundle file, so it never lists a file that has not
        // been written yet.
        File.WriteAllText(Path.Combine(_serverFolder, "ABconfig.json"), config.ToString());
    }

    /// <summary>A shipped bundle with one more asset (and, for the map, its entry).</summary>
    private static string With(string bundle, string file, string mapTo = null)
    {
        var json = JObject.Parse(File.ReadAllText(Shipped + "/AssetBundles/" + bundle));
        // With no mapTo, the new asset is added as a key with an empty value.
        if (mapTo == null) json[file] = "";
        else
        {
            // asset2abmap.json is itself JSON stored as a string, so it is parsed, changed and
            // stored back as one unindented string.
            var map = JObject.Parse((string)json["asset2abmap.json"]);
            map[file] = mapTo;
            json["asset2abmap.json"] = map.ToString(Formatting.None);
        }
        return json.ToString();
    }

    private Dictionary<string, SingleBundleInfo> Check()
    {
        Dictionary<string, SingleBundleInfo> changed = null;
        // The trailing slash of the server URL is cut off before it is handed to the update
        // manager.
        ResourceUpdateManager.instance.SetAbServerUrl(_server.Url.TrimEnd('/'));
        ResourceUpdateManager.instance.CheckUpdateAsync(c => changed = c);
        Assert.True(StepUntil(() => changed != null));
        return changed;
    }

    private static (bool Ok, List<float> Progress) Download(Dictionary<string, SingleBundleInfo> changed)
    {
        bool? ok = null;
        var progress = new List<float>();
        // progress.Add records every progress value reported, in order.
        ResourceUpdateManager.instance.DownloadUpdateAsync(changed, progress.Add, success => ok = success);
        Assert.True(StepUntil(() => ok != null));
        return (ok.Value, progress);
    }

    /// <summary>
    /// Reads the ABconfig.json that the update manager keeps in the save folder.
    /// </summary>
    private AllBundleInfo SavedConfig() =>
        JsonConvert.DeserializeObject<AllBundleInfo>(File.ReadAllText(Path.Combine(SaveFolder, "ABconfig.json")));

    [Fact]
    public void UpdateDownloadsChangedBundlesAndTheNextStartLoadsThem()
    {
        var items = With("items", "Sol_New.prefab");
        Serve(("items", items), ("asset2abmap", With("asset2abmap", "Sol_New", "items")));
        StartGame(AB, UseUpdates);

        var changed = Check();
        // Keys are sorted ordinally so the check does not depend on dictionary order.
        Assert.Equal(new[] { "asset2abmap", "items" }, changed.Keys.OrderBy(k => k, StringComparer.Ordinal));
        var (ok, progress) = Download(changed);
        Assert.True(ok);
        // With two bundles, progress is reported once per bundle: 1/2 = 0.5, then 2/2 = 1.
        Assert.Equal(new[] { 0.5f, 1f }, progress);
        Assert.Equal(items, File.ReadAllText(Path.Combine(SaveFolder, "AssetBundles", "items")));
        Assert.Equal(changed["items"], SavedConfig().BundleInfoList["items"]);
        // After the download, the saved config matches the served one, so a second check finds
        // nothing new.
        Assert.Empty(Check());

        Restart(AB, UseUpdates);
        // Sol_New exists only in the downloaded items bundle and map, so loading it after a
        // restart shows the new start reads them from the save folder.
        Assert.NotNull(Load<GameObject>("Sol_New"));
        Assert.Contains("Btn_Music [button] sprite=btn_5", Run("show"));
        Do("click Page_City/SafePanel/Btn_StartGame");
        Assert.Contains("Sol_Difficulty(Clone) [button]", Run("show"));
    }

    [Fact]
    public void FirstCheckCopiesTheShippedConfigAndSkipsUnchangedEntries()
    {
        // The served sounds bundle has the shipped content, so its md5 matches the shipped entry.
        Serve(("sounds", File.ReadAllText(Shipped + "/AssetBundles/sounds")));
        StartGame(AB, UseUpdates);
        // failed starts as a non-null dictionary, so the wait ends only when the callback for the
        // bad URL passes null.
        var failed = new Dictionary<string, SingleBundleInfo>();
        ResourceUpdateManager.instance.SetAbServerUrl(_server.Url + "nowhere");
        ResourceUpdateManager.instance.CheckUpdateAsync(c => failed = c);
        Assert.True(StepUntil(() => failed == null));
        Assert.Empty(Check());
        // The saved config has exactly the text of the shipped one: the first check copied the
        // file rather than writing its own.
        Assert.Equal(File.ReadAllText(Shipped + "/ABconfig.json"), File.ReadAllText(Path.Combine(SaveFolder, "ABconfig.json")));
    }

    [Fact]
    public void DownloadRefusesABundleNameOutsideTheDownloadFolder()
    {
        var sounds = With("sounds", "sfx_click.ogg");
        Serve(("../escape", "{}"), ("sounds", sounds));
        StartGame(AB, UseUpdates);

        var changed = Check();
        // Both entries are found: the check itself does not refuse the "../escape" name.
        Assert.Equal(2, changed.Count);
        var (ok, progress) = Download(changed);
        Assert.False(ok);
        // Progress is still reported for both bundles even though one of them fails.
        Assert.Equal(2, progress.Count);
        // "escape" directly under SaveFolder is where "../escape" would land if it were resolved
        // against the AssetBundles folder.
        Assert.False(File.Exists(Path.Combine(SaveFolder, "escape")));
        Assert.Equal(sounds, File.ReadAllText(Path.Combine(SaveFolder, "AssetBundles", "sounds")));
        // The good bundle counts as updated, so a later check lists only the refused one.
        Assert.Equal(new[] { "../escape" }, Check().Keys);
    }

    #endregion
}
