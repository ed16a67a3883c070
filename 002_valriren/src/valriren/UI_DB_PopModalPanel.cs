/*
 * Holds modal panel references and an animation time for the inspector, with no behaviour of its
 * own.
 */
using UnityEngine;
namespace valriren
{
	public class UI_DB_PopModalPanel : MonoBehaviour
	{
		public UIPanel m_panel;
		public UI_ModalBg m_modalBg;
		public GameObject m_content;
		public UIButton m_closeButton;
		public UILabel m_titleLabel;
		[HideInInspector]
		public float m_animationTime = 0.3f;
	}
}
