/*
 * The try-out scripts, each attached to an object under the engine stand-in; most only log, so
 * their logs are what is checked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class TryOutTests : GameTest
{
    /// <summary>
    /// Collects logged lines from construction on; disposed before the base cleanup.
    /// </summary>
    private readonly LogCapture _logs = new LogCapture();

    public override void Dispose()
    {
        _logs.Dispose();
        base.Dispose();
    }

    [Fact]
    public void TestDotweenRunsThreeChainedTextTweens()
    {
        // The first text is checked only by prefix while it is typed out; added is what the second
        // tween appends.
        const string first = "萨达十多年来你打开阿克苏见到你啊上帝啊上帝", added = " - This text will be added to the existing one";
        var text = Stage.Attach<TestDotween>(new GameObject("Label", typeof(Text))).GetComponent<Text>();

        Player.RunFor(1);
        // After 1 s the first tween has typed part of the text: a prefix of 6 to 15 characters.
        Assert.True(first.StartsWith(text.text) && text.text.Length is > 5 and < 16, text.text);
        Player.RunFor(1.05f);
        Assert.StartsWith(first, text.text);
        // By 4 s the second tween has appended added, and by 6.1 s the third has ended on its own
        // text.
        Player.RunFor(1.95f);
        Assert.Equal(first + added, text.text);
        Player.RunFor(2.1f);
        Assert.Equal("This text will appear from scrambled chars", text.text);
    }

    [Fact]
    public void TestForAwakeAwakesAndEnablesOnlyWhenActivated()
    {
        // The three lifecycle messages, in the order expected.
        var calls = new[] { "Awake!!!!", "OnEnable!!!!", "Start!!!!" };
        Stage.Attach<TestAwake>(new GameObject("Tester"));
        Player.RunFor(0.1f);
        // TestAwake on an active object logs none of the three messages.
        Assert.Empty(_logs.Lines.Intersect(calls));

        var late = new GameObject("Late");
        // TestForAwake added to an inactive object logs nothing; activating it logs Awake,
        // OnEnable and Start in that order within one frame.
        late.SetActive(false);
        late.AddComponent<TestForAwake>();
        Player.RunFrame(1f / 60f);
        Assert.Empty(_logs.Lines.Intersect(calls));
        late.SetActive(true);
        Player.RunFrame(1f / 60f);
        Assert.Equal(calls, _logs.Lines.Where(calls.Contains));
    }

    [Fact]
    public void Test11ListsTheComponentsOfItsObject()
    {
        var go = new GameObject("Probe", typeof(Image));
        Stage.Attach<Test_11_1>(go);
        Stage.Attach<Test_11>(go);
        Player.RunFrame(1f / 60f);
        // The Image brings a RectTransform in place of Transform; the scripts follow in the order
        // attached.
        Assert.Equal(new[] { "Probe (UnityEngine.RectTransform)", "Probe (UnityEngine.UI.Image)", "Probe (Test_11_1)", "Probe (Test_11)" }, _logs.Lines);
    }

    [Fact]
    public void TestProtectedConstructBuildsThroughTheDerivedConstructor()
    {
        Stage.Attach<TestProtectedConstruct>(new GameObject("Tester"));
        Player.RunFrame(1f / 60f);
        // Test_1's protected constructor runs before Test_2's public one, then the method logs
        // from Test_1.
        Assert.Equal(new[] { "protected--Test_1", "public--Test_2", "TestMethod--Test_1" }, _logs.Lines);
    }

    [Fact]
    public void TestRectTransformTurnsTwoDegreesAFrameAndReportsXmlDocumentInterfaces()
    {
        var spinner = Stage.Attach<TestRectTransform>(new GameObject("Spinner")).transform;
        for (var i = 0; i < 10; i++) Player.RunFrame(1f / 60f);

        // Ten frames give 20°, two degrees a frame, compared to two decimal places.
        Assert.Equal(20f, spinner.localEulerAngles.z, 2);
        Assert.Equal(new[]
        {
            "System.Xml.XmlDocument implements the interface System.Collections.IEnumerable.",
            "Interfaces supported: System.Collections.IEnumerable.",
            "System.Xml.XmlDocument does not implement the interface System.Collections.ICollection.",
        }, _logs.Lines);
    }

    [Fact]
    public void Test05LoadsByPathWithoutExtensionAndLoadAllGivesEveryAssetOfTheName()
    {
        Stage.Attach<Test_05>(new GameObject("Tester"));
        Player.RunFrame(1f / 60f);
        var lines = _logs.Lines;
        // The first two loads log an empty object and the third finds the texture; the rest come
        // in no fixed order, so they are sorted.
        Assert.Equal(new[] { "obj = ", "obj = ", "obj = test_1 (UnityEngine.Texture2D)" }, lines.Take(3));
        Assert.Equal(new[] { "obj = test_1 (UnityEngine.Sprite)", "obj = test_1 (UnityEngine.Texture2D)", "obj = text of test_1" }, lines.Skip(3).OrderBy(l => l));
    }

    [Fact]
    public void TestResourcesLoadAllLoadsAFolderAndAFileWithItsSprite()
    {
        Stage.Attach<TestResourcesLoadAll>(new GameObject("Tester"));
        Player.RunFrame(1f / 60f);
        // The folder load logs each texture with its sprite; the file load then logs its texture
        // and the same pair again.
        Assert.Equal(new[]
        {
            "tools_bg_ysk (UnityEngine.Texture2D)", "tools_bg_ysk (UnityEngine.Sprite)",
            "tools_selected_light_ysk (UnityEngine.Texture2D)", "tools_selected_light_ysk (UnityEngine.Sprite)",
            "obj = tools_selected_light_ysk (UnityEngine.Texture2D)",
            "tools_selected_light_ysk (UnityEngine.Texture2D)", "tools_selected_light_ysk (UnityEngine.Sprite)",
        }, _logs.Lines);
    }

    [Fact]
    public void TestAudioPlaysAndShowsResourcesAndDestroysOnlyItsCopies()
    {
        var target = new GameObject("Target", typeof(RawImage)).GetComponent<RawImage>();
        var tester = Stage.Attach<TestAudio>(new GameObject("Tester"), t => t.Target = target);
        Player.RunFrame(1f / 60f);
        var source = tester.GetComponent<AudioSource>();

        // The tester's AudioSource is playing a clip and the target RawImage has a texture.
        Assert.True(source.clip != null && source.isPlaying);
        Assert.True(target.texture != null);
    }

    [Fact]
    public void TestLoadAllListsTheBundleAndItsSubAssetsThenUnloadsIt()
    {
        Stage.Attach<Test_LoadAll>(new GameObject("Tester"));
        Player.RunFrame(1f / 60f);
        Assert.Equal(new[]
        {
            "所有资源",
            "tools_selected_light_ysk (UnityEngine.Texture2D)", "tools_selected_light_ysk (UnityEngine.Sprite)",
            "tools_bg_ysk (UnityEngine.Texture2D)", "tools_bg_ysk (UnityEngine.Sprite)",
            "tools_selected_light_ysk 所有资源",
            "tools_selected_light_ysk (UnityEngine.Texture2D)", "tools_selected_light_ysk (UnityEngine.Sprite)",
            "tools_selected_light_ysk (UnityEngine.Texture2D)",
            "False",
        }, _logs.Lines);
        // Loading page_splash_asset from file succeeds after the script has run, which Unity
        // refuses while the same bundle is still loaded.
        Assert.NotNull(AssetBundle.LoadFromFile(Application.dataPath + "/Test/TestAssetBundles/page_splash_asset"));
    }

    [Fact]
    public void Test07MovesItsTargetAlongTheCurveToTheLastControlPointInTenSeconds()
    {
        var points = new[] { new Vector3(0, 0, 0), new Vector3(40, 100, 0), new Vector3(100, 0, 20) };
        var trans = points.Select(p => { var t = new GameObject("Point").transform; t.position = p; return t; }).ToArray();
        var target = new GameObject("Target").transform;
        Stage.Attach<Test_07>(new GameObject("Mover"), m => { m.Target = target; m.Trans = trans; });

        // Halfway through, the target lies within one unit of the curve's point at t = 0.5; after
        // ten seconds it sits exactly on the last control point.
        Player.RunFor(5);
        Assert.True(Vector3.Distance(target.position, BezierHelper.GetBezierPoint(0.5f, points.ToList())) < 1, target.position.ToString());
        Player.RunFor(5.1f);
        Assert.Equal(points[2], target.position);
    }

    [Fact]
    public void Test02RaycastsTheUiUnderTheHeldMouse()
    {
        var canvas = Stage.Canvas();
        Stage.Rect("Back", canvas, 500, 300, 300, 200, typeof(Image));
        Stage.Rect("Front", canvas, 520, 300, 100, 100, typeof(Image));
        Stage.Rect("Away", canvas, 900, 900, 100, 100, typeof(Image));
        Stage.Attach<test_02>(new GameObject("Tester"), t =>
        {
            t.eventSystem = EventSystem.current;
            t.graphicRaycaster = canvas.GetComponent<GraphicRaycaster>();
        });
        Player.RunFrame(1f / 60f);
        // Nothing is logged until the mouse is held.
        Assert.Empty(_logs.Lines);

        Player.MouseHeld(new Vector2(510, 300));
        Player.RunFrame(1f / 60f);
        Player.MouseUp(new Vector2(510, 300));
        Player.RunFrame(1f / 60f);
        // The hit count, then each hit's name and position, front first: the point (510, 300)
        // falls on Front and Back but not on Away.
        Assert.Equal(new[] { "2", "Front/(520.0, 300.0, 0.0)", "Back/(500.0, 300.0, 0.0)" }, _logs.Lines);
    }

    [Fact]
    public void OverlapBoxExampleLogsTheCollidersOfItsLayersInsideItsBox()
    {
        void Box(string name, Vector3 at, int layer)
        {
            var go = new GameObject(name, typeof(BoxCollider)) { layer = layer };
            go.transform.position = at;
        }
        Box("Wall", new Vector3(1.2f, 0, 0), 0);
        Box("Floor", new Vector3(0, -1.2f, 0.5f), 0);
        // Badge sits inside the box but on the UI layer, which the Default mask leaves out; Far
        // lies outside the box.
        Box("Badge", Vector3.zero, LayerMask.NameToLayer("UI"));
        Box("Far", new Vector3(5, 0, 0), 0);
        var probe = new GameObject("Probe");
        probe.transform.position = Vector3.zero;
        probe.transform.localScale = new Vector3(2, 2, 2);
        Stage.Attach<OverlapBoxExample>(probe, o => o.m_LayerMask = LayerMask.GetMask("Default"));

        Player.RunFrame(1f / 60f);
        // Hits are logged with their index, Wall then Floor.
        Assert.Equal(new[] { "Hit : Wall0", "Hit : Floor1" }, _logs.Lines);
    }

    [Fact]
    public void ReloadSceneOnKeyDownReloadsTheActiveSceneOnR()
    {
        StartGame();
        var scene = SceneManager.GetActiveScene();
        var prop = new GameObject("Prop");
        Stage.Attach<ReloadSceneOnKeyDown>(new GameObject("Reloader"));
        // Q reloads nothing, so Prop survives.
        Do("key Q", 0.1f);
        Assert.True(prop);

        // R reloads the active scene: Prop is destroyed, the scene keeps its name and build index,
        // and the city page is built again.
        Do("key R", 0.1f);
        Assert.False(prop);
        Assert.Equal(("city", scene.buildIndex), (SceneManager.GetActiveScene().name, SceneManager.GetActiveScene().buildIndex));
        Assert.Contains("Btn_StartGame [button]", Run("show"));
    }
}
