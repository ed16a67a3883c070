/*
 * Settings popup: it binds its close handlers for its lifetime and sets its title before opening.
 */
using UnityEngine;


namespace valriren
{
	/// <summary>
	/// 主界面右下角的消除
	/// </summary>
	public class UI_DB_Settings : UI_DB_PopModal
	{
		void Awake ()
		{
			Init();
		}

		void OnDestroy ()
		{
			Terminate();
		}

		protected override void SetUIValues ()
		{
			m_titleLabel.text = "settings/archive/battlelog";
		}
	}
}
