/*
 * Shows one log-file entry: BindData stores a path and displays only its file name, a button click
 * passes the full path to OnSelectItem, and the handler is cleared on destroy.
 */
using UnityEngine;
using System;
using System.IO;

using valriren.UI;

namespace valriren {
	public class UI_GameLogFileItem : MonoBehaviour {

		public UIButton m_button;
		public UILabel m_label;

		public Action<string> OnSelectItem = delegate(string obj) { };

		private string mData;


		void Awake() {
			EventDelegate.Add(m_button.onClick, OnClick);
		}

		void Start () {
		
		}

		void Update () {
		
		}

		void OnDestroy() {
			EventDelegate.Remove(m_button.onClick, OnClick);
			OnSelectItem = null;
		}

		private void OnClick() {
			OnSelectItem(mData);
		}


		public void BindData(string data) {
			mData = data;
			m_label.text = Path.GetFileName(data);
		}
	}
}
