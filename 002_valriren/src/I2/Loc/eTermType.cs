/*
 * Names the kinds of content a term can hold, from text to assets.
 */
namespace I2.Loc
{
    public enum eTermType
    {
        Text = 0,
        Font = 1,
        Texture = 2,
        AudioClip = 3,
        GameObject = 4,
        TK2dFont = 5,
        TK2dCollection = 6,
        Object = 7
    }
}
