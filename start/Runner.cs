// The typed commands: tap, hold, release, slide, axis, drag, pinch, wait, show, prefs, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Start runs once, then Execute runs for each input line. Actions report only the screen lines
/// that differ from the screen before them.
/// </summary>
public class Runner
{
    /// <summary>Seconds of frames that follow each action, so that what it started (a scene load) is done.</summary>
    public const float SettleTime = 0.1f;

    /// <summary>
    /// Main's loop reads this after each command to stop reading input.
    /// </summary>
    public bool Quit { get { return Engine.QuitRequested; } }

    /// <summary>Registers the scenes, loads scene 0 and runs until the menu is up (or a second has passed).</summary>
    public void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Frame();
        // Frames keep running while the active scene still has build index 0, up to 60 more, then
        // one last frame runs.
        for (int i = 0; i < 60 && SceneManager.GetActiveScene().buildIndex == 0; i++) Engine.Frame();
        Engine.Frame();
    }

    /// <summary>Runs one command; answers what changed on screen, or the text asked for.</summary>
    public string Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces are ignored. For example, "tap  Level   2"
        // gives the command "tap" and the argument "Level 2".
        var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string command = parts[0].ToLowerInvariant();
        string arg = string.Join(" ", parts.Skip(1));
        switch (command)
        {
            // These three commands answer directly, with no before and after comparison.
            case "show": return Show();
            case "prefs": return string.Join("\n", PlayerPrefs.All().Select(p => p.Key + " = " + p.Value));
            case "quit":
                Application.Quit();
                return "bye";
        }
        // The screen is taken before the action so only new lines are returned. An error returns
        // at once without a diff.
        string before = Show();
        string error = Act(command, parts, arg);
        if (error != null) return error;
        return Changes(before, Show());
    }

    string Act(string command, string[] parts, string arg)
    {
        float number;
        switch (command)
        {
            case "tap":
            {
                var button = Find<Button>(arg, b => b.interactable && b.enabled);
                // Copies made by the game share their name: such a button is reached by its label (a text on it).
                if (button == null) button = Engine.Live<Button>().FirstOrDefault(b => b.interactable && b.enabled && b.GetComponentsInChildren<Text>().Any(t => t.text == arg));
                if (button == null) return "no active button named '" + arg + "'";
                UIInput.Click(button.gameObject);
                break;
            }
            case "hold":
            case "release":
            {
                var target = FindObject(arg);
                if (target == null) return "nothing active named '" + arg + "'";
                if (command == "hold") UIInput.PointerDown(target);
                else UIInput.PointerUp(target);
                break;
            }
            case "slide":
            {
                // The command needs exactly a name and a number, as in "slide SoundSlider 0.5".
                if (parts.Length != 3 || !TryNumber(parts[2], out number)) return "usage: slide NAME VALUE";
                var slider = Find<Slider>(parts[1], s => s.interactable && s.enabled);
                if (slider == null) return "no active slider named '" + parts[1] + "'";
                // Press, set, then release, so that pointer-up listeners see the new value.
                UIInput.PointerDown(slider.gameObject);
                slider.value = number;
                UIInput.PointerUp(slider.gameObject);
                break;
            }
            case "axis":
                if (parts.Length != 3 || !TryNumber(parts[2], out number)) return "usage: axis NAME VALUE";
                CrossPlatformInputManager.SetAxis(parts[1], number);
                break;
            case "drag":
            {
                if (parts.Length != 3 || !TryNumber(parts[1], out float dx) || !TryNumber(parts[2], out float dy)) return "usage: drag DX DY";
                // With the map open, a drag becomes one finger moving for one frame.
                if (MapOpen()) { Fingers(new Vector2(dx, dy)); break; }
                var panel = UnityEngine.Object.FindObjectOfType<ControlsPanel>();
                if (panel == null) return "no camera swipe area on screen";
                // The swipe starts at screen center, moves by the delta, and one frame runs before
                // the pointer leaves.
                var data = new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
                panel.PointerDown(data);
                data.delta = new Vector2(dx, dy);
                data.position += data.delta;
                panel.Drag(data);
                Engine.Frame();
                panel.PointerExit(data);
                break;
            }
            case "pinch":
                if (!TryNumber(arg, out number) || !MapOpen()) return "usage: pinch DISTANCE (on the open map)";
                // Two fingers move apart by half the distance each. For example, "pinch 100" gives
                // (-50,0) and (50,0), and a negative number moves them together.
                Fingers(new Vector2(-number / 2f, 0f), new Vector2(number / 2f, 0f));
                break;
            case "wait":
                if (!TryNumber(arg, out number) || number < 0) return "usage: wait SECONDS";
                // Wait runs exactly the given seconds, with no extra SettleTime added.
                Engine.Run(number);
                return null;
            default:
                return "unknown command '" + command + "' (tap, hold, release, slide, axis, drag, pinch, wait, show, prefs, quit)";
        }
        Engine.Run(SettleTime);
        return null;
    }

    static bool MapOpen()
    {
        return MapController.Instance != null && MapController.Instance.isActiveAndEnabled;
    }

    /// <summary>Fingers on the screen for one frame, side by side, each moved by its delta (the map's pan and pinch).</summary>
    static void Fingers(params Vector2[] deltas)
    {
        for (int i = 0; i < deltas.Length; i++)
        {
            // Fingers are spaced a screen width apart around the center. With two fingers and a
            // width of 800, the offsets are -0.5 and +0.5, giving x of 0 and 800; one finger sits
            // at 400.
            var at = new Vector2(Screen.width / 2f + (i - (deltas.Length - 1) / 2f) * Screen.width, Screen.height / 2f);
            Input.touches.Add(new Touch { fingerId = i, position = at + deltas[i], deltaPosition = deltas[i], phase = TouchPhase.Moved });
        }
        Engine.Frame();
        // Clearing the touches after the frame makes them last exactly one frame.
        Input.touches.Clear();
    }

    static bool TryNumber(string text, out float value)
    {
        // The invariant culture makes "0.5" parse the same whatever the machine's locale is.
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static T Find<T>(string name, Func<T, bool> usable) where T : Component
    {
        return Engine.Live<T>().FirstOrDefault(c => c.name == name && usable(c));
    }

    static GameObject FindObject(string name)
    {
        return Engine.Live<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    static string Changes(string before, string after)
    {
        // The comparison is set-based: removed lines and lines whose text was already on screen
        // elsewhere are not reported.
        var old = new HashSet<string>(before.Split('\n'));
        var changed = after.Split('\n').Where(l => !old.Contains(l)).ToList();
        return changed.Count == 0 ? "(no change)" : string.Join("\n", changed);
    }

    public string Show() { return ScreenText.Describe(); }
}
