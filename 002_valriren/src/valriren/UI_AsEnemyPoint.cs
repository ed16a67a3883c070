/*
 * Map marker for one async PVP opponent. Awake caches the child tk2d animator and sprite and
 * applies the deselected look straight away. Selecting plays activeClip in activeColor and passes
 * the opponent to AsyncPVPManager. Deselecting plays unActiveClip in unActiveColor. SetOpponent
 * hides the marker when given null.
 */
using UnityEngine;
using valriren.GameServer.Models;

namespace valriren
{
    public class UI_AsEnemyPoint : UI_BasePoint
    {
        public Opponent opponent;

        tk2dSpriteAnimator pointSpriteAnimator;
        tk2dSprite pointSprite;

        public string activeClip = "UI_Eff_FactionEnemy_1";
        public string unActiveClip = "UI_Eff_FactionEnemy_2";

        public Color activeColor = Color.white;
        public Color unActiveColor = Color.red;

        void Awake()
        {
            pointSpriteAnimator = GetComponentInChildren<tk2dSpriteAnimator>();
            pointSprite = GetComponentInChildren<tk2dSprite>();
            OnDeselected();
        }

        public void SetOpponent(Opponent p)
        {
            opponent = p;
            gameObject.SetActive(opponent != null);
        }

        public override void OnSelected()
        {
            base.OnSelected();

            // Visuals change only when both tk2d components exist in this object or its children.
            if (pointSpriteAnimator && pointSprite)
            {
                pointSpriteAnimator.Play(activeClip);
                pointSprite.color = activeColor;
            }
            // The manager is told of the selection even when the visuals are missing.
            LevelSingleton<AsyncPVPManager>.Instance.SelectOpponent(opponent);
        }

        public override void OnDeselected()
        {
            base.OnDeselected();
            if (pointSpriteAnimator && pointSprite)
            {
                pointSpriteAnimator.Play(unActiveClip);
                pointSprite.color = unActiveColor;
            }
        }
    }
}
