/*
 * Handles tap-to-select for the player's units through EasyTouch events. Handlers are added in
 * OnEnable and removed in both OnDisable and OnDestroy. Only a simple tap does any work; the other
 * hooks are empty virtual methods for subclasses. UpdateSelection picks the object under the tap
 * and replaces the current selection with that unit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class InputManager : MonoBehaviour
	{
		/// <summary>
		/// The currently selected units; UpdateSelection leaves at most one entry in it.
		/// </summary>
		public List<BaseUnit> selections = new List<BaseUnit>();
        protected virtual void OnEnable()
        {
            EasyTouch.On_TouchStart += On_TouchStart;
            EasyTouch.On_TouchUp += On_TouchUp;
            EasyTouch.On_TouchDown += On_TouchDown;
			EasyTouch.On_SimpleTap += On_SimpleTap;
        }

		protected virtual void OnDisable()
		{
			EasyTouch.On_TouchStart -= On_TouchStart;
			EasyTouch.On_TouchUp -= On_TouchUp;
			EasyTouch.On_TouchDown -= On_TouchDown;
			EasyTouch.On_SimpleTap -= On_SimpleTap;
		}

		protected virtual void OnDestroy()
		{
			EasyTouch.On_TouchStart -= On_TouchStart;
			EasyTouch.On_TouchUp -= On_TouchUp;
			EasyTouch.On_TouchDown -= On_TouchDown;
			EasyTouch.On_SimpleTap -= On_SimpleTap;
		}

		protected virtual void On_TouchStart(Gesture gesture)
		{
		}
		
		protected virtual void On_TouchUp(Gesture gesture)
		{
		}

		protected virtual void On_SimpleTap(Gesture gesture)
		{
			UpdateSelection(gesture);
		}
		
		protected virtual void On_TouchDown(Gesture gesture)
		{
		}
		
		/// <summary>
		/// Taps over UI are ignored. A tap on nothing, or on an object without the player tag,
		/// clears the selection. Tapping the only selected unit again calls OnSelected(true) once
		/// more and keeps the selection; any other player unit replaces it.
		/// </summary>
		protected void UpdateSelection(Gesture gesture)
		{
			if (gesture == null) return;
			if (SiegeConfig.isTouchingUI) return;

			GameObject hitObject = Util2D.PickObject(gesture.position, SiegeConfig.UnitLayerMask);

			if (hitObject == null || !hitObject.CompareTag(SiegeConfig.tagOfPlayer))
			{
				ClearSelection();
				return;
			} else {
				
				BaseUnit clickedUnit = hitObject.GetComponent<BaseUnit>();

				// double click, show status info.
				if (selections.Contains(clickedUnit) && selections.Count == 1) {
					clickedUnit.OnSelected(true);
					return;
				}

				ClearSelection();

				// NOTICE :unit hit tile map again.
				if (clickedUnit != null) {
					selections.Add(clickedUnit);
				}
				foreach(BaseUnit unit in selections) {
					if (unit != null)
						unit.OnSelected(true);
				}
			}

		}

		/// <summary>
		/// Deselects every live unit before emptying the list.
		/// </summary>
		void ClearSelection()
		{
			foreach(BaseUnit unit in selections) {
				if (unit != null)
					unit.OnSelected(false);
			}
			selections.Clear();
		}
	}
}
