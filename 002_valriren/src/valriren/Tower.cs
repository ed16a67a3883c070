/*
 * Makes a building that attacks through its battle component. Attack checks the target and starts
 * a coroutine that turns toward the enemy and calls UpdateAttack each frame until the battle
 * reports the attack is complete. While that coroutine runs, further Attack calls only retarget
 * the battle component. StopAttack, which Stand calls first, ends both the coroutine and the
 * battle attack. Selecting the tower draws its attack range, and loading config cuts damage when
 * the difficulty is not normal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace valriren
{
	[AddComponentMenu ("Unit/Tower")]
	[System.Serializable]
	public class Tower : Building , IAttacker
	{
        public UnitIDEnum towerID;

        /// <summary>
        /// True for the whole life of AttackCoroutine, so Attack can retarget instead of starting a
        /// second coroutine.
        /// </summary>
        protected bool isAttackCoroutineRunning = false;

        [SerializeField]
        protected bool m_canAttack = true;

        #region Tower Life Cycle

        public override UnitIDEnum unitID { get { return this.towerID;} }

        public bool CanAttack
        {
            get { return m_canAttack; }
        }

        public override void Stand()
        {
            this.StopAttack();
            base.Stand();
            
        }

    	#region Unity MonoBehaviour Lifecycle

        protected override void OnStart ()
		{
			OnSelected(false);
            
			if(battle != null)
				battle.destroyOnDead = true;
		}

        protected override int rangeOfDetectorGT
	    {
	        get
	        {
	            // Detector size in grid cells is the larger attack range divided by the grid size,
	            // truncated; for example, ranges 300 and 450 with grid size 100 give 4.
	            int range = (int) (Mathf.Max(battle.attackRange0,battle.attackRange1 ) / SiegeConfig.gridSize);
	            return range;
	        }
	    }

	    protected override void InitGridTrigger()
        {
            detectedGT = CreateDetected();
            detectorGT = CreateDetector(rangeOfDetectorGT);
        }

        #endregion

        protected override void InitMask()
        {
            base.InitMask();
            // The canAttack mask follows the serialized flag, while move and heal are cleared for
            // every tower.
            if(this.CanAttack)
                this.SetMask(UnitMask.canAttack);
            else
                this.ClearMask(UnitMask.canAttack);

            this.ClearMask(UnitMask.canMove);
            this.ClearMask(UnitMask.canHeal);
        }

        #endregion

        #region Attack Related

        public bool isAttackCompleted
		{		
			get
			{
				return battle && battle.isAttackCompleted;
			}				
		}

        public void Attack(BaseUnit u)
        {
            if(u)
                this.Attack(u.gameObject);
        }

        public virtual void Attack (GameObject go)
        {
            if(!this.canAttack || this.battle == null) return;

            // A running attack takes the new target directly, without the enemy and range checks
            // below.
            if (isAttackCoroutineRunning)
            {
                battle.Attack(go);
                return;
            }

            if(!IsValidEnemy(go) || !IsInAttackRange(go)) return;

            // The coroutine is started by name so that StopAttack can stop it by the same name.
            StartCoroutine("AttackCoroutine",go);
        }

        public virtual void StopAttack ()
		{
		    if (isAttackCoroutineRunning)
            {
                StopCoroutine("AttackCoroutine");
                // The flag is reset here because a stopped coroutine never reaches its own reset
                // at the end.
                isAttackCoroutineRunning = false;
            }

			if(battle)
		   		battle.StopAttack();
		}

        protected virtual IEnumerator AttackCoroutine(GameObject go)
	    {	        
            isAttackCoroutineRunning = true;
            
		    battle.Attack(go);
	        while (true)
            {
                // loop until the enemy dies or goes out of range.
                LookAt(battle.enemyObject);
	            // Each step waits until the turn toward the enemy finishes before advancing the
	            // attack.
	            while (!isLookAtCompleted)
	                yield return null;
                
                battle.UpdateAttack();
                if (battle.isAttackCompleted)
                    break; //end attack process;

                yield return null;
            }

            isAttackCoroutineRunning = false;
	    }

	    public virtual bool IsInAttackRange(GameObject go)
		{
			return battle && battle.IsInAttackRange(go);
		}
		
		public virtual bool IsValidEnemy(GameObject go)
		{
		    if (go == null) return false;		    
			return battle && battle.IsValidEnemy(go);
		}

		#endregion
        public override void OnSelected(bool selected)
		{
			base.OnSelected(selected);
		    // Only a mortar tower adds a fade zone to the drawn range; other towers pass 0.
		    var mortar = UnitManager.GetUnit(this.gameObject) as MortarTower;
		    float fadeZoneRange = 0;
		    if (mortar)
		        fadeZoneRange = mortar.attackFadeZoneRange;
            //show range
            if (selected)
			{
                if (UI_Draw.Instance)
                    UI_Draw.Instance.DrawRange(this.unitTransform.position, battle.attackRange, fadeZoneRange);
			}
			else
			{
				if (UI_Draw.Instance)
					UI_Draw.Instance.ClearRange();
			}
		}

		public override void OnTouchMe(Vector2 touchPos,Player p)
		{
			FocusOnMe (touchPos,p);
		}

        public override bool LoadConfigData()
        {
            bool result = base.LoadConfigData();

            if (battle != null)
            {
                // Outside normal difficulty, damage is divided by 3 after the base config has set
                // it.
                if (!SiegePrefs.IsDifficultyNormal)
                    battle.damage /= 3;
            }

            return result;
        }

        public override void LookAt(Vector3 dir)
        {
            base.LookAt(dir);
            // The new direction is also stored as the facing vector.
            this.front = dir;
        }

        
    }

}
