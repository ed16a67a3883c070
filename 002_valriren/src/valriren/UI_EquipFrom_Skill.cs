/*
 * A skill slot that labels itself with its stored amount and, every frame, places, tilts and
 * scales its container according to the look-at target.
 */
using UnityEngine;

namespace valriren
{
    public class UI_EquipFrom_Skill : UI_EquipFrom
    {
        public override void SetValue(string o, UI_EquipManager m)
        {
            base.SetValue(o, m);

            if (string.IsNullOrEmpty(o))
            {
                m_descLabel.text = string.Empty;
            }
            else
            {
                // Shows the amount from SiegePrefs as text; an empty value clears the label.
                m_descLabel.text = valriren.SiegePrefs.GetSkillAmount(o).ToString();
            }
        }


        void Update()
        {
            // X is zeroed before the world position is read, so the angle is measured from the
            // unshifted container.
            Vector3 localPosition = m_container.localPosition;
            localPosition.x = 0;
            m_container.localPosition = localPosition;

            Vector3 currentPosition = m_container.position;
            Vector3 targetPosition = mLookAtTrans.position;
            // Writes only the z and y components of mRotate: z comes from the rotation between the
            // right axis and the direction away from the target, and y is forced to m_rotateY.
            mRotate.z = Quaternion.FromToRotation(Vector3.right, currentPosition - targetPosition).z;
            mRotate.y = m_rotateY;

            //0-1
            float dd = 1 - Mathf.Cos(mRotate.z);

            m_container.rotation = mRotate;

            // Example: z 0.5 gives dd of about 0.122, which puts x at m_positionBaseValue - 612
            // with the default diff of 5000.
            localPosition.x = m_positionBaseValue - dd * m_positionDiffValue;
            m_container.localPosition = localPosition;

            mScale.x = m_scaleBaseValue - dd * m_scaleDiffValue;
            mScale.y = mScale.x;

            m_content.localScale = mScale;

            // Only x is recomputed here, so the up marker keeps the content's y scale.
            mScale.x = m_scaleBaseValue - dd * m_scaleDiffValue2;

            m_upSprite.transform.localScale = mScale;

            //防止图片倾斜
            m_equipSprite.transform.rotation = Quaternion.identity;
        }
    }
}
