using UnityEngine;

/// <summary>
/// 所有界面的基类：子类在 LoadGame 里设 formName，载入预制体 UIPrefabs/formName（不激活），
/// 挂在名为 "UIRoot" 的根物体下（场景根 SceneRoot 创建它）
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
            uiRoot = GameObject.Find("UIRoot").transform;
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
