// The host's part of the game's scenes: registers the three scene builders and the helpers they share.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        // The numbers are scene indexes; Program loads index 0, the Launcher, first.
        Host.RegisterScene("Launcher", 0, LauncherScene.Build);
        Host.RegisterScene("Menu", 1, MenuScene.Build);
        Host.RegisterScene("Game", 2, GameScene.Build);
    }

    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // With false the child keeps its local values rather than its world ones, so the
            // position set next is relative to the parent, or to the world for a root object.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    public static Image Picture(string name, Transform parent)
    {
        Image image = Add<Image>(name, parent);
        image.sprite = new Sprite();
        return image;
    }

    public static Button Btn(string name, Transform parent, UnityAction onClick = null)
    {
        Button button = Add<Button>(name, parent);
        // A button given no action has no listener; callers such as Notice add theirs later.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    public static Transform Canvas()
    {
        // Each scene's canvas is a root object named "Main Canvas".
        GameObject canvas = Obj("Main Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasGroup>();
        return canvas.transform;
    }

    // Prefabs are kept under an inactive parent, so they get no Awake.
    public static Transform Prefabs(Transform parent = null)
    {
        GameObject holder = Obj("Prefabs", parent);
        // Inactive, so every prefab under it is inactive in the hierarchy, and show and click pass
        // it by.
        holder.SetActive(false);
        return holder.transform;
    }

    public static AudioClip Clip(string name)
    {
        // Only the name is set on the clip.
        return new AudioClip { name = name };
    }
}
