// Stand-in for NGUI (the UI toolkit): widgets hold their values (label text and colours, sprite name,
// texture, size, alpha); nothing is drawn. The player's text view reads these values.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = new Color(1f, 1f, 1f, 1f);
    public int width = 100;
    public int height = 100;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow }

    public string text = "";
    public Effect effectStyle = Effect.None;
    public Color effectColor = new Color(0f, 0f, 0f, 1f);
    public bool applyGradient;
    public Color gradientTop = new Color(1f, 1f, 1f, 1f);
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);
}

public class UISprite : UIWidget
{
    public string spriteName = "";

    // 没有图集：尺寸保持不变
    public void MakePixelPerfect() { }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public float fillAmount = 1f;
}

// 帧动画只保存参数（没有图集可以轮播）
public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix = "";
    public int framesPerSecond = 30;
}

// 字体资源的类型（Resources.Load<UIFont>）
public class UIFont : MonoBehaviour { }

public static class NGUITools
{
    public static float soundVolume = 1f;
}
