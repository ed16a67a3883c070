/*
 * A unit slot with a fixed price label that, every frame, places its container the way the skill
 * slot does, but mirrored: the angle uses the direction toward the look-at target, and the x
 * offset is added instead of subtracted.
 */
using UnityEngine;

namespace valriren
{
    public class UI_EquipFrom_Unit : UI_EquipFrom
    {
        public override void SetValue(string o, UI_EquipManager m)
        {
            base.SetValue(o, m);
            // The label shows the same literal for every value, including empty ones.
            m_descLabel.text = "$300";
        }
        void Update()
        {
            Vector3 localPosition = m_container.localPosition;
            localPosition.x = 0;
            m_container.localPosition = localPosition;

            Vector3 currentPosition = m_container.position;
            Vector3 targetPosition = mLookAtTrans.position;
            mRotate.z = Quaternion.FromToRotation(Vector3.right, targetPosition - currentPosition).z;
            mRotate.y = m_rotateY;

            //0-1
            float dd = 1 - Mathf.Cos(mRotate.z);

            m_container.rotation = mRotate;

            // Example: dd of about 0.122 with the default diff of 5000 puts x at
            // m_positionBaseValue + 612.
            localPosition.x = m_positionBaseValue + dd * m_positionDiffValue;
            m_container.localPosition = localPosition;

            mScale.x = m_scaleBaseValue - dd * m_scaleDiffValue;
            mScale.y = mScale.x;

            m_content.localScale = mScale;

            mScale.x = m_scaleBaseValue - dd * m_scaleDiffValue2;

            m_upSprite.transform.localScale = mScale;

            //防止图片倾斜
            m_equipSprite.transform.rotation = Quaternion.identity;
        }
    }
}
