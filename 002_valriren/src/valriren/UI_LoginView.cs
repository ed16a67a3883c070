/*
 * Login status view. At Start it finds the label on the "TipLabel" object. It can be shown with
 * optional text and a timeout; hiding it, or letting the timeout pass, destroys both this object
 * and the login controller clone found by name.
 */
using UnityEngine;


namespace valriren
{
	public class UI_LoginView : MonoBehaviour
    {
        public UILabel m_label;
        /// <summary>
        /// 1e10 seconds means no timeout until Show sets one.
        /// </summary>
        private float m_endTime = 1e10f;
      
		void Start ()
		{
            m_label = GameObject.Find("TipLabel").GetComponent<UILabel>();
            m_label.text = "CONNECTING LOGIN SERVER ...";
        }
  
		void Update ()
		{
            // Once the deadline passes, Show(false) destroys the view, so this runs at most once.
            if (m_endTime < Time.time)
            {
                UniLog.LogWarning("Login UI don't show!");
                Show(false);
            }
        }
		
		public void Show(bool isShow, string text= "", float timer = -1)
		{
            if (isShow)
            {
                this.gameObject.SetActive(true);
                // Empty text keeps the current label.
                if (text.Length > 0)
                    m_label.text = text;

                // A timer of 0 or less keeps the previous deadline.
                if (timer > 0)
                { 
                    m_endTime = Time.time + timer;
                    UniLog.Log("m_endTime - " + m_endTime);
                }
                    
            }
            else
            {
                UniLog.Log("UI_Login destroy");
                GameObject.Destroy(GameObject.Find("UI_LoginCtrller(Clone)"));
				GameObject.Destroy(this.gameObject);
            }
		}
	}
}
