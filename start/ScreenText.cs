// `show`: the screen as text. One line of state, then one line per active panel (a child of a
// canvas) with its buttons, texts, sliders, bars and images, then the player.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class ScreenText
{
    public static string Describe()
    {
        var sb = new StringBuilder();
        var gm = Object.FindObjectOfType<BralaRel.GameManager>();
        sb.Append("scene: " + SceneManager.GetActiveScene().name);
        if (gm != null) sb.Append("  state: " + gm.state + "  money: " + gm.scores);
        sb.Append("  timeScale: " + Number(Time.timeScale));
        foreach (var canvas in Engine.Live<Canvas>().ToList())
            foreach (Transform panel in canvas.transform)
            {
                if (!panel.gameObject.activeInHierarchy) continue;
                var items = new List<string>();
                Collect(panel, items);
                sb.Append("\n" + panel.name + ":" + (items.Count == 0 ? "" : " " + string.Join("  ", items)));
            }
        var player = Player.Instance;
        if (player != null && player.gameObject.activeInHierarchy)
        {
            sb.Append("\nplayer: " + player.transform.position);
            // Stats that never started (the menu's preview) have no value to show.
            var stats = player.abilities.OfType<StatAbility>().Where(s => s.initialized).Select(s => s.name + " " + Number(s.Value) + "/" + Number(s.maxValue)).ToList();
            if (stats.Count > 0) sb.Append("\nstats: " + string.Join(", ", stats));
            var active = player.abilities.Where(a => a != null && a.active && !(a is StatAbility)).Select(a => a.name);
            sb.Append("\nabilities: " + string.Join(", ", active));
        }
        // What GamePrefabs keeps spawned, per group: live items / spawn points.
        var spawner = GamePrefabs.Instance;
        if (spawner != null)
        {
            var groups = spawner.items.Where(i => i.container != null)
                .Select(i => i.name + " " + i.container.Cast<Transform>().Count(c => c.gameObject.activeSelf) + "/" + i.points.Length);
            sb.Append("\nspawned: " + string.Join(", ", groups));
        }
        return sb.ToString();
    }

    static void Collect(Transform t, List<string> items)
    {
        foreach (var c in t.GetComponents<Component>())
        {
            switch (c)
            {
                case Button b when b.enabled:
                    items.Add("[" + b.name + (b.interactable ? "" : " (off)") + "]");
                    break;
                case Text text when text.enabled && text.text.Length > 0:
                    items.Add(text.name + " \"" + text.text.Replace("\n", " ") + "\"");
                    break;
                case Slider s:
                    items.Add(s.name + "=" + Number(s.value));
                    break;
                case Image img when img.enabled && img.type == Image.Type.Filled:
                    var statBar = t.parent != null ? t.parent.GetComponent<StatBar>() : null;
                    items.Add((statBar != null && statBar.bar == img ? statBar.name : img.name) + " " + Number(img.fillAmount * 100) + "%");
                    break;
                case Image img when img.enabled && img.sprite != null && t.GetComponent<Button>() == null:
                    items.Add(img.name + "<" + img.sprite.name + ">");
                    break;
            }
        }
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Collect(child, items);
    }

    static string Number(float value)
    {
        return System.Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
    }
}
