/*
 * Each frame sums unread mails and notices from MailManager, shows the Tip only when the sum is
 * above zero, and always writes the sum to the label.
 */
using UnityEngine;

public class UI_MailButtonTip : MonoBehaviour
{
	public Transform Tip = null;
	public UILabel LabelCount = null;

	void Update () 
	{
		int count = LevelSingleton<MailManager>.Instance.GetNewMailCount() + LevelSingleton<MailManager>.Instance.GetNewNoticeCount();
		Tip.gameObject.SetActive(count > 0);
		LabelCount.text = count.ToString();
	}
}
