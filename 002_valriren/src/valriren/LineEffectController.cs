/*
 * Draws a flickering lightning line between two transforms for m_Duration seconds, using a pool of
 * LineRenderer bolts. FireLine stores the endpoints, resets the strike timer, builds or resets the
 * bolt pool, and starts UpdateLineRenderers on a repeating Invoke. Each RealUpdate counts down the
 * lifetime, and when the random cooldown expires InitBolt hands the endpoints to the first idle
 * bolt. The renderer loop then builds that bolt with random zig-zag points and a tint, fades it
 * along m_AlphaCurve, and rebuilds it while its Count remains. When an endpoint disappears or time
 * runs out, ClearEffect stops the invokes and returns the object to the pool.
 */
using System;
using UnityEngine;

namespace valriren
{
    public class LineEffectController : PvpBehaviour
    {

        /// <summary>
        /// Seconds the link stays alive after FireLine; FireLine copies it into m_currentLeftTime.
        /// </summary>
        public float m_Duration = 2.0f;

        //prefab
        [SerializeField]
        private GameObject _lightningBoltPrefab;
        /// <summary>
        /// Hidden parent for the bolt objects; it is created once and kept across FireLine calls.
        /// </summary>
        private GameObject m_LightningBoltsPool = null;


        /// <summary>
        /// Random wait between strikes, drawn from m_FireDeltaTime; _strikeElapsedTime counts up
        /// toward it.
        /// </summary>
        private float _strikeCooldown = 0;
        private float _strikeElapsedTime = 0;

        /// <summary>
        /// Bolt slots, allocated once with _maxBoltsCount entries; later FireLine calls only reset
        /// them.
        /// </summary>
        private LightningBolt[] _bolts = null;

        [SerializeField]
        private Material _lightningBoltMaterial;
        [SerializeField]
        private int _maxBoltsCount = 32;

        [SerializeField]
        private Transform m_fromObj;
        [SerializeField]
        private Transform m_toObj;

        /// <summary>
        /// Scratch buffer of _segmentCount points, shared by every bolt whenever positions are
        /// generated.
        /// </summary>
        private Vector3[] _segments = null;
        [SerializeField]
        private MinMaxPairInt m_ShakeCount = new MinMaxPairInt{Min=1, Max=1};
        /// <summary>
        /// Seconds each built bolt stays visible; its alpha follows m_AlphaCurve over PassTime /
        /// this value.
        /// </summary>
        [SerializeField]
        private float m_StartLifeTime = 5.0f;
        [SerializeField]
        private AnimationCurve m_AlphaCurve;

        /// <summary>
        /// Each build picks a random blend between this tint and _lightningTintColor2.
        /// </summary>
        [SerializeField]
        private Color _lightningTintColor = new Color(0.5f, 0.75f, 1f);
        [SerializeField]
        private Color _lightningTintColor2 = new Color(0.5f, 0.75f, 1f);
        /// <summary>
        /// Caps the sideways jitter: the offset radius for each point is 0.1 × min(line length,
        /// this value).
        /// </summary>
        [SerializeField]
        private float m_SmallWave = 3.0f;
        /// <summary>
        /// Length of the carried-over offset that makes neighbouring points bend together, scaled
        /// by each point's distance from the ends.
        /// </summary>
        [SerializeField]
        private float m_BigWave = 0.65f;
        [SerializeField]
        private MinMaxPairFloat m_FireDeltaTime = new MinMaxPairFloat{Min=0.0f, Max=0.5f};
        /// <summary>
        /// Interval of the repeating UpdateLineRenderers call, which runs separately from
        /// RealUpdate.
        /// </summary>
        [SerializeField]
        private float m_rendererUpdateDeltaTime = 0.02f;

        // time the link is active
        private float m_currentLeftTime = 0.0f;

        /// <summary>
        /// Points per bolt, counting both ends; RealAwake clamps it to 3..32.
        /// </summary>
        [SerializeField]
        private int _segmentCount = 8;

        /// <summary>
        /// Set by FireLine; until then RealUpdate neither advances the timer nor fires strikes.
        /// </summary>
        private Boolean inited = false;

        protected override void RealAwake()
        {
            // Three points is the minimum that keeps one jittered middle point between the ends;
            // for example, 40 becomes 32.
            _segmentCount = Mathf.Clamp(_segmentCount, 3, 32);
            _segments = new Vector3[_segmentCount];
        }

        /// <summary>
        /// Starts or restarts the effect between two transforms; it returns without starting when
        /// either end, the prefab or the material is missing.
        /// </summary>
        public void FireLine(Transform from, Transform to)
        {
            if (from == null || to == null)
            {
                return;
            }

            if (_lightningBoltPrefab == null)
            {
                LogEvent("Lightning bolt prefab is not assigned");

                return;
            }
            if (_lightningBoltMaterial == null)
            {
                LogEvent("Lightning bolt material is not assigned");

                return;
            }

            m_currentLeftTime = m_Duration;
            m_fromObj = from;
            m_toObj = to;

            transform.position = m_fromObj.transform.position;

            // Because the cooldown is reset first, the first strike waits a random m_FireDeltaTime
            // delay measured from this call.
            RefreshStrikeCooldown();

            // The pool must exist before the repeating update starts, because UpdateLineRenderers
            // reads _bolts directly.
            CreateLightningPool();

            gameObject.SetActive(true);
            
            // The first call runs immediately, then repeats every m_rendererUpdateDeltaTime
            // seconds.
            InvokeRepeating("UpdateLineRenderers", 0.0f, m_rendererUpdateDeltaTime);
            // This is set last, so RealUpdate only advances the effect once everything above is
            // ready.
            inited = true;
        }
        

        /// <summary>
        /// Cancels every Invoke on this component, drops the endpoints and hands the object back to
        /// the pool; _bolts and the pool object stay in their fields for the next FireLine.
        /// </summary>
        private void ClearEffect()
        {
            CancelInvoke();

            m_fromObj = null;
            m_toObj = null;

            inited = false;

            PoolUtil.DestroyWithPool(gameObject);
        }
        

        /// <summary>
        /// The end check comes before the inited check, so with no endpoints assigned the object is
        /// returned to the pool on its first update. The timer must go below zero to end the
        /// effect: with m_Duration 2 and a 0.5 delta it reads 1.5, 1, 0.5, 0, then -0.5, and it
        /// clears on the frame after that.
        /// </summary>
        protected override void RealUpdate()
        {
            if (IsNullOrDisabled(m_fromObj) || IsNullOrDisabled(m_toObj) || m_currentLeftTime < 0)
            {
                ClearEffect();
                return;
            }
            if (!inited)
            {
                return;
            }
            m_currentLeftTime -= PvpTime.deltaTime;

            UpdateLightningStrikes();
        }

        /// <summary>
        /// True for a missing transform or one whose object is inactive in the hierarchy; either
        /// case ends the effect.
        /// </summary>
        protected bool IsNullOrDisabled(Transform t)
        {
            return t == null ||! t.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Accumulates PvpTime.deltaTime; once it reaches the cooldown, a new cooldown is drawn and
        /// a strike starts at the endpoints' current positions.
        /// </summary>
        private void UpdateLightningStrikes()
        {
            _strikeElapsedTime += PvpTime.deltaTime;
            if (_strikeElapsedTime < _strikeCooldown)
            {
                return;
            }

            RefreshStrikeCooldown();
            InitBolt(m_fromObj.position, m_toObj.position, PseudoRandom.Range(m_ShakeCount.Min, m_ShakeCount.Max));
        }

        /// <summary>
        /// Call rendering and animation of line
        /// </summary>
        private void UpdateLineRenderers()
        {
            // On each tick, bolts flagged for rebuild are built, active bolts age and fade, and a
            // bolt retires once its age passes its lifetime; a retired bolt with Count left is
            // flagged and built again on the next tick.
            LightningBolt lBolt = null;
            for (int i = 0; i < _bolts.Length; i++)
            {
                lBolt = _bolts[i];
                if (lBolt == null || lBolt.lineRenderer == null)
                {
                    continue;
                }

                if (lBolt.IsRebuild)
                {
                    BuildBolt(lBolt);
                }

                if (!lBolt.IsActive)
                {
                    continue;
                }

                // Age advances by PvpTime.deltaTime rather than by the invoke interval.
                lBolt.PassTime += PvpTime.deltaTime;
                // For example, StartLifeTime 5 and PassTime 2.5 sample the curve at 0.5.
                lBolt.Tint.a = m_AlphaCurve.Evaluate(lBolt.PassTime/lBolt.StartLifeTime);
                lBolt.lineRenderer.SetColors(lBolt.Tint, lBolt.Tint);
                if (lBolt.PassTime > lBolt.StartLifeTime)
                {
                    if (lBolt.Count > 0)
                    {
                        lBolt.IsRebuild = true;
                    }
                    lBolt.IsActive = false;
                    lBolt.lineRenderer.enabled = false;
                }
                else
                {
                    // A live bolt is regenerated on every tick against the endpoints' current
                    // positions, which also re-randomises its jitter.
                    UpdateBoltLinePos(lBolt);
                }
            }
        }

        /// <summary>
        /// The first call instantiates _maxBoltsCount bolt objects from the pool under a hidden
        /// parent; later calls disable the existing bolts and reset them.
        /// </summary>
        private void CreateLightningPool()
        {
            if (null == m_LightningBoltsPool)
            {
                m_LightningBoltsPool = new GameObject("Lightning bolts pool " + name);
                m_LightningBoltsPool.transform.parent = transform;
                m_LightningBoltsPool.hideFlags = HideFlags.HideInHierarchy;//不在栏中显示
            }

            if (_bolts == null)
            {
                _bolts = new LightningBolt[_maxBoltsCount];
                for (int i = 0; i < _maxBoltsCount; i++)
                {
                    GameObject lightningBoltObj = PoolUtil.InstantiateWithPool(_lightningBoltPrefab, Vector3.zero, Quaternion.identity);
                    var lBolt = new LightningBolt();
                    lBolt.BoltTransform = lightningBoltObj.transform;
                    lBolt.BoltTransform.name = "bolt_"+i+"_"+name;
                    lBolt.BoltTransform.parent = m_LightningBoltsPool.transform;

                    lBolt.IsRebuild = false;
                    lBolt.IsActive = false;

                    lBolt.lineRenderer = lBolt.BoltTransform.GetComponent<LineRenderer>();
                    // Each bolt gets one vertex per segment, so BuildBolt and UpdateBoltLinePos
                    // can set every point.
                    lBolt.lineRenderer.SetVertexCount(this._segments.Length);
                    if (lBolt.lineRenderer == null)
                    {
                        UniLog.LogError("Lightning bolt prefab doesn't contains LineRenderer");

                        break;
                    }
                    else
                    {
                        lBolt.lineRenderer.enabled = false;
                    }
                    if (this._lightningBoltMaterial == null)
                    {
                        UniLog.LogError("Lightning bolt material is not assigned");
                        break;
                    }
                    lBolt.lineRenderer.sharedMaterial = this._lightningBoltMaterial;

                    _bolts[i] = lBolt;
                }
            }
            else
            {
                // Reuse lightningbolts object
                for (var i=0;i<_maxBoltsCount;i++)
                {
                    if (null!=_bolts[i].lineRenderer)
                    {
                        // Each bolt is hidden and its age zeroed, so no fade carries over from the
                        // previous firing.
                        _bolts[i].lineRenderer.enabled = false;
                        _bolts[i].IsActive = false;
                        _bolts[i].PassTime = 0;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Activate an idle beam, to trigger it's process
        /// </summary>
        private void InitBolt(Vector3 vFrom, Vector3 vTo, int count)
        {
            // Claims the first inactive slot; if every slot is active, the strike is dropped.
            LightningBolt lBolt = null;
            for (int i = 0; i < _bolts.Length; i++)
            {
                lBolt = _bolts[i];
                if (lBolt.IsActive)
                {
                    continue;
                }

                lBolt.From = vFrom;
                lBolt.To = vTo;
                lBolt.Count = count;
                
                lBolt.IsActive = true;
                // IsRebuild makes the next UpdateLineRenderers tick call BuildBolt for this slot.
                lBolt.IsRebuild = true;

                break;
            }
        }
        
        /// <summary>
        /// To render a new beam with some fake noise, to get an lightning effect
        /// </summary>
        /// <param name="bolt"></param>
        private void BuildBolt(LightningBolt bolt)
        {

            //lightning
            bolt.IsRebuild = false;
            // Each build uses up one Count; for example, 2 becomes 1 here, so after this lifetime
            // one more build is scheduled, and then it reaches 0 and stops.
            bolt.Count--;
            bolt.PassTime = 0;
            bolt.StartLifeTime = this.m_StartLifeTime;

            // Reading .material gives this renderer its own material instance, so the random
            // offset does not affect other bolts; a _segmentCount of 8 repeats the texture twice
            // along the line.
            bolt.lineRenderer.material.mainTextureOffset = new Vector2(PseudoRandom.value, 0f);
            bolt.lineRenderer.material.mainTextureScale = new Vector2(this._segmentCount*0.25f, 1f);

            GetBoltsPositions(this._segments, bolt.From, bolt.To, m_SmallWave);
            for (int i = 0; i < this._segments.Length; i++)
            {
                bolt.lineRenderer.SetPosition(i, this._segments[i]);
            }

            // The random tint keeps its RGB; its alpha is overwritten from the curve on each tick.
            bolt.Tint = Color.Lerp(_lightningTintColor, _lightningTintColor2, PseudoRandom.Range(0f, 1f));

            bolt.IsActive = true;
            bolt.lineRenderer.enabled = true;
        }

        /// <summary>
        /// To render every frame
        /// </summary>
        /// <param name="bolt"></param>
        private void UpdateBoltLinePos(LightningBolt bolt)
        {
            // Tracks moving endpoints by regenerating every point from the transforms' current
            // positions.
            if (m_fromObj == null || m_toObj == null)
            {
                return;
            }
            
            // Get bolts world position
            bolt.From = m_fromObj.position;
            bolt.To = m_toObj.position;

            GetBoltsPositions(this._segments, bolt.From, bolt.To, m_SmallWave);
            for (int i = 0; i < this._segments.Length; i++)
            {
                bolt.lineRenderer.SetPosition(i, this._segments[i]);
            }
        }

        private void GetBoltsPositions(Vector3[] segments, Vector3 from, Vector3 to, float zigzag)
        {
            // num is the midpoint index; spreadCoeff rises to 1 there and falls toward the ends,
            // so with 8 points i = 1..6 give 0.25, 0.5, 0.75, 1, 0.75 and 0.5.
            float num = segments.Length/2f;
            Vector3 segPos = (to - from) / (float)(segments.Length - 1);
             Vector3 pos;
             Vector3 spreadVect = Vector3.zero;
            segments[segments.Length - 1] = to;
            Vector3 normal;
            
            // Rotating Vector3.forward onto the segment direction turns the XY offsets from
            // insideUnitCircle into offsets perpendicular to the line.
            Quaternion quat = Quaternion.FromToRotation( Vector3.forward, segPos );
            for (int i = 0; i < segments.Length; i++)
            {
                // Both ends get no offset, so the line stays attached to its endpoints.
                if (i == 0 || i==segments.Length-1)
                {
                    pos = Vector3.zero;
                }
                else
                {
                    var spreadCoeff = (num - Mathf.Abs(num - i)) / num;

                    // For example, a 10-unit line with zigzag 3 jitters each point by up to 0.3.
                    normal = PseudoRandom.insideUnitCircle*0.1f*Mathf.Min((to-from).magnitude,zigzag);
                    // The previous point's offset direction is carried forward with length
                    // spreadCoeff × m_BigWave, so consecutive points drift the same way and form
                    // larger bends; at the first interior point spreadVect is zero, whose
                    // normalized value is zero, so that point gets only jitter.
                    spreadVect = spreadVect.normalized * spreadCoeff * m_BigWave;
                    normal += spreadVect;
                    spreadVect = normal;
                    pos = (quat * normal) ;
                }
                segments[i] = (from + segPos * i + pos);
                // Every point, ends included, is placed at z = -2 whatever the endpoints' depth.
                segments[i].z = -2;
            }
        }

        /// <summary>
        /// Restarts the elapsed counter and draws the next random gap from m_FireDeltaTime.
        /// </summary>
        private void RefreshStrikeCooldown()
        {
            _strikeElapsedTime = 0;

            _strikeCooldown = PseudoRandom.Range(m_FireDeltaTime.Min, m_FireDeltaTime.Max);
        }

        /// <summary>
        /// ZigZag maps to m_SmallWave, the jitter cap, and SegmentSpreadCoeff maps to m_BigWave,
        /// the bend length; a change applies the next time points are generated.
        /// </summary>
        public float GetZigZagValue()
        {
            return m_SmallWave;
        }

        public void SetZigZagValue(float newValue)
        {
            m_SmallWave = newValue;
        }

        public float GetSegmentSpreadCoeff()
        {
            return m_BigWave;
        }

        public void SetSegmentSpreadCoeff(float newValue)
        {
            m_BigWave = newValue;
        }

        private static void LogEvent(string message)
        {
        }

        /// <summary>
        /// Per-slot state: endpoints, the remaining builds in Count, age in PassTime against
        /// StartLifeTime, and two flags. IsRebuild asks the next tick to build the bolt, and
        /// IsActive marks the slot as in use so InitBolt skips it.
        /// </summary>
        private class LightningBolt
        {
            public Transform BoltTransform;
            public Vector3 From;
            public Vector3 To;
            public int Count;
            public LineRenderer lineRenderer;

            public Color Tint;
            public float StartLifeTime;

            public bool IsRebuild;
            public bool IsActive;

            public float PassTime;
        }
    }
}
