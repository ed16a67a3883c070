/*
 * Plays tk2d unit animations on a sprite and on every composite animation component found below
 * it. Clip names are built once in RealAwake from a prefix taken from the default clip name. Each
 * UnitAnimation played is forwarded to the children. SelfLookAt sets a target direction that
 * UpdateLookAt turns toward a bounded angle per frame, and each update also keeps the children's
 * sorting order at a fixed offset from this sprite.
 */
using System.Collections.Generic;
namespace valriren
{
	using UnityEngine;

	public class CompositeAnimationComponent : AnimationComponent,ICompositeAnimation {
		public List<CompositeAnimationComponent> childAnimations=new List<CompositeAnimationComponent>();
		public int sortingOrderOffset;
		protected Vector3 currentDirection= Vector3.right;
		protected Vector3 targetDirection=Vector3.right;
		[Header("-----Composite Animation Param--------")]
		public float rotateSpeed=3;
		protected Vector3 currentXZ=Vector3.right;
		protected Vector3 targetXZ=Vector3.right;
		/// <summary>
		/// Angle in degrees below which a turn counts as finished.
		/// </summary>
		protected float equalDeviation=1;
		protected bool looking=false;

		protected Dictionary<UnitAnimation,string> animationDict;
        private string m_animationClipPrefix = string.Empty;

		#region public methods
		public tk2dSprite sprite{
			get{
				return _sprite;
			}
		}

		public void SelfLookAt(Vector3 dir){
			// A zero vector, or one equal to the current direction, is ignored. The turn is stored
			// with y and z swapped, and UpdateLookAt swaps back after rotating.
			if(dir==Vector3.zero || dir == currentDirection)
				return;

			targetDirection=dir.normalized;
			currentXZ=SwapAxisYZ(currentDirection);
			targetXZ=SwapAxisYZ(targetDirection);
			looking=true;
		}

		public void ChildLookAt(Vector3 dir,int childIndex){
			ICompositeAnimation animation=GetChildAnimation(childIndex);
			if(animation!=null)
			{
				animation.SelfLookAt(dir);
			}
		}

		public ICompositeAnimation GetChildAnimation(int index)
		{
			// Out-of-range indices give null, so ChildLookAt does nothing for them.
			if(index<0||childAnimations==null||index>=childAnimations.Count)
				return null;
			return childAnimations[index];
		}

		public override void PlayAnimation(UnitAnimation unitAni)
		{
			PlayAnimation(GetAniClipName(unitAni));

			foreach(CompositeAnimationComponent animation in childAnimations)
			{
				if(animation!=null)
				{
					animation.PlayAnimation(unitAni);
				}
			}
		}

		public bool isLookAtCompleted{
			get{
				// False while this component, or any non-destroyed component in its child list, is
				// still turning.
				if(looking)
					return false;

				if(childAnimations!=null && childAnimations.Count>0)
				{
					foreach(CompositeAnimationComponent anim in childAnimations){
						if(anim&&anim.looking){
							return false;
						}
					}
				}
				return true;
			}
		}
		#endregion

        
		#region private and protected methods
		Vector3 SwapAxisYZ(Vector3 v){
			return new Vector3(v.x,v.z,v.y);
		}

		protected override void RealAwake ()
		{
			base.RealAwake ();
			InitAnimationDictionary();
			InitChildCompositeAnimation();
		}

		protected override void RealUpdate ()
		{
			base.RealUpdate ();
			UpdateLookAt();
			UpdateChildSortingOrder();
		}
		
		void UpdateLookAt(){
			if(looking==false)
				return;
			// Turns at most rotateSpeed*deltaTime radians per frame without changing length. For
			// example, 3 × 0.02 = 0.06 rad, about 3.4°, so a 90° turn takes about 27 frames.
			currentXZ=Vector3.RotateTowards(currentXZ,targetXZ,rotateSpeed*PvpTime.deltaTime,0).normalized;
			currentDirection=SwapAxisYZ(currentXZ);
			onDirChangeV3(currentDirection);
			if(Vector3.Angle(currentDirection,targetDirection)<equalDeviation){
				looking=false;
			}
		}



		protected void InitChildCompositeAnimation()
		{
			childAnimations.Clear();
			// GetComponentsInChildren includes this object and all deeper descendants, so this
			// component is then removed from the list.
			childAnimations.AddRange(GetComponentsInChildren<CompositeAnimationComponent>());
			childAnimations.Remove(this);
		}

		void UpdateChildSortingOrder(){
			if(childAnimations==null||childAnimations.Count==0 || sprite==null)
				return;
			for (int i = 0; i < childAnimations.Count; i++) 
			{
				CompositeAnimationComponent child=childAnimations[i];
				// The child's order follows the parent's: parent order 10 with offset -1 gives 9.
				child.sprite.SortingOrder=sprite.SortingOrder+child.sortingOrderOffset;
			}
        }


        #region 播放动画
        protected void InitAnimationDictionary() {
            #region BY DICT
            if (animationDict == null)
            {
                animationDict = new Dictionary<UnitAnimation, string>();
            }
            else
            {
                animationDict.Clear();
            }

            string preFix = animationClipPrefix;
            foreach (UnitAnimation ani in System.Enum.GetValues(typeof(UnitAnimation)))
            {
                // With prefix "unit", Attack maps to "unit_Attack_1"; Attack1 is then overwritten
                // to "unit_Attack_2".
                animationDict.Add(ani, string.Format("{0}_{1}_1", preFix, ani.ToString()));
            }
            animationDict[UnitAnimation.Attack1] = string.Format("{0}_{1}_2", preFix, UnitAnimation.Attack.ToString());
            #endregion
        }

        private string GetAniClipName(UnitAnimation unitAni)
        {
            // An unknown animation gives an empty clip name.
            if (animationDict != null && animationDict.ContainsKey(unitAni)) return this.animationDict[unitAni];
            else return string.Empty;
        }
        #endregion

        public override void onDirChangeV3(Vector3 V3Angle) {
			// Records directions set from outside as well, so SelfLookAt compares against the
			// latest facing.
			currentDirection=V3Angle;
			base.onDirChangeV3(V3Angle);
		}
		#endregion

        protected string animationClipPrefix
        {
            get
            {
                // Cached once it is non-empty. The prefix drops the last three underscore parts of
                // the default clip name: "unit_tank_Move_1_0" splits into 5 parts, the loop runs
                // only for i = 1, and the result is "unit_tank".
                if (string.IsNullOrEmpty(m_animationClipPrefix))
                {
                    tk2dSpriteAnimator ani = GetComponent<tk2dSpriteAnimator>();
                    if (ani != null && ani.DefaultClip!=null)
                    {
                        string defaultAniClipName = ani.DefaultClip.name;
                        string[] names = defaultAniClipName.Split('_');
                        int c = 3;
                        m_animationClipPrefix = names[0];
                        for (int i = 1; i < names.Length - c; i++)
                        {
                            m_animationClipPrefix += '_' + names[i];
                        }
                    }
                }
                return m_animationClipPrefix;
            }
        }

	    public void SetTeamColor(int teamColorIndex)
	    {
            // This sprite is tinted only if present, and each child's sprite is passed on
            // directly.
            if (sprite) UtilPlayer.SetTeamColor(sprite,teamColorIndex);
            for (int i = 0; i < childAnimations.Count; i++)
            {
                UtilPlayer.SetTeamColor(childAnimations[i].sprite,teamColorIndex);
            }
	    }
	}
}
