// Stand-in for NGUI (the UI toolkit): controls that hold a value and notify their onChange
// listeners (toggle with groups, input, slider/progress bar), the scroll view and the grid layout.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    private Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    // 调用列表中的每个回调（回调里可以修改列表）
    internal static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
        {
            if (del.callback != null) del.callback();
        }
    }
}

public class UIToggle : MonoBehaviour
{
    // 同组（非0）的开关互斥：打开一个会关掉其它
    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    private bool isOn;
    private bool started;

    // 启动前只记下初值，启动后改变时通知
    public bool value
    {
        get { return isOn; }
        set
        {
            if (!started) isOn = value;
            else if (isOn != value) Set(value);
        }
    }

    // 启动时按初值（开或关）通知一次监听者，如 NGUI
    void Start()
    {
        started = true;
        Set(isOn);
    }

    void Set(bool state)
    {
        isOn = state;
        if (state && group != 0)
        {
            foreach (GameObject root in GameObject.AllRoots)
            {
                foreach (UIToggle other in root.GetComponentsInChildren<UIToggle>(true))
                {
                    if (other != this && other.group == group) other.value = false;
                }
            }
        }
        EventDelegate.Execute(onChange);
    }

    // 预制体的复制品有自己的监听列表
    internal override void ResetForClone(GameObject newOwner)
    {
        base.ResetForClone(newOwner);
        onChange = new List<EventDelegate>(onChange);
    }

    // 点击：组内的开关只能点开，单独的开关切换
    void OnClick()
    {
        if (!enabled) return;
        value = group != 0 || !value;
    }
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    private float amount = 1f;

    public float value
    {
        get { return amount; }
        set
        {
            float clamped = System.Math.Clamp(value, 0f, 1f);
            if (amount == clamped) return;
            amount = clamped;
            Notify();
        }
    }

    // 启动时也通知一次监听者，如 NGUI
    void Start()
    {
        Notify();
    }

    void Notify()
    {
        EventDelegate.Execute(onChange);
    }
}

public class UISlider : UIProgressBar { }

// 没有画面可以滚动：复位什么也不做
public class UIScrollView : MonoBehaviour
{
    public void ResetPosition() { }
}

public class UIGrid : MonoBehaviour
{
    // 激活的子物体按顺序横排
    public void Reposition()
    {
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(200f * index, 0f, child.localPosition.z);
            index++;
        }
    }
}
