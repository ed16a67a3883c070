using UnityEngine;

/// <summary>
/// One resource line of the globe info panel: its icon and its amount text.
/// </summary>
public class UI_3DEarthIntrodcutionRes : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Details;
}
