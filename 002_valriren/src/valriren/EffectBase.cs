/*
 * Base class for pooled visual effects, with per-mode behaviour chosen through executeMode. On
 * each enable, Initialize records the starting scale, applies the sorting layer and order, and
 * adds a fog-of-war component unless showOnFow is set; child renderers and their starting material
 * colors are gathered only on the first initialization. CleanUp runs on disable or destroy: it
 * restores scale, detaches, resets changed colors, cancels pending invokes or coroutines and
 * clears inited, so the next enable initializes again. While attached, RealUpdate keeps the effect
 * at the offsets captured in AttachToObject and recalculates sorting order. Subclasses supply
 * Play, Stop and event handling.
 */
using UnityEngine;

namespace valriren
{
    public abstract class EffectBase : PvpBehaviour
    {
        /// <summary>
        /// Default is -1 so it differs from Once; ParticleEffect picks its lifetime from this
        /// value.
        /// </summary>
        public enum ExecuteMode {
            Default = -1,
            Once = 0,
            Loop,
            UnitAppear,
            OnceAndHide,
            OnceAndStay,
            CustomDuration,
        };

        [HideInInspector]
        public ExecuteMode executeMode = ExecuteMode.Default;
        [HideInInspector]
        public Vector3 effectOffset = Vector3.zero;
        [HideInInspector]
        public bool setSortingLayer = true;
        [HideInInspector]
        public string sortingLayerName = "Default";
        [HideInInspector]
        public bool setSortingOrder = true;
        [HideInInspector]
        public int sortingOrderOffset;
        [HideInInspector]
        public float customDuration = 2f;
        [HideInInspector]
        public float unitAppearTime = 2f;
        
            
        public bool showOnFow;
        public bool useEffectAreaOffset;
        public bool useEffectAreaRandom;

        protected Transform attachObjectTrans;
        protected Vector3 attachPositionOffset = Vector3.zero;
        protected Quaternion attachRotationOffset = Quaternion.identity;
        /// <summary>
        /// Zero means no scale has been recorded yet; CleanUp and SetScale both test for it.
        /// </summary>
        protected Vector3 originScale = Vector3.zero;

        protected bool inited;
        protected bool attached;
        protected bool destroyed;
        
        protected Renderer[] rendererArray;
        /// <summary>
        /// Indexed in step with rendererArray; SetAlpha scales these saved colors, not the current
        /// ones, so repeated calls don't compound.
        /// </summary>
        protected Color[] materialOriginColors;
        protected bool isMaterialDirty;//是否改变过材质颜色
        protected FOWRenderers fowRenderer;

        /// <summary>
        /// Set whenever an Invoke is started, so CleanUp cancels invokes only when one may be
        /// pending.
        /// </summary>
        protected bool isInvokeRunning;
        protected bool isCoroutineRunning;
        
        /// <summary>
        /// Returns the object to the pool directly; ParticleEffect overrides this to fade first.
        /// </summary>
        public virtual void DestroyEffect()
        {
            RealDestroy();
        }
    
        protected override void RealUpdate()
        {
            // Sorting order is recalculated from each renderer's transform after the attach step
            // has placed the effect.
            UpdateAttach();
            UpdateSortingOrder();
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            // CleanUp on disable clears inited, so a pooled effect runs Initialize again each time
            // it is re-enabled.
            if (!inited)
            {
                Initialize();
            }
        }
        
        protected override void OnDisable()
        {
            if (inited)
                CleanUp();

            base.OnDisable();
        }
        
        protected override void OnDestroy()
        {
            if (inited)
                CleanUp();

            // Cancelled unconditionally here, unlike CleanUp, which cancels only when its flags
            // are set.
            CancelInvoke();
            StopAllCoroutines();

            base.OnDestroy();
        }
        
        public virtual void Play()
        {
        }
        
        public virtual void Stop()
        {
        }
        
        public virtual void SetEventInfo(UnitEventInfo info)
        {
        }
        

        protected virtual void Initialize()
        {
            if (inited)
                return;

            // Captured before any SetScale so CleanUp can restore this scale when the effect is
            // released.
            originScale = transform.localScale;
            
            // Renderers and their original colors are collected once for the component's lifetime,
            // not on every re-initialization.
            if (rendererArray == null)
            {
                rendererArray = GetComponentsInChildren<Renderer>();
                SaveMaterialOriginColor();   
            }

            SetSortingLayer(sortingLayerName);
            UpdateSortingOrder();
            
            // Effects hidden under fog get an FOWRenderers component; AddMissingComponent reuses
            // one that is already there.
            if (!showOnFow && fowRenderer==null) {
                fowRenderer = NGUITools.AddMissingComponent<FOWRenderers>(gameObject);
            }
            
            inited = true;
            destroyed = false;
        }
        
        protected virtual void CleanUp()
        {
            if (!inited)
                return;

            if (originScale != Vector3.zero)
                transform.localScale = originScale;

            // If the delayed UnitAppear is still pending, it runs now so the target hidden in
            // AttachToObject is shown again.
            if (IsInvoking("UnitAppear"))
                UnitAppear();
            RemoveAttach();
            if (isMaterialDirty) {
                ResetMaterialColor();
                isMaterialDirty = false;
            }
            if (isInvokeRunning) {   
                isInvokeRunning = false;
                CancelInvoke();
            }
            if (isCoroutineRunning) {    
                isCoroutineRunning = false;
                StopAllCoroutines();
            }
            
            inited = false;
        }
        
        protected void RealDestroy()
        {
            // The destroyed flag stops the object from being returned to the pool twice;
            // Initialize clears it.
            if (!destroyed && gameObject!=null)
            {
               PoolUtil.DestroyWithPool(gameObject);
                destroyed = true;
            }
        }
        
        public virtual void AttachToObject(GameObject go)
        {
            if (go == null)
                return;

            attached = true;
            attachObjectTrans = go.transform;
            // Offsets come from the current poses. Example: effect at (10,5,0) and target at
            // (8,5,0) give offset (2,0,0); when the target moves to (20,5,0), UpdateAttach puts
            // the effect at (22,5,0) plus effectOffset.
            attachPositionOffset = transform.position - attachObjectTrans.position;
            // Reapplied as this offset times the target rotation, which reproduces the current
            // rotation until the target turns.
            attachRotationOffset = transform.rotation * Quaternion.Inverse(attachObjectTrans.rotation);
            // The target is hidden until UnitAppear fires; with zero or negative time it stays
            // visible while the invoke still runs.
            if (executeMode == ExecuteMode.UnitAppear)
            {
                Invoke("UnitAppear", unitAppearTime);
                isInvokeRunning = true;
                if (unitAppearTime>0)
                    go.SetActive(false);
            }

            UpdateAttach();
        }
        
        public virtual void RemoveAttach()
        {
            attached = false;
            attachObjectTrans = null;
        }
        
        protected bool isValidAttach {
            get {
                if (attachObjectTrans == null)
                    return false;
                // An inactive target ends the attachment, except in UnitAppear mode, where the
                // effect itself deactivated it.
                if (!attachObjectTrans.gameObject.activeInHierarchy && executeMode != ExecuteMode.UnitAppear)
                    return false;
                return true;
            }
        }
        
        protected void UpdateAttach()
        {
            if (!attached)
                return;

            if (isValidAttach)
            {
                transform.position = attachObjectTrans.position + attachPositionOffset + effectOffset;
                transform.rotation = attachRotationOffset * attachObjectTrans.rotation;
            }
            else
            {
                // The attachment is dropped for good; ParticleEffect schedules no end for Loop
                // mode, so a looping effect is destroyed here.
                RemoveAttach();

                if (executeMode == ExecuteMode.Loop)
                    DestroyEffect();
            }
        }
        
        protected void UnitAppear()
        {
            if (executeMode == ExecuteMode.UnitAppear && attachObjectTrans!=null)
                attachObjectTrans.gameObject.SetActive(true);
        }
        
        public virtual void SetSortingLayer(string layerName)
        {
            if (!setSortingLayer || rendererArray==null || rendererArray.Length==0)
                return;
            
            foreach (var r in rendererArray)
            {
                if (r == null)
                    continue;

                r.sortingLayerName = layerName;
            }
        }
        
        public void UpdateSortingOrder()
        {
            if (!setSortingOrder || rendererArray==null || rendererArray.Length==0)
                return;

            for (int i=0; i<rendererArray.Length; i++)
            {
                var r = rendererArray[i];
                if (r == null)
                    continue;

                // Each renderer's order is the value computed from its transform plus the shared
                // sortingOrderOffset.
                r.sortingOrder = UtilExtern.CalculateSortingOrder(r.transform) + sortingOrderOffset;
            }
        }

        public virtual void SetAlpha(float alpha)
        {
            if (rendererArray == null || rendererArray.Length == 0)
                return;
            
            for (int i=0; i<rendererArray.Length; i++)
            {
                var r = rendererArray[i];
                if (r == null || r.material == null)
                    continue;

                // Alpha multiplies the saved alpha: SetAlpha(0.5) on a saved alpha of 0.8 sets
                // 0.4, and calling it again still gives 0.4.
                var originColor = materialOriginColors[i];
                originColor.a *= alpha;
                // Both color properties are written when present, and either one marks the
                // material dirty so CleanUp resets it.
                if (r.material.HasProperty("_Color"))
                {
                    r.material.color = originColor;
                    isMaterialDirty = true;
                }
                if (r.material.HasProperty("_TintColor"))
                {
                    r.material.SetColor("_TintColor", originColor);
                    isMaterialDirty = true;
                }
            }
        }
        
        public virtual void SetScale(Vector3 scale)
        {
            // Only the first scaling records the pre-scale size; later calls keep that value for
            // CleanUp.
            if (originScale == Vector3.zero)
                originScale = transform.localScale;

            transform.localScale = scale;
        }
        
        protected void SaveMaterialOriginColor()
        {
            if (rendererArray == null)
                return;

            materialOriginColors = new Color[rendererArray.Length];
            for (int i=0; i<rendererArray.Length; i++)
            {
                var r = rendererArray[i];
                // Reading r.material gives the renderer an instance material, so the shared one is
                // remembered here and reassigned at the end of the step.
                var originMat = r.sharedMaterial;
                // White is stored for materials that have neither color property.
                Color originColor = Color.white;
                if (r.material.HasProperty("_Color"))
                {
                    originColor = r.material.color;
                }
                else if (r.material.HasProperty("_TintColor"))
                {
                    originColor = r.material.GetColor("_TintColor");
                }
                materialOriginColors[i] = originColor;
                r.sharedMaterial = originMat;
            }
        }
        
        protected void ResetMaterialColor()
        {
            if (rendererArray == null)
                return;

            for (int i=0; i<rendererArray.Length; i++)
            {
                var r = rendererArray[i];
                // Renderers that have vanished or lost their material are skipped.
                if (r==null || r.sharedMaterial==null || r.material==null)
                    continue;

                // Colors come from the values saved at init, so they match the prefab even after SetAlpha.
                if (r.sharedMaterial.HasProperty("_Color"))
                {
                    r.material.color = materialOriginColors[i];
                }
                if (r.sharedMaterial.HasProperty("_TintColor"))
                {
                    r.material.SetColor("_TintColor", materialOriginColors[i]);
                }
            }

            isMaterialDirty = false;
        }
    }
}
