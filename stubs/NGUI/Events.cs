// Stand-in for NGUI (the UI toolkit): UICamera turns a press, a drag and a release on an object (and a tap or
// a whole drag) into the touch messages NGUI sends (OnPress, OnDrag, then OnClick, or OnDrop after a drag), not
// to an object whose collider is disabled; UIEventListener hands them to its delegates.
using UnityEngine;

public static class UICamera
{
    // 碰撞体被禁用的物体点不到 (射线只命中启用的碰撞体)
    static bool Hit(GameObject go)
    {
        foreach (BoxCollider2D box in go.GetComponents<BoxCollider2D>()) if (!box.enabled) return false;
        foreach (BoxCollider box in go.GetComponents<BoxCollider>()) if (!box.enabled) return false;
        return true;
    }

    static GameObject pressed;
    static bool dragged;

    // 按下 (只有点得到的物体)
    public static void Press(GameObject go)
    {
        if (!Hit(go)) return;
        pressed = go;
        dragged = false;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
    }

    // 按住时拖动 delta
    public static void Move(GameObject go, Vector2 delta)
    {
        if (go != pressed) return;
        dragged = true;
        go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }

    // 抬起：没拖动过是点击，拖动过则在手指下的物体 (同一物体) 上放下
    public static void Release(GameObject go)
    {
        if (go != pressed) return;
        pressed = null;
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (dragged) go.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    // 点击：按下、抬起、点击
    public static void Tap(GameObject go)
    {
        Press(go);
        Release(go);
    }

    // 拖动：按下、拖动 delta、抬起、放下
    public static void Drag(GameObject go, Vector2 delta)
    {
        Press(go);
        Move(go, delta);
        Release(go);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public BoolDelegate onHover;
    public VectorDelegate onDrag;

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>();
    }

    void OnClick() { if (onClick != null) onClick(gameObject); }

    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }

    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
}
