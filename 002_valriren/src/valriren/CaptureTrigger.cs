/*
 * A SpaceTrigger that fires only after qualifying units have stayed inside it for m_costTime
 * seconds of PvpTime. Entering starts the timer and counts the unit. Leaving lowers the count and
 * stops the timer when none remain. Each stay message checks elapsed time and draws a progress bar
 * until the time is met. It then fires the began callback, raises an owner-change event on the
 * parent unit and, if m_autoDestroy is set, destroys this component.
 */
using UnityEngine;

namespace valriren {
	public class CaptureTrigger : SpaceTrigger {
		public float m_costTime;


		private BaseUnit m_unit;
		private float m_time;
		private bool m_timerBegan = false;
		private int m_triggerObjectCount = 0;
		private tk2dSlicedSprite m_spriteBg;
		private tk2dSlicedSprite m_spriteBar;
		private Vector2 m_currentDimension;

		void Start() {
			Init();
			InitSprites();

			m_unit = GetComponentInParent<BaseUnit>();
		}

		void OnDestroy() {
			DestroyTrigger();
		}

		void OnTriggerEnterGT(GridsTrigger other) {
			if(IsInvalidTrigger(other)) {
				return;
			}
			StartTimer();
			// StartTimer sets the start time only on the first entry, so later entrants raise the
			// count without resetting progress.
			if(m_timerBegan) {
				m_triggerObjectCount++;
			}
		}

		void OnTriggerStayGT(GridsTrigger other) {
			// Stay messages are not filtered by camp, so other is whichever detected object's stay
			// message first finds the time elapsed.
			CheckTimer(other);
		}
		
		void OnTriggerExitGT(GridsTrigger other) {
			if(IsInvalidTrigger(other)) {
				return;
			}
			if(m_timerBegan) {
				m_triggerObjectCount--;
				if(m_triggerObjectCount < 1) {
					StopTimer();
				}
			}
		}

		void StartTimer() {
			if(!m_timerBegan) {
				m_time = PvpTime.time;
				m_timerBegan = true;
				SetSpriteActive(true);
			}
		}

		void StopTimer() {
			if(m_timerBegan) {
				m_time = 0f;
				m_timerBegan = false;
				m_triggerObjectCount = 0;
				SetSpriteActive(false);
			}
		}

		void CheckTimer(GridsTrigger other) {
			if(!m_timerBegan) {
				return;
			}
			float diff = (PvpTime.time - m_time);
			if(m_costTime > diff) {
				ShowProgress(diff, m_costTime);
				return;
			}
			StopTimer();
			StartTrigger(other);
			if(m_unit) {
				m_unit.RaiseUnitEvent(UnitEvent.PlayerOwnerChange, m_unit);
			}
			if(m_autoDestroy) {
				Destroy(this);
			}
		}

		void ShowProgress(float c, float t) {
			if(m_spriteBg == null || m_spriteBar == null) {
				return;
			}
			// Example: with a 100-wide background, 3 of 6 seconds gives a 50-wide bar. The Min
			// keeps the bar from passing the background.
			m_currentDimension.x = m_spriteBg.dimensions.x * Mathf.Min(c / t, 1);
			m_spriteBar.dimensions = m_currentDimension;
		}

		void SetSpriteActive(bool bActive) {
			if(m_spriteBg == null || m_spriteBar == null) {
				return;
			}
			m_spriteBg.gameObject.SetActive(bActive);
			m_spriteBar.gameObject.SetActive(bActive);
		}

		void InitSprites() {
			tk2dSlicedSprite[] arySprite = GetComponentsInChildren<tk2dSlicedSprite>();
			foreach(var s in arySprite) {
				// Every child sprite not named bg becomes the bar, so with several the last one
				// wins. Its starting size supplies the bar height kept in m_currentDimension.
				if(s.gameObject.name == "bg") {
					m_spriteBg = s;
				} else {
					m_spriteBar = s;
					m_currentDimension = m_spriteBar.dimensions;
				}
			}
			SetSpriteActive(false);
		}
	}
}
