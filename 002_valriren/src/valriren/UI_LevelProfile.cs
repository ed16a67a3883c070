/*
 * Shows a level's rating with three medal objects, all hidden at Start.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class UI_LevelProfile : MonoBehaviour {

		public GameObject[] m_Medals;

		public UILabel m_Rating;

		// Use this for initialization
		void Start () {
			for(int i=0; i< 3; ++i) {
				m_Medals[i].SetActive(false);
			}
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		/// <summary>
		/// Example: n = 2 shows medals 0 and 1 and hides medal 2; n ≤ 0 hides all. m_Medals needs
		/// at least three entries.
		/// </summary>
		public void SetStar(int n) {
			for(int i=0; i<3; ++i) {
				if (n > i) {
					m_Medals[i].SetActive(true);
				} else {
					m_Medals[i].SetActive(false);
				}
			}
		}

		public void UpdateLevelProfile(string levelID) {

		}
	}
}
