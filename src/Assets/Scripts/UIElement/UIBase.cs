using UnityEngine;

/// <summary>
/// 所有界面的基类：子类在 LoadGame 里设 formName，载入预制体 UIPrefabs/formName（不激活），
/// 挂在名为 "UIRoot" 的根物体下（启动物体创建它，没有时在这里创建）
/// </summary>
public class UIBase
{
    protected string formName;
    protected Transform TranSelf;

    private static Transform uiRoot = null;

    protected virtual void LoadGame()
    {
        if (uiRoot == null)
        {
            GameObject root = GameObject.Find("UIRoot");
            if (root == null)
            {
                root = new GameObject("UIRoot");
            }
            uiRoot = root.transform;
        }
        TranSelf = ResHelper.Self.LoadUi(formName, uiRoot).transform;
    }

    public virtual void Show()
    {
        if (TranSelf == null)
        {
            LoadGame();
        }
        TranSelf.gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        if (TranSelf != null)
        {
            TranSelf.gameObject.SetActive(false);
        }
    }

    public bool Visible
    {
        get { return TranSelf != null && TranSelf.gameObject.activeSelf; }
    }
}
