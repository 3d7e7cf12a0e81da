/*
 * Drives the game from text. Main starts a Player, then feeds each line from standard input to Do
 * and prints the reply, until input ends or a quit is requested. Do splits off the command word
 * and hands the rest to the matching method. Waiting advances EngineHost in fixed frames, while
 * click, press, release and tap act on the first active object with the given name. Show reads
 * back the active scene's visible UI state, so the effect of each command can be checked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The host's part: registers the scenes in build order, loads the splash, runs frames of 1/30 s and passes the
// player's typed commands on, one a line.
public class Player
{
    /// <summary>
    /// One frame lasts 1/30 s, so waiting 1 second runs 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    public static void Main()
    {
        var player = new Player();
        player.Start();
        string line;
        // The reply to quit, "bye", is still printed, because the loop condition is checked only
        // after the line has been handled.
        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
            Console.WriteLine(player.Do(line));
    }

    public void Start()
    {
        MenuScenes.Register();
        EngineHost.LoadFirstScene();
    }

    public string Do(string line)
    {
        // The trimmed line is split into at most two parts: the command word, and everything after
        // it as one argument that may itself contain spaces. A blank line yields no words and an
        // empty reply.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            // The invariant culture makes "0.5" parse the same on every machine. An argument that
            // is not a number throws, and nothing here catches it.
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return "ok";
            case "click": return Click(arg);
            case "press": return Pedal(arg, true);
            case "release": return Pedal(arg, false);
            case "tap":
                var tapped = Find(arg);
                if (tapped == null) return "no active object " + arg;
                EngineHost.SendMouseDown(tapped);
                return "ok";
            case "key":
                if (arg != "escape") return "unknown key " + arg;
                Input.ReleaseKey(KeyCode.Escape);
                Wait(FrameTime);
                return "ok";
            case "focus":
                // Any argument other than "off", including an empty one, sends focus true.
                EngineHost.SendApplicationFocus(arg != "off");
                return "ok";
            case "show": return Show();
            case "quit": EngineHost.quitRequested = true; return "bye";
            default: return "commands: wait S | click BUTTON | press/release gas|turbo|left|right | tap OBJECT | key escape | focus off | show | quit";
        }
    }

    public void Wait(float seconds)
    {
        // The frame count is round(seconds / FrameTime), with a minimum of 1: wait 1 runs 30
        // frames, wait 0.1 runs 3, and wait 0 still runs 1. The loop also stops early if a frame
        // sets quitRequested.
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FrameTime)) && !EngineHost.quitRequested; i++)
            EngineHost.Frame(FrameTime);
    }

    /// <summary>
    /// Returns the first object in EngineHost.Objects order with that name that is active in the
    /// hierarchy, or null if there is none.
    /// </summary>
    public GameObject Find(string name) => EngineHost.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    public string Click(string name)
    {
        // Only active objects of that name that carry an enabled Button are considered, and the
        // first wins, so a same-named object without a usable button is passed over.
        Button button = EngineHost.Objects.Where(g => g.name == name && g.activeInHierarchy)
            .Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled);
        if (button == null) return "no active button " + name;
        // A button that is not interactable is reported without invoking its listeners.
        if (!button.interactable) return name + " is not interactable";
        button.onClick.Invoke();
        return "ok";
    }

    public string Pedal(string name, bool down)
    {
        var pedal = Find(name)?.GetComponent<EventTrigger>();
        if (pedal == null) return "no active pedal " + name;
        (down ? pedal.pointerDown : pedal.pointerUp).Invoke();
        return "ok";
    }

    // The scene and each active UI object: its text, anchored position, fill, alpha and whether it is interactable.
    public string Show()
    {
        var text = new StringBuilder("scene " + SceneManagerName() + "\n");
        // Starts from each root object and expands it with Tree, so the listing follows hierarchy
        // order with each parent before its children; inactive objects are then dropped.
        foreach (GameObject go in EngineHost.Objects.Where(g => g.transform.parent == null).SelectMany(Tree).Where(g => g.activeInHierarchy))
        {
            var graphic = go.GetComponent<Graphic>();
            var button = go.GetComponent<Button>();
            // Only objects with a Graphic, a Button or an EventTrigger are listed.
            if (graphic == null && button == null && go.GetComponent<EventTrigger>() == null) continue;
            var rect = (RectTransform)go.transform;
            text.Append("  ").Append(go.name);
            if (graphic is TMP_Text tmp) text.Append(" \"").Append(tmp.text).Append('"');
            if (graphic is Text uiText) text.Append(" \"").Append(uiText.text).Append('"');
            text.Append(" at ").Append(rect.anchoredPosition);
            // Fill and alpha are printed only when below 1, with two decimals in the invariant
            // culture; for example, a half-filled image shows "fill 0.50".
            if (graphic is Image image && image.fillAmount < 1) text.Append(" fill ").Append(image.fillAmount.ToString("F2", CultureInfo.InvariantCulture));
            if (graphic != null && graphic.color.a < 1) text.Append(" alpha ").Append(graphic.color.a.ToString("F2", CultureInfo.InvariantCulture));
            if (button != null) text.Append(button.interactable ? " [button]" : " [button, not interactable]");
            text.Append('\n');
        }
        return text.ToString();
    }

    /// <summary>
    /// Pre-order walk that yields the object itself, then each child's subtree in transform order.
    /// </summary>
    static IEnumerable<GameObject> Tree(GameObject go) =>
        new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(child => Tree(child.gameObject)));

    static string SceneManagerName() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
