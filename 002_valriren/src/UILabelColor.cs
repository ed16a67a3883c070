/*
 * Holds a label and two colour pairs, one for the yes state and one for the no state, and applies
 * a pair's fill and outline colours to the label. Each setter returns silently when no label is
 * assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class UILabelColor
{
    public Color m_YesColor;
    public Color m_YesColorOut;

    public Color m_NoColor;
    public Color m_NoColorOut;

    public UILabel m_label;

    public UILabelColor()
    {

    }
    public void SetTextColor(bool bYes)
    {
        if(null == this.m_label)
        {
            return;
        }

        if(bYes)
        {
            this.m_label.color=this.m_YesColor;
            this.m_label.effectColor = this.m_YesColorOut;
        }
        else
        {
            this.m_label.color = this.m_NoColor;
            this.m_label.effectColor = this.m_NoColorOut;
        }
    }

    public void SetText(string text)
    {
        if (null == this.m_label)
        {
            return;
        }

        this.m_label.text = text;
    }

    /// <summary>
    /// The text is set before the colour.
    /// </summary>
    public void SetText(string text,bool bYes)
    {
        this.SetText(text);
        this.SetTextColor(bYes);
    }
}
