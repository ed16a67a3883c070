/*
 * Fills the UILabel on this object with the localized text for txt_ui_id each time the object is
 * enabled, unless static_text is off. A missing entry logs a warning and shows the raw id; a
 * missing label only logs a warning.
 */
using UnityEngine;

namespace valriren
{
    public class UI_MultiLanguageForLabel : MonoBehaviour
    {
		
		public bool static_text = true;
		public string txt_ui_id = string.Empty;
        void Start()
        {
        }

        void OnEnable()
        {
            Rest();
        }

		public void Rest()
		{
			if(!static_text)
			{
				return;
			}
			
			UILabel contentLable = this.gameObject.GetComponent<UILabel>();
			if(contentLable != null)
			{
				string strContent = UtilLocalization.GetContent(this.txt_ui_id);
				if(string.IsNullOrEmpty(strContent))
				{
					UniLog.LogWarning("配表错误，请策划尽快修复！MultiLanguage["+this.txt_ui_id+"]: does not exist.");
					contentLable.text = this.txt_ui_id;
				}
				else
				{
					contentLable.text = strContent;
				}
			}
			else
			{
				UniLog.LogWarning("============= This Game Object don't have a component of UILabel ! =============");
			}	
		}
	}
}
