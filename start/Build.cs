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

    /// <summary>
    /// What a Unity scene or prefab load gives the game's scripts: serialized arrays, lists, strings and
    /// [Serializable] class fields left null by the builder become empty, on every object of the tree.
    /// </summary>
    public static void Serialized(GameObject root)
    {
        foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) Fill(c, 0);
    }

    public static void Serialized(ScriptableObject asset)
    {
        Fill(asset, 0);
    }

    static void Fill(object target, int depth)
    {
        if (target.GetType().Assembly != typeof(Build).Assembly || depth > 6 || (depth > 0 && target is UnityEngine.Object)) return;
        for (var t = target.GetType(); t != null && t.Assembly == typeof(Build).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = Empty(f.FieldType);
                    if (value == null) continue;
                    f.SetValue(target, value);
                }
                if (value is System.Collections.IList list && !(value is Array a && a.GetType().GetElementType().IsValueType))
                    foreach (var item in list) { if (item != null) Fill(item, depth + 1); }
                else Fill(value, depth + 1);
            }
    }

    static object Empty(Type type)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            return type.GetGenericArguments()[0].IsInterface ? null : Activator.CreateInstance(type);
        bool ours = type.Assembly == typeof(Build).Assembly || type.Assembly == typeof(UnityEngine.Object).Assembly;
        if (!ours || !type.IsClass || !type.IsSerializable || type.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(type)) return null;
        return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
    }
}
