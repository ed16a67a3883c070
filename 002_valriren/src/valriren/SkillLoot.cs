/*
 * Skill pickup in two phases. Start grows the object and flies it to a target near its spawn, and
 * after a delay it becomes collectible. A valid camp unit's trigger then starts a flight toward
 * the screen's lower right. That flight gives the skill to the local player, raises OnSkillLoot
 * and destroys the object. m_notReady gates both phases, so a pickup starts at most once.
 */
using System;
using System.Collections;

namespace valriren
{
	using UnityEngine;
	
	public class SkillLoot : SpaceTriggerLoot
	{
		public string skillName;

		public static Action<string, int> OnSkillLoot = new Action<string, int>((string a, int b) => {});
		
		private bool m_notReady;

		private Vector3 m_targetPos;

		// Use this for initialization
		private void Start()
		{
			InitCollider();

			m_notReady = true;
			StartCoroutine( FlyoutAnimation() );
		}

		/// <summary>
		/// The spawners call this before SetActive(true), so m_targetPos is set before Start's
		/// flyout reads it. pos is an offset from the current position, and the random scatter is
		/// applied only in x and y. Example: at (10,0,5) with pos (0,2,0) and range 0, the target
		/// is (10,2,5).
		/// </summary>
		public override void InitPosition(Vector3 pos, float range)
		{
			m_targetPos = transform.position + pos;
						
			if ( range > 0.0f )
			{
				var r = PseudoRandom.insideUnitCircle * range;
				m_targetPos.y += r.y;
				m_targetPos.x += r.x;
			}
		}
		
		protected Vector3 pickupPosition
		{
			get
			{
				// The screen point sits 95% across and 10% up from the bottom, and the main camera
				// turns it into a world position.
				Vector3 targetPos = new Vector3( Screen.width * 0.95f, Screen.height * 0.1f );
				
				targetPos = Camera.main.ScreenToWorldPoint( targetPos );

				return targetPos;
			}
		}

		protected IEnumerator FlyoutAnimation()
		{
			Vector3 scale = gameObject.transform.localScale;

			// Scale is zeroed first, then tweened back to the saved scale while moving to
			// m_targetPos over 1.5 s.
			gameObject.transform.localScale = Vector3.zero;

			float _t = 1.5f;

			iTween.ScaleTo( gameObject, UI_iTween.HashX( "scale", scale, "time", _t ) );

			iTween.MoveTo( gameObject, UI_iTween.HashX( "position" , m_targetPos, "time" , _t ) );

			// The 1.5 s tween plus 2 s more means the loot cannot be collected for 3.5 s after
			// Start.
			yield return new WaitForSeconds( _t + 2.0f );

			m_notReady = false;
		}

		protected IEnumerator PickupAnimation()
		{
			Vector3 scale = gameObject.transform.localScale;

			// ScaleBy doubles x and y over 0.5 s during the 1 s move. The next 0.5 s restores the
			// saved scale, so the skill is given about 1 s after pickup begins.
			iTween.ScaleBy( gameObject, UI_iTween.HashX( "scale", new Vector3( 2, 2 ), "time", 0.5f ) );

			iTween.MoveTo( gameObject, UI_iTween.HashX( "position" , pickupPosition, "time" , 1f ) );

			yield return new WaitForSeconds( 0.5f );
		
			iTween.ScaleTo( gameObject, UI_iTween.HashX( "scale", scale, "time", 0.5f ) );

			yield return new WaitForSeconds( 0.5f );
			
			var player = PlayerManager.localPlayer;
			if ( player )
			{
				player.AddSkill(this.skillName);
			}

			OnSkillLoot(skillName, 1);

			GameObject.Destroy(gameObject);
		}

		private void OnTriggerEnterGT( GridsTrigger other )
		{
			if ( m_notReady )
			{
				return;
			}
			
			if ( IsInvalidTrigger( other ) )
			{
				return;
			}
			
			StartCoroutine( PickupAnimation() );
			m_notReady = true;
		}
		
		/// <summary>
		/// Same logic as enter, so a unit already inside when the loot becomes ready can still
		/// collect it.
		/// </summary>
		private void OnTriggerStayGT( GridsTrigger other )
		{
			if ( m_notReady )
			{
				return;
			}
			
			if ( IsInvalidTrigger( other ) )
			{
				return;
			}
			
			StartCoroutine( PickupAnimation() );
			// Setting the flag stops later enter or stay events from starting a second pickup.
			m_notReady = true;
		}

		private void OnTriggerExitGT( GridsTrigger other )
		{

		}

	}
}
