/*
 * Guide step that turns off the level AI and waits for the player to tap an enemy unit. Each
 * execute hit-tests the pointer position. Only a unit owned by an enemy of the local player turns
 * the AI back on, completes the touch on that unit and ends the guide.
 */
using valriren.UI;
using UnityEngine;

namespace valriren.Guide
{
    [AddComponentMenu("Siege/Guide/Force Attack")]
    public class GuideForceAttack : GuideBase
    {
        #region property
        public override GuideName guideName { get { return GuideName.ForceAttack; } }
       
        #endregion

        UI_TouchOnUnit mTouch;

        protected override void OnStart()
        {
            base.OnStart();

            mTouch = FindObjectOfType<UI_TouchOnUnit>();

            //禁用电脑AI
            MissionController.Instance.SetLevelAI(false);
            UIGuide.Instance.StartGuide(this); 
        }
        public override void OnExecute()
        {
                        
            Vector2 pos = Input.mousePosition;
            BaseUnit unit = mTouch.TouchDownOnUnit(pos);
            // A tap on empty ground, on an ownerless unit or on a friendly unit does nothing, so
            // the AI stays off and the guide stays up.
            if (unit && unit.playerOwner && unit.playerOwner.IsEnemy(PlayerManager.localPlayer))
            {
                //启用AI
                MissionController.Instance.SetLevelAI(true);

                mTouch.TouchUpOnUnit(pos);
                StopGuide();
            }


        }
    }
}
