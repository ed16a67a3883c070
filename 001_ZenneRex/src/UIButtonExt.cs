/*
 * Extends UIButton with a long-press event list and a single click callback that receives the
 * button's GameObject.
 */
using System.Collections.Generic;

public class UIButtonExt :UIButton {

	OnClickedDelegate m_callBack;
	public List<EventDelegate> onLongPress = new List<EventDelegate>();
	protected virtual void OnLongPress()
	{
		// Nothing runs when the button is disabled or another button is current. UIButton.current
		// is set only while the handlers run.
		if (UIButton.current == null && isEnabled)
		{
			UIButton.current = this;
			EventDelegate.Execute(onLongPress);
			UIButton.current = null;
		}
	}

	public void SetDelegate(OnClickedDelegate callBack)
	{
		m_callBack = callBack;
	}

	public void OnBtnExtClicked()
	{
		if(m_callBack!=null)
		{
			m_callBack(this.gameObject);
		}
	}
}
