using UnityEngine;
namespace valriren
{
    /// <summary>
    /// demo选择关卡界面
    /// </summary>
    public class UI_DemoLevelSelect : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Start button handler; it takes no action.
        /// </summary>
        public void OnStart()
        {
        }

    }
}
