// Stand-in for NGUI, the UI kit the screens are made with: widgets keep their state (nothing is drawn),
// AddChild makes live copies, TweenPosition and SpringPanel move their objects.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100, height = 100;

    public float alpha
    {
        get => color.a;
        set => color.a = value;
    }

    public void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
    public enum Effect { None, Outline8 }

    public string text = "";
    public int fontSize = 30;
    public Effect effectStyle;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = new Vector2(1f, 1f);
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public static class NGUITools
{
    /// <summary>A live copy of the prefab under parent, at local position zero and scale one.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        go.name = prefab.name;
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }
}

/// <summary>Moves localPosition from <see cref="from"/> to <see cref="to"/> over duration once enabled.</summary>
public class TweenPosition : MonoBehaviour
{
    public Vector3 from, to;
    public float duration = 1f;
    float elapsed;

    void Update()
    {
        elapsed += Time.deltaTime;
        transform.localPosition = Vector3.Lerp(from, to, duration > 0f ? elapsed / duration : 1f);
        if (elapsed >= duration) enabled = false;
    }
}

/// <summary>Springs its object's localPosition to <see cref="target"/> while enabled.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    void Update()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, strength * Time.deltaTime);
        if ((transform.localPosition - target).magnitude >= 0.5f) return;
        transform.localPosition = target;
        enabled = false;
    }
}
