/*
 * On Awake, loads the user info panel into this object's UIRoot; the other callbacks are empty.
 */
using UnityEngine;

namespace valriren.UI
{
    public class UI_AsyncPvpPrepares : MonoBehaviour
    {
        void Awake()
        {
            AutoLoad();
        }

        void Start()
        {
        }

        void OnDestroy()
        {
        }

        private void AutoLoad()
        {
            UI_UserInfo.Load(GetComponent<UIRoot>());
        }
    }
}
