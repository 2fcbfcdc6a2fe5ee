// Stand-in for NGUI (the UI toolkit): UICamera turns a tap or a drag on an object into the touch
// messages NGUI sends (OnPress, OnClick, OnDrag), not to an object whose collider is disabled; UIEventListener
// hands them to its delegates.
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

    // 点击：按下、抬起、点击
    public static void Tap(GameObject go)
    {
        if (!Hit(go)) return;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    // 拖动：按下、拖动 delta、抬起
    public static void Drag(GameObject go, Vector2 delta)
    {
        if (!Hit(go)) return;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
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
