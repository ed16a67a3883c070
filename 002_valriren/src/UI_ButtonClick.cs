/*
 * Relays a click to Target by method name through SendMessage, passing Parameter, but only when
 * both Target and Function are set.
 */
using UnityEngine;

public class UI_ButtonClick : MonoBehaviour {

    public GameObject Target;

    public string Function;

    public string Parameter = string.Empty;

    public void OnClick()
    {
        if (Target != null && !string.IsNullOrEmpty(Function))
        {
            Target.SendMessage(Function, Parameter);
        }
    }
}//class UI_ButtonClick
