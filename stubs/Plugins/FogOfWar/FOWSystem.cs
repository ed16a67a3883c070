// Stand-in for the fog-of-war system (FOWSystem): IsVisible answers from the enabled revealers' positions and ranges; the fog texture is a plain texture that nothing paints.
using UnityEngine;

public class FOWSystem : LevelSingleton<FOWSystem>
{
    /// <summary>Cheat switch: with the fog off everything is visible.</summary>
    public static bool IsFogOff;

    public bool isActive = true;
    /// <summary>Size of the world that the fog covers, centred on the origin.</summary>
    public int worldSize = 256;
    public int textureSize = 128;

    private Texture2D m_texture0;

    public Texture2D texture0
    {
        get { return m_texture0; }
    }

    protected override void Initialize()
    {
        base.Initialize();
        if (m_texture0 == null)
        {
            m_texture0 = new Texture2D(textureSize, textureSize);
        }
    }

    /// <summary>
    /// True when the fog is inactive or off, or when the point lies inside the range ellipse
    /// (range.x across, range.y up) of an enabled revealer.
    /// </summary>
    public bool IsVisible(Vector3 pos)
    {
        if (!isActive || IsFogOff)
        {
            return true;
        }
        for (int i = 0; i < FOWRevealer.revealers.Count; i++)
        {
            if (FOWRevealer.revealers[i].Reveals(pos))
            {
                return true;
            }
        }
        return false;
    }
}
