// Host helpers for building scene objects and prefabs (used by Scenes.cs and Prefabs.cs).
using UnityEngine;
using UnityEngine.UI;

static class Build
{
    // New GameObject parented with local pose zero.
    public static GameObject Obj(string name, Transform parent = null, string tag = null, int layer = 0)
    {
        var go = new GameObject(name);
        if (tag != null) go.tag = tag;
        go.layer = layer;
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    // UI object (with a RectTransform).
    public static GameObject UI(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.layer = 5;
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        var t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    // A Slider with the children Unity's default slider has.
    public static Slider Slider(string name, Transform parent)
    {
        var go = UI(name, parent);
        UI("Background", go.transform).AddComponent<Image>();
        UI("Fill", UI("Fill Area", go.transform).transform).AddComponent<Image>();
        UI("Handle", UI("Handle Slide Area", go.transform).transform).AddComponent<Image>();
        return go.AddComponent<Slider>();
    }

    public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick, string label = null)
    {
        var go = UI(name, parent);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        if (label != null) Label("Text", go.transform, label);
        return b;
    }

    public static AudioClip Clip(string name) { var c = new AudioClip(); c.name = name; return c; }
    public static Sprite Sprite(string name) { var s = new Sprite(); s.name = name; return s; }

    // Creates a prefab asset inside Engine.AssetScope() and registers it under path.
    public static GameObject Prefab(string path, System.Func<GameObject> make)
    {
        GameObject go;
        using (Engine.AssetScope()) go = make();
        Engine.RegisterResource(path, go);
        return go;
    }
}
