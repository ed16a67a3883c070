/*
 * The component's lifetime is tied to the pool. Awake attaches the corruptor material and
 * registers a despawn callback that destroys this component. OnDestroy then restores the base
 * material and the sprite's original color and frees the copied material.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Swaps the sprite's material for its own copy of the corruptor material and encodes the
    /// corruption amount in the sprite color's red channel.
    /// </summary>
    public class Effect_Corruption : MonoBehaviour
    {
        protected const string materialPath = "Material/Corruptor";

        public float corruptionPercent;
        private Material m_corruptorMaterial;   
        private tk2dSprite m_ownerSprite;
        private Renderer m_ownerRender;
        private Material m_baseMaterial;
        public Texture m_baseTexture;

        private Color originColor = Color.white;
        

        void Awake()
        {
            Init();
            PoolUtil.RegisterOnDespawnedEvent(gameObject, OnDespawned);
        }

        void OnDestroy()
        {
            CleanUp();
        }

        void OnDespawned()
        {
            // Destroys only this component, not the object, so the pooled object is returned
            // without the effect after OnDestroy has restored it.
            Destroy(this);
        }

        void attachCorruptor()
        {
            if(m_ownerRender == null) return;

            if (m_corruptorMaterial == null)
            {
                // The loaded asset is shared, so each sprite works on its own copy of it and only
                // that copy gets this sprite's texture set on it.
                m_corruptorMaterial = Resources.Load(materialPath, typeof(Material)) as Material;

                // If the asset is missing, the error is logged and no material is swapped onto the
                // sprite.
                if (m_corruptorMaterial == null)
                {
                    UniLog.LogError("Debuff_ArmsCorruptor is error Corrup material load fail");
                    return;
                }
                // CleanUp destroys this copy.
                m_corruptorMaterial = new Material(m_corruptorMaterial);
            }


            if(null == m_ownerSprite) return;

            // Set before the swap; detachCorruptor clears it again.
            m_ownerSprite.externalMaterial = true;
            // The sprite's shared material is saved so detach can put it back, and its main
            // texture is copied so the corruptor draws the same texture.
            m_baseMaterial = m_ownerRender.sharedMaterial;
            m_baseTexture = m_baseMaterial.GetTexture("_MainTex");
            m_corruptorMaterial.SetTexture("_MainTex", m_baseTexture);
            m_ownerRender.material = m_corruptorMaterial;
            
            // Starts at zero corruption, which writes red = 0 into the sprite color; detach
            // restores the color saved in Init.
            SetEffectValue(0);
        }

        void detachCorruptor()
        {
            if(null == m_ownerRender) return;
            if(null == m_ownerSprite) return;


            m_ownerSprite.color = originColor;
            m_ownerSprite.externalMaterial = false;
            m_ownerRender.material = m_baseMaterial;
            m_ownerRender.sharedMaterial=m_baseMaterial;
        }

        public void SetEffectValue(float value)
        {
            corruptionPercent = value;
            if(null == m_ownerSprite) return;
            
            var color = m_ownerSprite.color;
            // Written as given: 0.35 sets red to 0.35 and leaves the other channels unchanged.
            color.r = corruptionPercent;
            m_ownerSprite.color = color;
        }
        
        void addEffectValue()
        {

        }

        protected void Init()
        {
            m_ownerRender = GetComponent<Renderer>();
            m_ownerSprite = GetComponent<tk2dSprite>();
            if (m_ownerSprite)
            {
                // Captured before attachCorruptor zeroes the red channel.
                originColor = m_ownerSprite.color;
            }
            attachCorruptor();
        }


        protected void CleanUp()
        {
            detachCorruptor();
            if (m_corruptorMaterial != null) Destroy(m_corruptorMaterial);
            m_corruptorMaterial = null;
        }
    }
}
