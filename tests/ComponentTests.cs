/*
 * The game's components attached to objects under the engine stand-in, their Inspector fields set
 * by the test before Awake, as a scene would set them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>Test-side set-up shared by the component, helper and try-out tests.</summary>
internal static class Stage
{
    /// <summary>Adds T to an inactive object, sets its Inspector fields, then activates it (Awake, OnEnable).</summary>
    public static T Attach<T>(GameObject go, Action<T> inspector = null) where T : Component
    {
        // Deactivating first holds off Awake until SetActive(true), so the inspector callback sets
        // fields before the component reads them; the object ends up active whatever state it was
        // in before.
        go.SetActive(false);
        var component = go.AddComponent<T>();
        inspector?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>A screen-space canvas covering the screen, with its raycaster, an EventSystem and a main camera.</summary>
    public static Transform Canvas()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        // The MainCamera tag lets Camera.main find this camera.
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        return canvas.transform;
    }

    /// <summary>A child rectangle centred on a screen point.</summary>
    public static GameObject Rect(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
    {
        var go = new GameObject(name, components);
        // worldPositionStays is false, and the position is set after parenting, so x and y are the
        // world position whatever the parent's is.
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }
}

/// <summary>Collects what Debug writes while it lives (file writes may log from other threads).</summary>
internal sealed class LogCapture : IDisposable
{
    private readonly List<string> _lines = new List<string>();
    /// <summary>
    /// Subscribes as soon as it is made; Dispose unsubscribes, so it is meant for a using block.
    /// </summary>
    public LogCapture() => Application.logMessageReceived += OnLog;
    private void OnLog(string text, string stack, LogType type) { lock (_lines) _lines.Add(text); }
    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate it while other threads keep
    /// logging.
    /// </summary>
    public List<string> Lines { get { lock (_lines) return _lines.ToList(); } }
    public void Clear() { lock (_lines) _lines.Clear(); }
    public void Dispose() => Application.logMessageReceived -= OnLog;
}

/// <summary>Records the pointer events that reach its object.</summary>
public class PointerProbe : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// Events are added in the order their handlers are called.
    /// </summary>
    public readonly List<string> Events = new List<string>();
    public void OnPointerDown(PointerEventData eventData) => Events.Add("down");
    public void OnPointerUp(PointerEventData eventData) => Events.Add("up");
    public void OnPointerClick(PointerEventData eventData) => Events.Add("click");
}

public class ComponentTests : GameTest
{
    /// <summary>
    /// A bare Text with no Localization component, for the SetStr and SetSimpleStr extension calls.
    /// </summary>
    private static Text NewText(string name = "Label") => new GameObject(name, typeof(Text)).GetComponent<Text>();

    [Theory]
    [InlineData(ELanguageType.Zh_cn, "开始游戏", "第3关", "FONT_RZ")]
    [InlineData(ELanguageType.English, "Start", "Level 3", "BRLNSDB")]
    public void LocalizedTextsShowTheSavedLanguageWithItsFont(ELanguageType language, string start, string level, string font)
    {
        // The language is saved before StartGame, so the game reads it as it starts.
        MemoryHelper.SetLanguageType(language);
        StartGame();
        var label = Stage.Attach<Localization>(new GameObject("Label", typeof(Text)), l => l.LocalizationKey = "START_GAME").GetComponent<Text>();
        var formatted = NewText();
        // LEVEL_FORMAT is filled with 3, giving "第3关" or "Level 3".
        formatted.SetStr("LEVEL_FORMAT", 3);

        Assert.Equal(start, label.text);
        Assert.Equal(font, label.font.name);
        Assert.Equal(level, formatted.text);
    }

    [Fact]
    public void ReloadRendersLabelsAgainInTheNewLanguage()
    {
        StartGame();
        var level = NewText();
        level.SetStr("LEVEL_FORMAT", 7);
        var plain = NewText();
        plain.SetSimpleStr("42");
        var missing = NewText();
        missing.SetStr("NO_SUCH_KEY");
        Assert.Equal(("第7关", "FONT_RZ"), (level.text, level.font.name));
        // A key with no translation is shown as the key itself.
        Assert.Equal("NO_SUCH_KEY", missing.text);

        GameManager.instance.LanguageType = ELanguageType.English;
        // The reload sets text again for every label set earlier through SetStr or SetSimpleStr:
        // the level text gets English words, and the plain "42" keeps its text but takes the
        // English font.
        LanguageLoader.ReloadAllLoadedLanguage();

        Assert.Equal(("Level 7", "BRLNSDB"), (level.text, level.font.name));
        Assert.Equal(("42", "BRLNSDB"), (plain.text, plain.font.name));

        GameManager.instance.LanguageType = ELanguageType.Zh_tw;
        LanguageLoader.ReloadAllLoadedLanguage();
        // Zh_tw uses the same font, FONT_RZ, as Zh_cn.
        Assert.Equal("FONT_RZ", level.font.name);
        // A TextLoadedLanguage that points at the label through a WeakReference writes the given
        // text and applies the current language's font.
        new TextLoadedLanguage { Target = new WeakReference(level) }.LoadText("8");
        Assert.Equal(("8", "FONT_RZ"), (level.text, level.font.name));
    }

    [Fact]
    public void ShadeShownWithoutAFadeOutlastsAnEarlierClosingFade()
    {
        StartGame();
        var shade = Permanent_Shade.instance;
        shade.Show(false, 0.85f, null);
        // The fading Close is followed at once by a Show without fade; after half a second the
        // shade must still be shown at the second Show's alpha, so the earlier fade did not hide
        // it.
        shade.Close(true, 0.85f, null);
        shade.Show(false, 0.5f, null);
        Player.RunFor(0.5f);
        Assert.True(shade.IsShow());
        Assert.Equal(0.5f, shade.Img_Shade.color.a, 3);
    }

    [Fact]
    public void CountdownCountsDownAndCompletesOnceAtZero()
    {
        var timer = Stage.Attach<CountdownTimerComponent>(new GameObject("Timer", typeof(Text)));
        var text = timer.GetComponent<Text>();
        var completions = 0;
        // Starting with 1 second left shows "1" at once, before any frame runs.
        timer.StartTiming(1, () => completions++);
        Assert.Equal("1", text.text);

        // The timer reads the wall clock, so the frames run in real time.
        var clock = Stopwatch.StartNew();
        // The loop stops at the first completion, or after 3 seconds if none comes.
        while (completions == 0 && clock.Elapsed.TotalSeconds < 3)
        {
            Player.RunFrame(1f / 60f);
            Thread.Sleep(10);
        }
        // Half a second more shows that reaching zero calls back only once.
        Player.RunFor(0.5f);

        // At least 0.9 seconds of wall time must pass before the one-second countdown completes.
        Assert.InRange(clock.Elapsed.TotalSeconds, 0.9, 3);
        Assert.Equal(1, completions);
        Assert.Equal("0", text.text);
    }

    [Theory]
    [InlineData(TimeFormat.SS, 309, "309")]
    [InlineData(TimeFormat.MM_SS, 309, "05:09")]
    [InlineData(TimeFormat.HH_MM_SS, 309, "00:05:09")]
    [InlineData(TimeFormat.DD_HH_MM_SS, 90061, "01:01:01:01")]
    [InlineData(TimeFormat.DD_HH_MM, 90061, "01:01:01")]
    [InlineData(TimeFormat.DD_HH, 90061, "01:01")]
    [InlineData(TimeFormat.DD, 90061, "1")]
    public void CountdownShowsItsTimeFormat(TimeFormat format, long seconds, string shown)
    {
        var timer = Stage.Attach<CountdownTimerComponent>(new GameObject("Timer", typeof(Text)), t => t.TimeFormat = format);
        timer.StartTiming(seconds);
        Assert.Equal(shown, timer.GetComponent<Text>().text);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(-4, 1)]
    [InlineData(-5, 0)]
    public void CountdownPastItsTargetCallsBackOnlyWithinFiveSeconds(long seconds, int calls)
    {
        var timer = Stage.Attach<CountdownTimerComponent>(new GameObject("Timer", typeof(Text)));
        var completions = 0;
        timer.StartTiming(seconds, () => completions++);
        Player.RunFor(0.2f);
        Assert.Equal(calls, completions);
        Assert.Equal("0", timer.GetComponent<Text>().text);
    }

    [Theory]
    [InlineData(EAlphaComponentType.Graphic)]
    [InlineData(EAlphaComponentType.SpriteRenderer)]
    public void AlphaAnimationPulsesEndlesslyAndStopsWhenDisabled(EAlphaComponentType type)
    {
        var go = new GameObject("Pulse", type == EAlphaComponentType.Graphic ? typeof(Image) : typeof(SpriteRenderer));
        // With Time = 1, the alpha reaches 0 after one second and 1 after two, then repeats;
        // rounded to one decimal the samples read 0, 1, 0, 1.
        var pulse = Stage.Attach<AlphaAnimation>(go, a => { a.Time = 1; a.AlphaComponentType = type; });
        Func<float> alpha = () => type == EAlphaComponentType.Graphic ? go.GetComponent<Image>().color.a : go.GetComponent<SpriteRenderer>().color.a;

        var seen = new List<float>();
        for (var i = 0; i < 4; i++)
        {
            Player.RunFor(1);
            seen.Add(alpha());
        }
        Assert.Equal(new[] { 0f, 1f, 0f, 1f }, seen.Select(a => (float)Math.Round(a, 1)));

        Player.RunFor(0.5f);
        // It is disabled 4.5 s in, halfway through a swing, so the frozen value lies strictly
        // between the two ends.
        pulse.enabled = false;
        var stopped = alpha();
        Player.RunFor(0.5f);
        Assert.InRange(stopped, 0.1f, 0.9f);
        Assert.Equal(stopped, alpha());
    }

    [Fact]
    public void WordAnimationCyclesItsWordsAtItsSpeed()
    {
        var text = Stage.Attach<WordAnimation>(new GameObject("Words", typeof(Text)), w => { w.WordsArray = new[] { "a", "b", "c" }; w.Speed = 2; })
            .GetComponent<Text>();
        var shown = new List<string>();
        // 126 frames of 1/60 s make 2.1 s of game time; only changes are recorded, and since the
        // list starts empty the first word is always recorded.
        for (var frame = 0; frame < 126; frame++)
        {
            Player.RunFrame(1f / 60f);
            if (text.text != shown.LastOrDefault("")) shown.Add(text.text);
        }
        Assert.Equal(new[] { "a", "b", "c", "a" }, shown);
    }

    [Fact]
    public void ColorGradientSwingsBetweenItsTwoColours()
    {
        var image = Stage.Attach<ColorGradient>(new GameObject("Swing", typeof(Image)), c => { c.From = Color.white; c.To = Color.black; c.Speed = 1; })
            .GetComponent<Image>();
        var reds = new List<double>();
        for (var i = 0; i < 4; i++)
        {
            // With Speed 1, red goes from white's 1 down to 0 in one second and back: 0.5, 0, 0.5,
            // 1 at half-second steps.
            Player.RunFor(0.5f);
            reds.Add(Math.Round(image.color.r, 1));
        }
        Assert.Equal(new[] { 0.5, 0.0, 0.5, 1.0 }, reds);
    }

    [Fact]
    public void TextColorColoursItsTextAtStart()
    {
        var text = Stage.Attach<TextColor>(new GameObject("Label", typeof(Text)), t => t.type = 2).GetComponent<Text>();
        // The colour is checked after one frame, once Start has run; type 2 gives grey (150, 150,
        // 150).
        Player.RunFrame(1f / 60f);
        Assert.Equal((Color)new Color32(150, 150, 150, 255), text.color);
    }

    [Fact]
    public void GradientTwoColorColoursEachGlyphTopAndBottom()
    {
        var effect = Stage.Attach<GradientTwoColor>(new GameObject("Label"), g => { g.ColorTop = Color.red; g.ColorBottom = Color.blue; });
        // The effect is attached to a bare object, yet a Text is there afterwards.
        Assert.NotNull(effect.GetComponent<Text>());

        // Two glyph quads as Text builds them: upper left, upper right, lower right, lower left.
        VertexHelper Glyphs()
        {
            var vh = new VertexHelper();
            for (var glyph = 0; glyph < 2; glyph++)
            {
                foreach (var (x, y) in new[] { (0, 10), (10, 10), (10, 0), (0, 0) })
                    vh.AddVert(new UIVertex { position = new Vector3(x + glyph * 12, y), color = new Color32(255, 255, 255, 255) });
                var first = glyph * 4;
                vh.AddTriangle(first, first + 1, first + 2);
                vh.AddTriangle(first + 2, first + 3, first);
            }
            return vh;
        }
        List<UIVertex> Stream(VertexHelper vh)
        {
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            return verts;
        }

        var mesh = Glyphs();
        effect.ModifyMesh(mesh);
        var colored = Stream(mesh);
        // Two quads, each of two triangles of three vertices, give 12 stream vertices.
        Assert.Equal(12, colored.Count);
        // The upper vertices (y = 10) take ColorTop and the lower ones (y = 0) take ColorBottom.
        Assert.All(colored, v => Assert.Equal(v.position.y > 5 ? new Color32(255, 0, 0, 255) : new Color32(0, 0, 255, 255), v.color));

        // When disabled, the effect leaves a fresh mesh in its original white.
        effect.enabled = false;
        var untouched = Glyphs();
        effect.ModifyMesh(untouched);
        Assert.All(Stream(untouched), v => Assert.Equal(new Color32(255, 255, 255, 255), v.color));
    }

    [Theory]
    [InlineData(1440, 2160, 1280f, 1920f, 1f, 9.6f)]
    [InlineData(1125, 2436, 1080f, 2338.56f, 0f, 11.6928f)]
    public void ScreenAdaptersFollowTheScreenSize(int width, int height, float refWidth, float refHeight, float match, float orthographicSize)
    {
        Screen.SetResolution(width, height, true);
        var scaler = Stage.Attach<ScreenAdapterCanvas>(new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler))).GetComponent<CanvasScaler>();
        var camera = Stage.Attach<ScreenAdapterCamera>(new GameObject("Camera", typeof(Camera))).GetComponent<Camera>();
        Player.RunFrame(1f / 60f);

        Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, scaler.uiScaleMode);
        Assert.Equal(refWidth, scaler.referenceResolution.x, 2);
        Assert.Equal(refHeight, scaler.referenceResolution.y, 2);
        Assert.Equal(match, scaler.matchWidthOrHeight);
        Assert.Equal(orthographicSize, camera.orthographicSize, 3);
    }

    [Theory]
    [InlineData(1080, 1920, 0f, 1920f)]
    [InlineData(1125, 2436, 20f, 2324f)]
    public void SafeAreaPanelAnchorsToTheScreenWithANotchBandOnTallScreens(int width, int height, float bottom, float top)
    {
        Screen.SetResolution(width, height, true);
        var panel = (RectTransform)Stage.Attach<SafeAreaPanel>(new GameObject("SafePanel")).transform;
        Player.RunFrame(1f / 60f);

        Assert.Equal(new Vector2(0, bottom / height), panel.anchorMin);
        Assert.Equal(new Vector2(1, top / height), panel.anchorMax);
        Assert.Equal(Vector2.zero, panel.offsetMin);
        Assert.Equal(Vector2.zero, panel.offsetMax);
    }

    [Theory]
    [InlineData(500, 300, true, "down up click")]
    [InlineData(610, 300, true, "")]
    [InlineData(500, 300, false, "")]
    public void EventDispatchPassesPointerEventsThroughAStencilHole(float x, float y, bool holeActive, string passed)
    {
        var canvas = Stage.Canvas();
        var behind = Stage.Rect("Behind", canvas, 500, 300, 300, 200, typeof(Image), typeof(PointerProbe)).GetComponent<PointerProbe>();
        var stencil = new GameObject("Stencil");
        stencil.transform.SetParent(canvas, false);
        Stage.Rect("Hole", stencil.transform, 500, 300, 200, 100).SetActive(holeActive);
        // The full-screen mask is added last, so it is hit first; events reach Behind only if
        // EventDispatch passes them on.
        var mask = Stage.Rect("Mask", canvas, 540, 960, 1080, 1920, typeof(Image));
        Stage.Attach<EventDispatch>(mask, d => d.stencilNode = stencil);

        var data = new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
        var hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, hits);
        // The first hit is stored on the event data, as the event system would set it, before the
        // three events are sent to it.
        data.pointerCurrentRaycast = hits[0];
        ExecuteEvents.Execute(hits[0].gameObject, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(hits[0].gameObject, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(hits[0].gameObject, data, ExecuteEvents.pointerClickHandler);

        Assert.Equal(passed, string.Join(" ", behind.Events));
    }

    [Fact]
    public void DontDestroyKeepsItsObjectThroughASceneLoad()
    {
        var kept = Stage.Attach<DontDestroy>(new GameObject("Kept")).gameObject;
        var other = new GameObject("Other");
        SceneManager.LoadScene("next");
        // The load takes effect on the next frame: right after the call, the other object still
        // exists.
        Assert.True(other);
        Player.RunFrame(1f / 60f);

        Assert.Equal("next", SceneManager.GetActiveScene().name);
        Assert.True(kept);
        Assert.False(other);
    }

    [Fact]
    public void ResumeReachesUserDataManagerInAStartedGame()
    {
        using var logs = new LogCapture();
        StartGame();
        // Counts only that exact log line, the one UserDataManager writes when it resumes.
        Func<int> resumes = () => logs.Lines.Count(l => l == "OnResume --- UserDataManager");
        // The focus at start comes before UserDataManager exists: it is made once resources are ready.
        Assert.Equal(0, resumes());

        // Pausing writes no resume line; unpausing writes one, and losing then regaining focus
        // writes a second.
        Player.SendToAll("OnApplicationPause", true);
        Assert.Equal(0, resumes());
        Player.SendToAll("OnApplicationPause", false);
        Assert.Equal(1, resumes());
        Player.SendToAll("OnApplicationFocus", false);
        Player.SendToAll("OnApplicationFocus", true);
        Assert.Equal(2, resumes());
    }
}
