/*
 * Host example: does Unity's part and no more. Launch builds the launch scene (an object with
 * GameManager, its RootCanvas and the EventSystem below it, so they survive scene loads) with
 * GameManager's inspector fields taken from "Field=Value" arguments; Execute runs one typed
 * command: click PATH, type PATH TEXT, tap N, key NAME, wait SECONDS, show, quit. A PATH runs from
 * the root canvas; a segment Name[N] picks the Nth (from 0) of same-named siblings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

public static class GameHost
{
    public static GameManager Launch(params string[] args)
    {
        var root = new GameObject("GameManager");
        root.SetActive(false);
        var gameManager = root.AddComponent<GameManager>();
        var canvasObj = new GameObject("RootCanvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
        canvasObj.transform.SetParent(root.transform, false);
        ((RectTransform)canvasObj.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(root.transform, false);
        gameManager.RootCanvas = canvasObj.GetComponent<Canvas>();
        foreach (var arg in args.Where(a => a.Contains('=')))
        {
            var pair = arg.TrimStart('-').Split('=', 2);
            var field = typeof(GameManager).GetField(pair[0]) ?? throw new ArgumentException("GameManager has no field " + pair[0]);
            field.SetValue(gameManager, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair[1])
                : Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
        }
        root.SetActive(true);
        return gameManager;
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "click":
                return Click(arg);
            case "type":
                var pathAndText = arg.Split(' ', 2);
                return Type(pathAndText[0], pathAndText.Length > 1 ? pathAndText[1] : "");
            case "tap":
                for (var i = 0; i < int.Parse(arg); i++)
                {
                    Player.MouseUp(Vector2.zero);
                    Player.RunFrame(1f / 60f);
                }
                return "tapped " + arg;
            case "key":
                Player.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                return "key " + arg;
            case "wait":
                Player.RunFor(float.Parse(arg, CultureInfo.InvariantCulture));
                return "";
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return "quit";
            default:
                return "unknown command: " + parts[0];
        }
    }

    private static Transform RootCanvas => GameManager.instance != null ? GameManager.instance.RootCanvas.transform : null;

    /// <summary>Follows a path of existing children only; it never creates placeholder children.</summary>
    public static GameObject Find(string path)
    {
        var current = RootCanvas;
        foreach (var segment in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            if (current == null) return null;
            var name = segment;
            var index = 0;
            var open = segment.LastIndexOf('[');
            if (open > 0 && segment.EndsWith("]"))
            {
                name = segment.Substring(0, open);
                index = int.Parse(segment.Substring(open + 1, segment.Length - open - 2));
            }
            current = current.Cast<Transform>().Where(t => t.gameObject && t.name == name).Skip(index).FirstOrDefault();
        }
        return current != null ? current.gameObject : null;
    }

    private static bool InputBlocked => EventSystem.current == null || !EventSystem.current.isActiveAndEnabled;

    private static string Click(string path)
    {
        var go = Find(path);
        var button = go != null ? go.GetComponents<Button>().FirstOrDefault() : null;
        if (button == null || !go.activeInHierarchy || !button.isActiveAndEnabled || !button.IsInteractable()) return "no active button at " + path;
        if (InputBlocked) return "input is blocked";
        var position = (Vector2)go.transform.position;
        Player.MouseUp(position);
        // The click goes straight to this object's handlers, with no raycast and no pointer down
        // or up; in Unity the topmost hit under the pointer takes the click, so a covering graphic
        // would block it.
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current) { position = position }, ExecuteEvents.pointerClickHandler);
        return "clicked " + path;
    }

    private static string Type(string path, string text)
    {
        var go = Find(path);
        var field = go != null ? go.GetComponents<InputField>().FirstOrDefault() : null;
        if (field == null || !go.activeInHierarchy || !field.isActiveAndEnabled || !field.IsInteractable()) return "no active input field at " + path;
        if (InputBlocked) return "input is blocked";
        // The whole text arrives at once, so onValueChanged fires once rather than once per typed
        // character as in Unity.
        field.text = text;
        field.onEndEdit.Invoke(text);
        return "typed " + path;
    }

    /// <summary>The active hierarchy under the root canvas, with texts, sprites and buttons.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        if (RootCanvas != null) Show(RootCanvas, 0, sb);
        return sb.ToString().TrimEnd();
    }

    private static void Show(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        sb.Append(new string(' ', depth * 2)).Append(t.name);
        if (t.GetComponents<Button>().Any()) sb.Append(" [button]");
        foreach (var text in t.GetComponents<Text>()) sb.Append(" text=\"").Append(text.text).Append('"');
        foreach (var image in t.GetComponents<Image>()) sb.Append(" sprite=").Append(image.sprite != null ? image.sprite.name : "none");
        foreach (var field in t.GetComponents<InputField>()) sb.Append(" input=\"").Append(field.text).Append('"');
        sb.AppendLine();
        foreach (Transform child in t) Show(child, depth + 1, sb);
    }
}
