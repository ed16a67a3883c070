/*
 * Hides the root panel at start, shows it on OnShow and hides it on OnHide, and writes the game
 * version prefixed with "V" into Vers; each step is skipped when its field is unassigned.
 */
using UnityEngine;

namespace valriren
{
    public class StartSettingMgr : MonoBehaviour
    {
        public GameObject root;
        public UILabel Vers;

        void Start()
        {
            if(root != null)
            {
                root.SetActive(false);
            }
            if(Vers != null)
            {
                Vers.text = "V" + UGUnityPlugins.GameVersion();
            }
        }


        public void OnShow()
        {
            if(root != null)
            {
                root.SetActive(true);
            }
        }

        public void OnHide()
        {
            if(root != null)
            {
                root.SetActive(false);
            }
        }
    }
}
