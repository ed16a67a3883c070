/*
 * Base class for a condition that keeps some of a unit's behaviours off until the condition is
 * met. Awake finds the parent BaseUnit. Start then looks up each type named in m_componentList on
 * that unit and disables every one it finds. Subclasses later call SetComponentsEnable(true) and
 * Terminate to turn them back on and shut off their GridsTrigger.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class UnitExtraBehaviourCondition : MonoBehaviour
	{
		private List<MonoBehaviour> mItems = new List<MonoBehaviour>();
		public List<string> m_componentList;
		
		protected BaseUnit mUnit;
		protected GridsTrigger mGT;
		
		void Awake()
		{
			mUnit = GetComponentInParent<BaseUnit>();
			
			OnAwake();
		}

		void Start()
		{
			Init();
			
			OnStart();
		}

		protected virtual void OnAwake() {}

		protected virtual void OnStart() {}

		protected virtual void Init()
		{
			for (int i = 0, imax = m_componentList.Count; i < imax; ++i)
			{
				string type = m_componentList[i];
				// Empty entries in the list are skipped, and so are names the unit has no
				// component for.
				if (string.IsNullOrEmpty(type)) continue;
				
				MonoBehaviour item = mUnit.GetComponent(type) as MonoBehaviour;
				if (item) mItems.Add(item);
			}
			
			SetComponentsEnable(false);
		}
		
		protected void SetComponentsEnable(bool bEnabled)
		{
			for (int i = 0, imax = mItems.Count; i < imax; ++i)
			{
				MonoBehaviour item = mItems[i];
				if (item) item.enabled = bEnabled;
			}
		}

		/// <summary>
		/// Does nothing when no trigger was set. Otherwise the trigger neither detects nor is
		/// detected, sends no messages, and has range 0.
		/// </summary>
		protected void Terminate()
		{
			if (mGT)
			{
				mGT.IsDetected = false;
				mGT.IsDetector = false;

				mGT.SendEnterMessage = false;
				mGT.OnlyCheckContained = false;

				mGT.SendEnterMessage = false;
				mGT.SendExitMessage = false;
				mGT.SendStayMessage = false;

				mGT.OnlyCheckContained = true;
				mGT.range = 0;
			}

		}
	}
}
