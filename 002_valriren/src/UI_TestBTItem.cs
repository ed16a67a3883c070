/*
 * Pauses or restarts the assigned NodeCanvas graph on alternate SwitchState calls. Because m_flag
 * starts false, the first call pauses the graph, and calls do nothing while no graph is set.
 */
using UnityEngine;
using NodeCanvas;
using UnityEngine.UI;

public class UI_TestBTItem : MonoBehaviour {

    NodeCanvas.Graph m_graph;
    public  NodeCanvas.Graph graph
    {
        get { return m_graph; }
        set { m_graph = value; }
    }
    bool m_flag = false  ;
    public void SwitchState()
    {
        if(null == m_graph){
            return;
        }
        if (m_flag)
        {
            m_graph.StartGraph();
        }
        else
        {
            m_graph.PauseGraph();
        }
        m_flag = !m_flag;
    }
}
