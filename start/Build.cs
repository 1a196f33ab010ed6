// Plain helpers for the scene builders: UI shapes, placeholder art, prefabs and wiring.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Build
{
    /// <summary>A GameObject under the parent (or a root), with the components asked for.</summary>
    public static GameObject Node(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A component on a new GameObject under the parent.</summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Node(name, parent).AddComponent<T>();
    }

    /// <summary>A root canvas with an EventSystem beside it.</summary>
    public static Canvas Canvas(string name)
    {
        if (EventSystem.current == null) Add<EventSystem>("EventSystem");
        return Node(name, null, typeof(RectTransform)).AddComponent<Canvas>();
    }

    /// <summary>A UI object: a RectTransform under the parent, active or not.</summary>
    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        var go = Node(name, parent, typeof(RectTransform));
        go.SetActive(active);
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Panel(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, Sprite sprite = null)
    {
        var image = Panel(name, parent).AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var go = Panel(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    public static Slider Slider(string name, Transform parent, float value = 1f)
    {
        var slider = Panel(name, parent).AddComponent<Slider>();
        slider.value = value;
        return slider;
    }

    /// <summary>A stat bar: a filled image with the StatBar that drives it.</summary>
    public static StatBar StatBar(string name, Transform parent)
    {
        var go = Panel(name, parent);
        var bar = go.AddComponent<StatBar>();
        bar.bar = Image("Fill", go.transform);
        bar.bar.type = UnityEngine.UI.Image.Type.Filled;
        bar.icon = Image("Icon", go.transform);
        return bar;
    }

    /// <summary>Blank placeholder art with a name.</summary>
    public static Sprite Sprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    public static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    public static Material Material(string name)
    {
        return new Material((Shader)null) { name = name };
    }
}
