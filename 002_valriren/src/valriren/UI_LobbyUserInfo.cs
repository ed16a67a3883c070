/*
 * Holds three UGUI Text fields for lobby values, clears them to empty at Start, and logs when a
 * scene finishes loading.
 */
namespace valriren
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_LobbyUserInfo : MonoBehaviour
	{
		public Text STAMINA_V;
		public Text DM_V;
		public Text SKILLCOUNT_V;

		private void refreshUI()
		{
            STAMINA_V.text = string.Empty;
			DM_V.text = string.Empty;
			SKILLCOUNT_V.text = string.Empty;
		}


		void Start () 
		{
			refreshUI();
		}

        /// <summary>
        /// Unity calls this after each scene load while this object exists.
        /// </summary>
        void OnLevelWasLoaded(int level)
        {
			UniLog.Log("OnLevelWasLoaded!!!!!!!!!!!!!!!!!!!!!");
		}

        void Update () 
		{

		}

		void OnDestroy()
		{

		}
	}

}
