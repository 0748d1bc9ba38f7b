// Small builders the player's scene code uses to make the objects a Unity scene would hold.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class UIKit
{
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent).AddComponent<T>();

    public static RectTransform Rect(string name, Transform parent)
    {
        var go = Obj(name, parent, typeof(RectTransform));
        return (RectTransform)go.transform;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Rect(name, parent).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent)
    {
        return Rect(name, parent).gameObject.AddComponent<Image>();
    }

    // A button whose onClick is bound to the handler the scene would bind; `click NAME` presses it.
    public static Button Button(string name, Transform parent, UnityAction onClick, string label = null)
    {
        var go = Rect(name, parent).gameObject;
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        if (label != null) Text("Text", go.transform, label);
        return b;
    }

    public static Material Material(string name, Color color)
    {
        var m = new Material(Shader.Find("Standard"));
        m.name = name;
        m.color = color;
        return m;
    }
}
