/*
 * Main menu display. It shows the version, toggles between the start button and the update area by
 * scaling them to zero or one, and fills a download progress bar. Awake hides the update area and
 * sets the static Instance.
 */
using System.Linq;
using UnityEngine;

namespace valriren
{
	public class UI_MainMenu : MonoBehaviour {
		#region Awake（单实例）
		public static UI_MainMenu Instance;
		#endregion
		
		public Transform Button_Start;
		public Transform Button_Options;
		public Transform Trans_Update;
		public UILabel Label_UpdateTitle;
        public UILabel Label_UpdateProgress;
		public UILabel versionLabel;
        public UISprite ProgessBarSprite;
        public UILabel ProgessBarLabel;
        
        void Awake()
        {
            Trans_Update.localScale = Vector3.zero;
            Instance = this;
        }

		void Start () 
		{
			ShowVersion();
		}
		
		void Update () 
		{

		}

		public void ShowVersion()
		{
			if (versionLabel)
			{
                // The full version appears when the console is shown, otherwise the short one.
                if(ConsoleMgr.showConsole)
                    versionLabel.text = "V" + UGUnityPlugins.GameVersion();
                else
                    versionLabel.text = "V" + UGUnityPlugins.GameShortVersion();
            }
		}
		
		/// <summary>
		/// The states that SetState takes: logging in shows start (0), a new update hides it (1).
		/// </summary>
		public enum State
		{
			LOGINING = 0,
			NEW_UPDATE = 1,
		}

		public void SetState(State state)
		{
			SetState((int)state);
		}

		public void SetState(int state)
		{
			//0 - start
			//1 - update
			if (state == 0)
			{
				Button_Start.localScale = Vector3.one;
				Trans_Update.localScale = Vector3.zero;
			}
			else if (state == 1)
			{
				// State 1 only hides the start button; the update area appears when
				// UpdateProgressBar runs. Other values change nothing.
				Button_Start.localScale = Vector3.zero;
			}
		}

        public void UpdateProgressBar(float download, float flow)
        {
            Trans_Update.localScale = Vector3.one;
            // Weighted 0.8 for download and 0.2 for flow; for example, download 0.5 and flow 1
            // give 0.6. The label value is capped at 100 and not rounded, but the fill is not
            // capped here.
            float progress = download * 0.8f + flow * 0.2f;
            ProgessBarSprite.fillAmount = progress;
            ProgessBarLabel.text = (Mathf.Min(progress, 1f) * 100f).ToString() + "%";
        }

    }
}
