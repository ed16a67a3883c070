/*
 * Holds a level index and shows its description on the label at Start.
 */
using UnityEngine;

public class UI_LoadLevelBtn : MonoBehaviour {

	public UILabel label;

	public int levelIndex = 0;

	public string levelDescript = string.Empty;
	// Use this for initialization
	void Start () {

		if (label) {
			label.text = levelDescript;
		}
	}
	

}
