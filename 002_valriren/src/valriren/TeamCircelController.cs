/*
 * Shows a team circle under a unit and keeps its depth and sorting order in step with the team
 * index. The circle is visible only when the index is non-negative and UI_Mode.IsNew is true.
 * replaceTeamCircel reruns on Start, on each index change and on every UI mode change event, which
 * Awake subscribes to and OnDestroy unsubscribes from. LoadFromPrefab loads the circle object from
 * a fixed path, parents it to the unit at the local origin with scale (2, 2, 1) and returns its
 * controller.
 */
using UnityEngine;

namespace valriren
{
    public class TeamCircelController : MonoBehaviour
    {
        [SerializeField]
        int m_teamIndex = 0;
        public int teamIndeing
        {
            get
            {
                return m_teamIndex;
            }
            set
            {
                // Setting the same index is ignored, so the circle is rebuilt only on a real
                // change.
                if (m_teamIndex == value)
                {
                    return;
                }
                m_teamIndex = value;

                replaceTeamCircel();
            }
        }

        const string s_TeamCircle_Prefab_Path = "Game/TeamCirce";

        public int m_renderOrder = 3000;
        Renderer m_teamBaseRenderer;
        tk2dSprite m_sprite;

        [SerializeField]
        Renderer m_teamCenterRenderer;
        Transform m_Trs;

        public Color color
        {
            get
            {
                // Without a tk2dSprite, the colour reads as white and writes are ignored.
                if (null == m_sprite)
                {
                    return Color.white;
                }

                return m_sprite.color;
            }
            set
            {
                if (null == m_sprite)
                {
                    return ;
                }
                m_sprite.color = value;
            }
        }

        public Bounds CircleBounds
        {
            get
            {
                // Returns an empty bounds at the origin when this object has no Renderer.
                if (m_teamBaseRenderer)
                {
                    return m_teamBaseRenderer.bounds;
                }
                else
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
            }
        }

        void Awake()
        {
            m_Trs = transform;
            m_teamBaseRenderer = GetComponent<Renderer>();
            m_sprite = GetComponent<tk2dSprite>();

            // This static event holds a reference to the handler, so it must be paired with the
            // unsubscribe in OnDestroy.
            UI_Mode.OnUxModeChanged += HandleOnUxModeChanged;
        }


        void Start()
        {
            replaceTeamCircel();
        }

        void OnDestroy()
        {
            UI_Mode.OnUxModeChanged -= HandleOnUxModeChanged;
        }

        void HandleOnUxModeChanged(bool bNew)
        {
            replaceTeamCircel();
        }

        public void clearMaterialList()
        {
            
        }

        void replaceTeamCircel()
        {
            // A negative team index or the old UI mode hides the whole object instead of updating
            // it.
            if (0 > m_teamIndex || !UI_Mode.IsNew)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // Each team takes two consecutive orders; for example, team 2 gives renderLayer 5,
            // local z 95, a centre order of 3005 and a base order of 3006, so the base sorts just
            // above the centre.
            var renderLayer = m_teamIndex*2 + 1;
            var v3 = m_Trs.localPosition;
            v3.z = 100 - renderLayer;
            m_Trs.localPosition = v3;


            m_teamCenterRenderer.sortingOrder = 3000 + renderLayer;
            m_teamCenterRenderer.sortingLayerID = 12;

            m_teamBaseRenderer.sortingOrder = 3000 + renderLayer + 1;
            m_teamBaseRenderer.sortingLayerID = 12;
        }

        public static TeamCircelController LoadFromPrefab(BaseUnit unit)
        {
            // Returns null without loading anything when the unit or its GameObject is missing.
            if (null == unit || null==unit.gameObject)
            {
                return null;
            }

            var centercircleGO = UtilGO.Load(s_TeamCircle_Prefab_Path);
            var teamCircleTRS = centercircleGO.transform;
            teamCircleTRS.parent = unit.unitTransform;
            teamCircleTRS.localPosition = Vector3.zero;
            // The X and Y scale of 2 doubles the circle under the unit, and Z is left at 1.
            teamCircleTRS.localScale = new Vector3(2, 2, 1);

            return centercircleGO.GetComponent<TeamCircelController>();
        }
    }
}
