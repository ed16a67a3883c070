// Stand-in for NGUI's UIBasicSprite, UISprite, UITexture, UIAtlas and UISpriteData: keep the values set on them; draw nothing.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    public Type type = Type.Simple;

    protected float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    public bool invert = false;
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;

    /// <summary>
    /// This project's NGUI greys a sprite out with it.
    /// </summary>
    public bool disabled;

    public UISpriteData GetAtlasSprite()
    {
        if (atlas == null)
        {
            return null;
        }
        return atlas.GetSprite(spriteName);
    }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    public Material material;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        for (int i = 0; i < spriteList.Count; ++i)
        {
            if (spriteList[i].name == name)
            {
                return spriteList[i];
            }
        }
        return null;
    }
}

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int width = 0;
    public int height = 0;

    public int paddingLeft = 0;
    public int paddingRight = 0;
    public int paddingTop = 0;
    public int paddingBottom = 0;
}
