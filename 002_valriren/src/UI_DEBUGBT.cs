/*
 * Toggles a debug table that lists every NodeCanvas Graph found in the scene. Each show() call
 * flips the table's visibility and rescans, even when the call hides it. A row is added only for
 * graphs not already listed, and the count label shows listed versus currently found graphs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas;

public class UI_DEBUGBT : MonoBehaviour
{
    public GameObject m_tableGameObejct;
    public UITable m_tableView;
    public GameObject m_Item;
    public GameObject m_CheckBox;

    public UILabel m_LabelCount;

    bool m_active = false;
    List<Graph> m_trees;
    /// <summary>
    /// Graphs that already have a row; it persists across scans, so entries are never removed and
    /// repeat scans add no duplicate rows.
    /// </summary>
    List<Graph> m_Itmes;

    public void show()
    {
        m_active = !m_active;
        m_tableGameObejct.SetActive(m_active);
        LoadAll();
    }
    void LoadAll() {
        if (m_Itmes == null)
        {
            m_Itmes = new List<Graph>();
        }
        m_trees = new List<Graph>(FindObjectsOfType<Graph>());
        if (m_trees == null || m_trees.Count <= 0)
        {
            return;
        }
        foreach (var item in m_trees)
        {
            // AddItem skips any graph already in m_Itmes, so a rescan only adds rows for newly
            // found graphs.
            AddItem(item);
        }
        if (m_LabelCount != null)
        {
            // Shows listed then found, e.g. a first scan of 3 graphs gives "3,3"; if one is later
            // destroyed, the next scan gives "3,2".
            m_LabelCount.text = m_Itmes.Count + "," + m_trees.Count;
        }
    }

    private void AddItem(Graph t)
    {
        if (m_Itmes.Contains(t))
        {
            return;
        }
        m_Itmes.Add(t);
        // The row is cloned from the m_Item template under the table, and repositionNow at the end
        // makes the table lay it out.
        GameObject o = NGUITools.AddChild(m_tableView.gameObject, m_Item);
        o.transform.localPosition = new Vector3(0, 0, 0);
        o.SetActive(true);
        UILabel lable = o.GetComponentInChildren<UILabel>();
        if (lable)
        {
            // Falls back to the owning GameObject's name for the row text.
            if (t.name != null)
            {
                lable.text = t.name;
            }
            else if (t.gameObject != null)
            {
                lable.text = t.gameObject.name;
            }
        }
        UI_TestBTItem item = o.GetComponent<UI_TestBTItem>();
        item.graph = t;
        UIToggle tog = m_CheckBox.GetComponent<UIToggle>();
        if (tog)
        {
            tog.startsActive = !t.isPaused;
        }
        m_tableView.repositionNow = true;
    }
}
