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
        sb.Append("  timeScale: " + Number(Time.timeScale) + "  sound: " + Number(SoundManager.globalSoundsVolume) + "  music: " + Number(SoundManager.globalMusicVolume));
        // A nested canvas shows within its panel; a canvas that is itself a button (the Alternative shop's skin
        // copies) is one panel.
        foreach (var canvas in Engine.Live<Canvas>().Where(c => c.transform.parent == null).ToList())
            foreach (Transform panel in canvas.GetComponent<Button>() != null ? new[] { canvas.transform } : canvas.transform.Cast<Transform>().ToArray())
            {
                if (!panel.gameObject.activeInHierarchy) continue;
                var items = new List<string>();
                Collect(panel, items);
                sb.Append("\n" + panel.name + ":" + (items.Count == 0 ? "" : " " + string.Join("  ", items)));
            }
        var player = Player.Instance;
        if (player != null && player.gameObject.activeInHierarchy)
        {
            sb.Append("\nplayer: " + player.transform.position + "  skin " + Skin(player.transform));
            // Stats that never started (the menu's preview) have no value to show.
            var stats = player.abilities.OfType<StatAbility>().Where(s => s.initialized).Select(s => s.name + " " + Number(s.Value) + "/" + Number(s.maxValue)).ToList();
            if (stats.Count > 0) sb.Append("\nstats: " + string.Join(", ", stats));
            var active = player.abilities.Where(a => a != null && a.active && !(a is StatAbility)).Select(a => a.name);
            sb.Append("\nabilities: " + string.Join(", ", active));
        }
        // The camera, the doors (their leaf's angle) and the billboards (where they face).
        var cam = Camera.main;
        if (cam != null) sb.Append("\ncamera: " + cam.transform.position + " looking " + cam.transform.forward);
        foreach (var door in Engine.Live<Door>()) sb.Append("\ndoor: " + door.name + " " + (int)System.Math.Round(door.doorTransform.localEulerAngles.y) % 360 + "°");
        foreach (var sign in Engine.Live<Billboard>()) sb.Append("\nbillboard: " + sign.name + " facing " + sign.transform.forward);
        // The open map: where its camera looks, its zoom, and the marks (by their sprite) under the legend's container.
        var map = MapController.Instance;
        if (map != null && map.isActiveAndEnabled)
        {
            var marks = MapLegendController.Instance.MapMarksContainer.Cast<Transform>().Select(m => m.GetComponent<SpriteRenderer>())
                .Where(r => r != null && r.sprite != null).Select(r => r.sprite.name + " (" + Number(r.transform.position.x) + ", " + Number(r.transform.position.z) + ")");
            var at = map.mapCamera.transform.position;
            sb.Append("\nmap: camera (" + Number(at.x) + ", " + Number(at.z) + ") size " + Number(map.mapCamera.orthographicSize) + "  marks: " + string.Join(", ", marks));
        }
        sb.Append(Scenes.BotsText());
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
                case Bar bar:
                    items.Add(bar.name + " " + bar.Fill + "/" + bar.MaxValue);
                    break;
                case ShopItem item when item.mannequin != null:
                    items.Add("preview<" + Skin(item.mannequin.transform) + ">");
                    break;
            }
        }
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Collect(child, items);
    }

    /// <summary>The material on an animal's shown body, and its scale where an age changed it.</summary>
    static string Skin(Transform animal)
    {
        var body = animal.GetComponentsInChildren<Renderer>(true).FirstOrDefault(r => r is SkinnedMeshRenderer && r.gameObject.activeSelf);
        float scale = animal.localScale.x;
        return (body != null && body.sharedMaterial != null ? body.sharedMaterial.name : "-") + (scale == 1f ? "" : " scale " + Number(scale));
    }

    static string Number(float value)
    {
        return System.Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
    }
}
