/*
 * Controls a holy item that switches between neutral and captured states. While it is neutral, its
 * HolyTrigger is active and reports capture by a tag. A capture picks the current carrier, or else
 * the first unit of that tag in the trigger, parents the item to that unit and watches for its
 * death. When the carrier dies, the item drops where the carrier stood and goes neutral again.
 * Reach sets the item down, hides it after 3 seconds and returns it to its start point. It
 * reappears neutral 3 seconds after that.
 */
using UnityEngine;

namespace valriren
{
    public class LevelElement_Holy : Building
    {
        public override UnitIDEnum unitID { get { return UnitIDEnum.LE_HolyItem; } }

        private Buff m_buff;

        public BaseUnit m_currentUnit;
        private Transform mCacheParentTrans;
        private Vector3 m_InitPosition;
        public HolyTrigger m_setTrigger;

        protected override void OnStart()
        {
            // The start parent is restored when the item is dropped, and the start position is
            // used to send it home.
            mCacheParentTrans = unitTransform.parent;
            m_InitPosition = unitTransform.position;

            // Captures by the starting tag; a neutral tag arms the trigger, and any other tag
            // looks for a carrier.
            InitCamp();
        }

        protected override void OnUpdate()
        {
        }

        private void InitCamp()
        {
            CaptureByTag(Tag);
        }

        void BindToUnit(BaseUnit u)
        {
            unitTransform.parent = u.unitTransform;
            // Places the item above the carrier. Example: collider bounds 2 wide and 3 tall give a
            // local position of (1, 3, 0).
            unitTransform.localPosition = new Vector3(u.GetComponent<Collider>().bounds.extents.x, u.GetComponent<Collider>().bounds.size.y, 0);
            // This subscription is how carrier death is detected; DropOffGround and Reach remove
            // it.
            u.UnitEventCallback += HandleOnUnitEvent;
        }

        void DropOffGround(BaseUnit u)
        {
            unitTransform.parent = mCacheParentTrans;
            unitTransform.position = u.unitTransform.position;
            u.UnitEventCallback -= HandleOnUnitEvent;

            if (m_buff)
            {
                m_buff.RemoveBuff();
                m_buff = null;
            }

            m_currentUnit = null;
            // HandleOnUnitEvent calls CaptureByNeutral again after this; ActiveTrigger's
            // remove-then-add order keeps a single handler attached.
            CaptureByNeutral();
        }

        public void Reach(BaseUnit u)
        {
            // The trigger is hidden and paused, so nothing can capture the item while it waits to
            // disappear.
            m_setTrigger.gameObject.SetActive(false);
            m_setTrigger.Pause();

            unitTransform.parent = mCacheParentTrans;
            unitTransform.position = u.unitTransform.position;
            u.UnitEventCallback -= HandleOnUnitEvent;

            if (m_buff)
            {
                m_buff.RemoveBuff();
                m_buff = null;
            }

            m_currentUnit = null;

            // Invoke finds the method by its name string, so renaming Disappear or Reset silently
            // breaks the cycle.
            Invoke("Disappear", 3.0f);
        }

        void Disappear()
        {
            gameObject.SetActive(false);
            unitTransform.position = m_InitPosition;
            // The trigger's records are cleared before the reset reactivates it.
            m_setTrigger.Clear();
            Invoke("Reset", 3.0f);
        }

        void Reset()
        {
            gameObject.SetActive(true);
            m_setTrigger.gameObject.SetActive(true);
            // Going neutral runs ActiveTrigger, which resumes capture detection.
            CaptureByNeutral();
        }

        private void OnCapturedByCamp(string t)
        {
            // If the current carrier belongs to the capturing tag, it keeps the item.
            if (m_currentUnit != null && m_currentUnit.IsTagOf(t))
            {
                BindToUnit(m_currentUnit);
                return;
            }

            var us = m_setTrigger.Units(t);
            if (us != null && us.Count > 0)
            {
                // The first unit of that tag listed by the trigger becomes the carrier.
                m_currentUnit = us[0];
                BindToUnit(m_currentUnit);
            }
            else
            {
                // With no carrier, the item keeps the captured tag but stays unbound.
                UniLog.LogError("LevelElement_Holy Has No Carrier!!!");
            }
        }

        private void CaptureByTag(string t)
        {
            Tag = t;

            // Tag was just set to t, so this checks whether t is the neutral tag.
            if (IsNeutralTag)
            {
                ActiveTrigger();
                return;
            }

            // The trigger stops reporting before the item is bound to a carrier.
            DisactiveTrigger();
            OnCapturedByCamp(t);
        }

        private void ActiveTrigger()
        {
            // Any earlier subscription is removed first, so the handler is attached only once.
            m_setTrigger.OnStrivedCallback -= OnStrivedCallback;
            m_setTrigger.OnStrivedCallback += OnStrivedCallback;
            m_setTrigger.Resume();
        }

        private void DisactiveTrigger()
        {
            m_setTrigger.Pause();
            m_setTrigger.OnStrivedCallback -= OnStrivedCallback;
        }

        private void OnStrivedCallback(string t, bool strived)
        {
            // The strived flag is ignored; every report captures the item for tag t.
            CaptureByTag(t);
        }

        private void HandleOnUnitEvent(UnitEventInfo info)
        {
            if (info.unitEvent == UnitEvent.UnitDead)
            {
                var u = info.sender;
                if (u == null)
                    return;
                if (u == m_currentUnit)
                {
                    DropOffGround(u);
                    CaptureByNeutral();
                }
            }
        }

        private void CaptureByNeutral()
        {
            CaptureByTag(PlayerTag.Neutral.ToString());
        }

        public override void OnTouchMe(Vector2 touchPos, Player p)
        {
        }

        protected override void InitMask()
        {
            SetMask(UnitMask.canTouch);
        }
    }
}
