/*
 * Holds a unit in a tinted, harmless state and later turns it back into a normal fighting unit.
 * Awake records the unit's damage and config flag. It then sets damage to 0 and makes the unit
 * invulnerable and silent. It also removes the unit from tactics, teams and population, and
 * disables this component. Enabling the component afterwards runs BecomeNormal once. That restores
 * those values, places the unit in a team or hands over to a parent rescue behaviour, and switches
 * the component off again.
 */
using UnityEngine;

namespace valriren
{
	public class UnitExtraBehaviour_Tactics : MonoBehaviour
	{
		public Color m_color; 
		public TeamLeaderID m_teamLeaderID;

		private bool mNormal = false;
		
		protected tk2dSprite mSprite;
		protected Unit mUnit;
		protected BattleComponent mBattle;
		
		protected UnitExtraBehaviourCondition_FriendInRange mCondFriend = null;

		private Team mNearTeam = null;
		private TeamLeaderExtraBehaviour_Rescue mTeamLeaderNeedRescue = null;

		#region 标签加限制
		/// <summary>
		/// This is the unit's own loadDataFromConfig flag, saved before Init clears it. If it was
		/// set, BecomeNormal reloads config data instead of restoring mOriDmg.
		/// </summary>
		private bool mNeedLoadConfig; 
		#endregion

		#region 战斗用到的初始属性，重变回去的时候用
		/// <summary>
		/// This is the damage read in Init before it is zeroed, and the value BecomeNormal puts
		/// back.
		/// </summary>
		private float mOriDmg = 0;
		#endregion
		
		void Awake()
		{
			Init();
			
			mTeamLeaderNeedRescue = GetComponentInParent<TeamLeaderExtraBehaviour_Rescue>();
			
			enabled = false;
		}
		
		void OnEnable()
		{
			if (mBattle == null) return;
			
			BecomeNormal();
			
			// Any later enable calls BecomeNormal again, but mNormal makes that call return at
			// once.
			enabled = false;
		}
		
		public void BecomeNormal()
		{
			if (mNormal)
				return;
			#region 标签加限制
			if (mNeedLoadConfig)
			{
				mUnit.loadDataFromConfig = true;
				mUnit.LoadConfigData();
			}
			else //当前代码在LoadConfigData里面，所以只用加else
			{
				mBattle.damage = mOriDmg;
			}

			#endregion
			
			mBattle.canTactics = true;
			mUnit.population = 1;
			mUnit.SetJoinTeamMask(true);
			mBattle.isInvulnerable = false;
			mUnit.isSilent = false;
			
			if (mSprite)
			{
				mSprite.color = Color.white;
				m_color = Color.white;
			}

			RescueSelf();
			mNormal = true;
			
			if (mTeamLeaderNeedRescue)
			{
				mTeamLeaderNeedRescue.BecomeNormal();
			}
			
		} 
		
		private void RescueSelf()
		{
			Player player = mUnit.playerOwner;
			
			// When a parent rescue behaviour exists, no team is joined here; BecomeNormal calls
			// that behaviour instead.
			if (mTeamLeaderNeedRescue == null && player)
			{
				// The team is chosen in this order: the configured leader's team, then the team of
				// a friend reported by the condition, then the owner's nearest team.
				if (m_teamLeaderID != TeamLeaderID.Undefine)
				{
					TeamLeaderInBattle leaderBattle = player.GetTeamLeaderInBattle(m_teamLeaderID);
					if (leaderBattle != null)
					{
						mNearTeam = leaderBattle.team;
					}
				}
				
				if (mNearTeam == null)
				{
					mNearTeam = player.GetNearestTeam(mUnit.unitTransform.position);
				}
				
				if (mNearTeam)
				{
					mNearTeam.AddUnit(mUnit);
				}
			}
			
			if (mCondFriend)
			{
				// After this, later friend reports no longer change mNearTeam.
				mCondFriend.OnFriendInRange -= HandleOnFriendInRange;
			}
		}
		
		private void Init()
		{
			if (mUnit == null)
			{
				mUnit = GetComponent<Unit>();
				
				#region 标签加限制
				// The flag is saved and cleared here, and BecomeNormal sets it again before
				// LoadConfigData.
				mNeedLoadConfig = mUnit.loadDataFromConfig;
				mUnit.loadDataFromConfig = false;
				#endregion
			}
			
			if (mBattle == null)
			{
				mBattle = GetComponent<BattleComponent>();
				#region 战斗用到的初始属性，重变回去的时候用
				mOriDmg = mBattle.damage;
				#endregion
			}
			
			if (mSprite == null)
				mSprite = GetComponent<tk2dSprite>();
			
			if (mCondFriend == null)
			{
				mCondFriend = GetComponentInChildren<UnitExtraBehaviourCondition_FriendInRange>();
			}
			
			if (mCondFriend)
			{
				mCondFriend.OnFriendInRange += HandleOnFriendInRange;
			}
			
			// Without a battle component the disabling steps below are skipped, and OnEnable never
			// calls BecomeNormal.
			if (mBattle == null)
				return;
			
			if (mSprite)
			{
				mSprite.color = m_color;
			}
			
			mBattle.damage = 0;
			mBattle.isInvulnerable = true;
			mBattle.canTactics = false;
			mUnit.SetJoinTeamMask(false);
			mUnit.population = 0;
			mUnit.isSilent = true;
			enabled = false;
		}

		private void HandleOnFriendInRange(Unit u)
		{
			// A null or destroyed unit clears the remembered team.
			mNearTeam = !u ? null : u.Team;
		}
	}
}
