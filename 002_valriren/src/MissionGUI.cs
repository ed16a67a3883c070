/*
 * Base for mission display widgets; UpdateContent does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class MissionGUI : MonoBehaviour 
{
	public virtual void UpdateContent(string s)
	{
	}
}
