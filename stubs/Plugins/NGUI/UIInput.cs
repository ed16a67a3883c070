// Stand-in for NGUI's UIInput and UIPopupList: keep the text or item chosen; a chosen item calls onChange; no keyboard submits the input by itself.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    /// <summary>
    /// The input that has the keyboard focus.
    /// </summary>
    public static UIInput selection;

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public bool selectAllTextOnFocus = true;

    string mValue = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (!value)
            {
                if (isSelected)
                {
                    selection = null;
                }
            }
            else
            {
                selection = this;
            }
        }
    }

    public void RemoveFocus()
    {
        isSelected = false;
    }
}

public class UIPopupList : UIWidgetContainer
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string mSelectedItem;

    /// <summary>
    /// Nothing opens the drawn list here, so it is never open.
    /// </summary>
    public static bool isOpen
    {
        get { return false; }
    }

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem != value)
            {
                mSelectedItem = value;
                if (mSelectedItem != null && current == null)
                {
                    current = this;
                    EventDelegate.Execute(onChange);
                    current = null;
                }
            }
        }
    }

    public void AddItem(string text)
    {
        items.Add(text);
    }
}
