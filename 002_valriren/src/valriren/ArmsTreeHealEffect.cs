using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The healing orb of the arms tree: it flies from the tree to the target and, when it
    /// arrives, heals the target by the tree's heal value, paid from the tree's energy.
    /// </summary>
    public class ArmsTreeHealEffect : RandomPathMoveObject
    {
        public GameObject hitEffect;

        protected Unit m_target;
        protected Unit_ArmsTree m_armsTree;

        public void Heal(Unit target, Unit_ArmsTree tree)
        {
            if (target == null || tree == null)
            {
                Destroy();
                return;
            }
            m_target = target;
            m_armsTree = tree;
            transform.position = tree.transform.position;
            gameObject.SetActive(true);
            Move(tree.transform, target.transform);
        }

        protected override void RealUpdate()
        {
            base.RealUpdate();
            // The orb is dropped once its target or its tree is dead or gone.
            if (!IsAlive(m_target) || !IsAlive(m_armsTree))
            {
                Destroy();
            }
        }

        private static bool IsAlive(BaseUnit u)
        {
            return u != null && u.battle != null && !u.battle.isDead && u.gameObject.activeInHierarchy;
        }

        protected override void OnMoveCompleted()
        {
            if (IsAlive(m_target) && IsAlive(m_armsTree))
            {
                // The heal is limited by the energy the tree has left.
                float value = m_armsTree.healer != null ? m_armsTree.healer.healValue : 0f;
                value = Mathf.Min(value, m_armsTree.energy);
                if (value > 0f)
                {
                    HitInfo info = new HitInfo(m_armsTree.battle, m_target.battle);
                    info.hitValue = value;
                    m_target.battle.GetHeal(info);
                    m_armsTree.RestoreEnergy(-value);
                }
            }
            if (hitEffect)
            {
                GameObject eff = PoolUtil.InstantiateWithPool(hitEffect, transform.position);
                if (eff)
                {
                    eff.SetActive(true);
                }
            }
            Destroy();
        }

        protected void Destroy()
        {
            m_target = null;
            m_armsTree = null;
            PoolUtil.DestroyWithPool(gameObject);
        }
    }
}
