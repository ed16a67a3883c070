/*
 * Runs a debug cheat console. Awake builds a name-to-CheatItem table holding only the cheats whose
 * flags are set in mCheatMask, and lists their names in a popup with the first one preselected. A
 * two-finger tap or a popup change hides the input field if it is showing. Otherwise it runs the
 * selected cheat at once or shows the field to take an argument. The run button then passes the
 * typed text to the selected cheat. Numeric cheats parse that text, skip zero, and apply to the
 * local player or the user's asset data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using valriren.UI;
using valriren;

namespace valriren {
	public class UI_CheatConsole : MonoBehaviour {

		public UILabel m_cheatLabel;
		public UIInput m_input;
		public UIDebug m_logPanel;
		public UIButton m_runButton;
		public UIPopupList m_popList;

		private Player mLocalPlayer;
		private Dictionary<string, CheatItem> mItems;
		private FOWEffect mFowEffect;

		/// <summary>
		/// InitList reads this in Awake, so the value stored on the prefab decides the list;
		/// setting cheatMask later does not rebuild it.
		/// </summary>
		[SerializeField] [HideInInspector]
		protected CheatMask mCheatMask;

		void Awake(){
			InitList();
			UI_TouchOnCam.OnSimpleTap2Fingers += ShowCheatInput;
		}

		void Start () {
			mLocalPlayer = PlayerManager.localPlayer;
			EventDelegate.Add(m_runButton.onClick, OnRunCmd);
			EventDelegate.Add(m_popList.onChange, ShowCheatInput);
		}

		void OnDestroy(){
			UI_TouchOnCam.OnSimpleTap2Fingers -= ShowCheatInput;
			EventDelegate.Remove(m_runButton.onClick, OnRunCmd);
			EventDelegate.Remove(m_popList.onChange, ShowCheatInput);
		}

		private void InitList(){
			m_input.value = string.Empty;

			mItems = new Dictionary<string, CheatItem>();
			if (CheckMask(CheatMask.gold)) {
				// The true flag marks cheats that wait for a typed value before running.
				mItems.Add("Gold", new CheatItem(OnAddGold, true));
			}
			if (CheckMask(CheatMask.mp)) {
				mItems.Add("Mp", new CheatItem(OnAddMp, true));
			}
			if (CheckMask(CheatMask.ap)) {
				mItems.Add("Ap", new CheatItem(OnAddAp, true));
			}
			if (CheckMask(CheatMask.fog)) {
				mItems.Add("Fog-On", new CheatItem(OnFogOn));
				mItems.Add("Fog-Off", new CheatItem(OnFogOff));
			}
			if (CheckMask(CheatMask.log)) {
				mItems.Add("Log", new CheatItem(OnLog));
			}
			if (CheckMask(CheatMask.tap)) {
				mItems.Add("Tap", new CheatItem(OnTapChanged));
			}

			#region Debug
			if (CheckMask(CheatMask.diamond)) {
				mItems.Add("diamond", new CheatItem(OnAddDiamond, true));
			}
			if (CheckMask(CheatMask.crystal)) {
				mItems.Add("crystal", new CheatItem(OnAddCrystal, true));
			}
			if (CheckMask(CheatMask.titanium)) {
				mItems.Add("titanium", new CheatItem(OnAddTitanium, true));
			}
			if (CheckMask(CheatMask.iron)) {
				mItems.Add("iron", new CheatItem(OnAddIron, true));
			}
			if (CheckMask(CheatMask.uranium)) {
				mItems.Add("uranium", new CheatItem(OnAddUranium, true));
			}
			if (CheckMask(CheatMask.activeCrystal)) {
				mItems.Add("activeCrystal", new CheatItem(OnActiveCrystal));
			}
			if (CheckMask(CheatMask.activeTitanium)) {
				mItems.Add("activeTitanium", new CheatItem(OnActiveTitanium));
			}
			if (CheckMask(CheatMask.activeIron)) {
				mItems.Add("activeIron", new CheatItem(OnActiveIron));
			}
			if (CheckMask(CheatMask.activeUranium)) {
				mItems.Add("activeUranium", new CheatItem(OnActiveUranium));
			}
			if (CheckMask(CheatMask.ChangeUserLevel)) {
				mItems.Add("ChangeUserLevel", new CheatItem(OnChangeUserLevel, true));
			}
			#endregion

			// value is cleared so the loop selects the first added key; with an empty mask the
			// popup stays empty and value stays null.
			m_popList.value = null;
			foreach (var item in mItems) {
				m_popList.AddItem(item.Key);
				if(m_popList.value == null)
					m_popList.value = item.Key;
			}
		}

		private void OnRunCmd(){
			m_input.RemoveFocus();
			m_input.gameObject.SetActive(false);
			UniLog.Log(m_input.value);
			// The cheat is looked up by the popup's current value, and the field stays hidden
			// until it is shown again.
			mItems[m_popList.value].Execute(m_input.value);
		}

		private void ShowCheatInput(){
			// Nothing happens unless a popup list is open at that moment.
			if (false == UIPopupList.isOpen) {
				return;
			}
				
			if (m_input.gameObject.activeSelf) {
				m_input.RemoveFocus();
                m_input.gameObject.SetActive(false);
			} else {
				if (mItems[m_popList.value].needInput) {
                    m_input.gameObject.SetActive(true);
                    m_input.isSelected = true;
                    m_input.selectAllTextOnFocus = false;
				} else {
					// Cheats that take no input run at once with a null argument.
					mItems[m_popList.value].Execute();
				}
			}
		}
		private void OnAddGold(string s){
			if (mLocalPlayer) {
				float gold = UtilConvert.ToFloat(s);
				// A parsed value of 0 is skipped, so nothing is added.
				if (gold != 0) {
					mLocalPlayer.AddGold(gold);
				}
			}
		}

		private void OnAddMp(string s){
			if (mLocalPlayer) {
				int mp = UtilConvert.ToInt(s);
				if (mp != 0) {
					mLocalPlayer.AddEnergy(mp);
				}
			}
		}

		private void OnAddAp(string s){
			if (mLocalPlayer) {
				int ap = UtilConvert.ToInt(s);
				if (ap != 0) {
					mLocalPlayer.AddEnergy(ap);
				}
			}
		}
		private void OnFogOn(string obj){
			ShowFog(true);
		}
		private void OnFogOff(string obj){
			ShowFog(false);
		}
		private void OnLog(string obj){
			m_logPanel.ShowLogPanel();
		}
		private void OnTapChanged(string s)
		{
			// Each run flips the flag, and the argument is ignored.
			UI_Mode.TapForceMove = !UI_Mode.TapForceMove;
		}


		private void ShowFog(bool toShow){
			// The global fog flag is set even when no FOWEffect exists; the effect is searched for
			// until found and then cached.
			FOWSystem.IsFogOff = !toShow;
			if (mFowEffect == null) {
				mFowEffect = GameObject.FindObjectOfType<FOWEffect>();
			}
			if (mFowEffect != null) {
				mFowEffect.enabled = toShow;
			}
		}

		private void OnAddDiamond(string s) {
			int diamond = UtilConvert.ToInt(s);
			if (diamond != 0) {
				GameMgr.Data.userAsset.AddDiamondByCheat(diamond);
			}
		}

		private void OnAddCrystal(string s) {
			AddRes(s, ResourceType.Crystal);
		}

		private void OnAddTitanium(string s) {
			AddRes(s, ResourceType.Titanium);
		}

		private void OnAddIron(string s) {
			AddRes(s, ResourceType.Iron);
		}

		private void OnAddUranium(string s) {
			AddRes(s, ResourceType.Uranium);
		}

		private void AddRes(string s, ResourceType type) {
			int num = UtilConvert.ToInt(s);
			if (num != 0) {
				GameMgr.Data.userAsset.AddResource(type, num);
			}
		}


		private void OnActiveIron(string s) {
			GameMgr.Data.userAsset.ActiveRes(ResourceType.Iron, false);
		}

		private void OnActiveUranium(string s) {
			GameMgr.Data.userAsset.ActiveRes(ResourceType.Uranium, false);
		}

		private void OnActiveCrystal(string s) {
			GameMgr.Data.userAsset.ActiveRes(ResourceType.Crystal, false);
		}

		private void OnActiveTitanium(string s) {
			GameMgr.Data.userAsset.ActiveRes(ResourceType.Titanium, false);
		}

		private void OnChangeUserLevel(string s) {
			int level = UtilConvert.ToInt(s);
			// Level 0 is ignored; any other value is passed to LevelUp unchanged.
			if (level != 0) {
				GameMgr.Data.userAsset.LevelUp(level);
			}
		}

		public CheatMask cheatMask { 
			get { return mCheatMask; } 
			set { mCheatMask = value; }
		}
		
		public bool CheckMask(CheatMask m) {
			// True if any bit of m is set: with a mask of gold and fog, CheckMask(fog) is true and
			// CheckMask(mp) is false.
			return (mCheatMask & m) != 0;
		}

		/// <summary>
		/// Instantiating the prefab runs Awake, so the list comes from the mask saved on that
		/// prefab.
		/// </summary>
		public static UI_CheatConsole Load(UIRoot root) {
			UI_CheatConsole console = UtilUI.AddChild<UI_CheatConsole>(root.transform, "UI/Debug/CheatConsole", false);
			return console;
		}
	}

	/// <summary>
	/// Pairs a cheat callback with whether it needs typed input; the parameterless Execute passes
	/// null.
	/// </summary>
	public class CheatItem {
		public bool needInput;

		private Action<string> callback;

		public CheatItem(Action<string> f, bool b){
			needInput = b;
			callback = f;
		}

		public CheatItem(Action<string> f){
			needInput = false;
			callback = f;
		}

		public void Execute(string s){
			callback(s);
		}

		public void Execute(){
			callback(null);
		}
	}
}
