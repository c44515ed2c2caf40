// Stand-in for the game engine's UnityEngine API: UI (Text, Image, Button, InputField, Canvas, CanvasGroup),
// UnityEvent/UnityAction, renderers, sprites and materials.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        // Calls set up with the scene (as an inspector would): kept by Instantiate, their target remapped into the copy.
        internal List<(Delegate call, object[] args)> persistent = new List<(Delegate, object[])>();

        public int GetPersistentEventCount()
        {
            return persistent.Count;
        }

        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach ((Delegate call, object[] args) p in persistent)
            {
                object target;
                Delegate call = p.call.Target is Object && map.TryGetValue(p.call.Target, out target)
                    ? Delegate.CreateDelegate(p.call.GetType(), target, p.call.Method) : p.call;
                copy.persistent.Add((call, p.args));
            }
            return copy;
        }

        protected void InvokePersistent()
        {
            foreach ((Delegate call, object[] args) p in persistent.ToArray())
            {
                if (!(p.call.Target is Object) || (Object)p.call.Target != null)
                {
                    p.call.DynamicInvoke(p.args);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void AddPersistentListener(UnityAction call) { persistent.Add((call, null)); }
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) { persistent.Add((call, new object[] { argument })); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        Sprite over;
        float fill = 1f;

        public Sprite overrideSprite
        {
            get { return over != null ? over : sprite; }
            set { over = value; }
        }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope
    {
        Today,
        Week,
        AllTime
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
        public float alpha = 1f;
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material mat;

        public Material material
        {
            get { return mat ?? (mat = new Material()); }
            set { mat = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
