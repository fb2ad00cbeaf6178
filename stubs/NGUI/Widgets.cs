// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture, UIProgressBar, UIScrollBar,
// UIFont, UIRoot): they draw nothing and hold what the game sets.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIBasicSprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName = "";
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
}

public class UIProgressBar : MonoBehaviour
{
    public UIWidget foregroundWidget;

    [SerializeField]
    private float mValue = 1f;

    /// <summary>Held between 0 and 1.</summary>
    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UIScrollBar : UIProgressBar
{
}

public class UIFont : MonoBehaviour
{
    public UIFont replacement { get; set; }
}

public class UIRoot : MonoBehaviour
{
}
