/*
 * Spawns a resource pickup effect, animates it toward a HUD target with iTween, then reports its
 * count. CreateEffect instantiates m_EffctPrefab. If the start is on screen, the effect flies
 * along a curved three-point path to the target; otherwise it appears at the target and rises by
 * m_ShowOffset. Each coroutine waits out its animation, calls OnEffectEnd, which clears
 * bCollecting and passes n to the stored callback, then destroys the instance. The target lives on
 * the NGUI camera, so UItoTk2d maps it into the main camera's world. Subclasses hook in through
 * OnAwake, OnStart and Terminate.
 */
using UnityEngine;
using System.Collections;
using System;

namespace valriren.UI
{
    public class UI_ResourceGainEffect : MonoBehaviour
    {
        public iTween.EaseType m_easyType = iTween.EaseType.easeInOutQuad ;
        public float m_FlyDuration = 0.3f ;
        public float m_HideDelay = 0f ;

        public float m_range_min = 0.3f ;
        public float m_range_max = 0.6f ;

        public UnityEngine.GameObject m_EffctPrefab ;
        public UnityEngine.Transform m_hitPointTrans ;

        public iTween.EaseType m_showEasyType = iTween.EaseType.easeInOutQuad ;
        public float m_ShowDuration = 0.2f ;
        public float m_ShowOffset = 0.3f ;

        /// <summary>
        /// Filled lazily from PlayerManager.localPlayer and re-read on each access while still
        /// null.
        /// </summary>
        protected Player mPlayer ;
        protected Player LocalPlayer
        {
            get
            {
                if ( mPlayer == null ) {
                    mPlayer = PlayerManager.localPlayer ;
                }

                return mPlayer ;
            }
        }

        /// <summary>
        /// Only the overloads that take a callback overwrite this; the other overloads reuse
        /// whatever was stored last.
        /// </summary>
        private System.Action<int> mCallback ;

        protected Vector3 targetPosition
        {
            get { return m_hitPointTrans.transform.position ; }
        }

        private void Awake()
        {
            OnAwake();
        }

        private void Start()
        {
            OnStart();
        }
        
        private void OnDestroy()
        {
            Terminate();
        }

        /// <summary>
        /// True from CreateEffect until any effect ends; with overlapping effects, the first one to
        /// finish clears it.
        /// </summary>
        private bool bCollecting = false ;

        public void CreateEffect( int num, Vector3 pos, System.Action<int> callback )
        {
            CreateEffect( num, pos, Vector3.one, callback ) ;
        }

        public void CreateEffect( int num, Vector3 pos, Vector3 scale, System.Action<int> callback )
        {
            mCallback = callback ;
            CreateEffect( pos, scale, num ) ;
        }

        public void CreateEffect( Vector3 pos, int n )
        {
            CreateEffect( pos, Vector3.one, n ) ;
        }


        public void CreateEffect( Vector3 pos, Vector3 scale, int n )
        {
            // A disabled component or inactive object spawns nothing, so no callback fires for
            // this call.
            if ( !enabled )
            {
                return ;
            }

            if ( !gameObject.activeInHierarchy )
            {
                return;
            }
            
            bCollecting = true ;

            // check world position
            if ( Util2D.IsInScreen( pos ) )
            {
                GameObject eff = Instantiate( m_EffctPrefab, pos, Quaternion.identity ) as GameObject ;
                if ( eff )
                {
                    eff.transform.localScale = scale ;
                    StartCoroutine( ShowFlyAnimation( eff, n ) ) ;
                }
            }
            else
            {
                // Off-screen sources have no visible start point, so the effect appears directly
                // at the HUD target.
                Vector3 targetPos = UItoTk2d( targetPosition ) ;
                GameObject eff = Instantiate( m_EffctPrefab, targetPos, Quaternion.identity ) as GameObject ;

                if ( eff )
                {
                    StartCoroutine( ShowSimpleAnimation( eff, n ) ) ;
                }                
            }
        }

        protected IEnumerator ShowSimpleAnimation( GameObject go, int n )
        {
            iTween.MoveTo( go, UI_iTween.HashX(
                "position", go.transform.position + new Vector3( 0, m_ShowOffset ), 
                "time", m_ShowDuration,
                "easetype", m_showEasyType
                ) ) ;

            // Waits exactly the tween time, so the object is destroyed right after it stops.
            yield return new WaitForSeconds( m_ShowDuration ) ;            

            OnEffectEnd( n ) ;
            Destroy( go ) ;
        }


        protected IEnumerator ShowFlyAnimation( GameObject go, int n )
        {
            Vector3 targetPos = UItoTk2d( targetPosition ) ;
            // The middle point is a placeholder that is replaced below with the curve's control
            // point.
            Vector3[] path3 = new Vector3[ 3 ] { go.transform.position, Vector3.zero, targetPos } ;

            Vector3 dir = ( path3[ 2 ] - path3[ 0 ] ).normalized ;
            // Crossing with (0,0,-0.5) gives a vector perpendicular to the flight direction in the
            // XY plane. Example: dir (1,0,0) gives (0,0.5,0), so with a range of 0.3 to 0.6 the
            // midpoint bulges 0.15 to 0.3 units upward.
            Vector3 cross = Vector3.Cross( dir, new Vector3( 0f, 0f, -0.5f ) ) ;

            path3[ 1 ] = ( path3[ 0 ] + path3[ 2 ] ) / 2.0f + cross * UnityEngine.Random.Range( m_range_min, m_range_max ) ;
            path3[ 1 ].z = targetPos.z ;

            iTween.MoveTo( go, UI_iTween.HashX(
                "path", path3, 
                "time", m_FlyDuration,
                "easetype", m_easyType
                ) ) ;

            // m_HideDelay keeps the effect visible at the target before the callback and
            // destruction.
            yield return new WaitForSeconds( m_FlyDuration + m_HideDelay ) ;

            OnEffectEnd( n ) ;
            Destroy( go ) ;
        }

        /// <summary>
        /// Converts a point from the NGUI camera to the game camera's world: it takes the point's
        /// screen pixel, sets depth to the game camera's absolute z, converts, then flattens z to
        /// 0.
        /// </summary>
        private Vector3 UItoTk2d( Vector3 pos )
        {
            Camera gameCamera = Camera.main ;
            Camera uiCamera = UICamera.mainCamera ;

            Vector3 screenPos = uiCamera.WorldToScreenPoint( pos ) ;
            screenPos.z = Mathf.Abs( gameCamera.transform.position.z ) ;

            Vector3 posGame = gameCamera.ScreenToWorldPoint( screenPos ) ;
            posGame.z = 0f ;

            return posGame ;
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void Terminate()
        {
        }

        protected void OnEffectEnd( int n )
        {
            bCollecting = false ;

            if ( mCallback != null )
            {
                mCallback( n ) ;
            }
        }

        /// <summary>
        /// Reports show plus fly time while an effect is pending and 0 otherwise, so callers can
        /// wait for it.
        /// </summary>
        public virtual float animationDuration
        {
            get
            {
                if ( bCollecting )
                {
                    return m_ShowDuration + m_FlyDuration ;
                }
                else
                {
                    return 0f ;
                }
            }
        }
    }
}
