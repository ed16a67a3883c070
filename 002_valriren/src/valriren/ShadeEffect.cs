/*
 * A screen image effect that stays off from Awake until SetEnabled turns it on. It blits through a
 * material built from the shader assigned via EffectShader, passing the rect, color and shade
 * texture; with no material it copies the image unchanged.
 */
using UnityEngine;

namespace valriren
{
	public class ShadeEffect : MonoBehaviour
	{
		// 前景材质
		private Material m_mat;
		public Texture m_shadeTexture = null;
		public Shader m_shadeShader = null;
		public Vector4 m_rect = new Vector4(0f, 0f, 0.5f, 0.5f);
		public Color m_baseColor = new Color(0f, 0f, 0f, 0.5f);
		void Awake()
		{
			this.enabled = false ;
		}
		public void SetEnabled( bool bEnabled )
		{
			this.enabled = bEnabled ;
		}
		public Shader EffectShader
		{
			set {
				if( this.m_shadeShader != value )
				{
					this.m_shadeShader = value ;
					if( null == this.m_shadeShader )
					{
						return ;
					}
					// Assigning null keeps the previously created material, so rendering keeps
					// using it.
					this.m_mat = new Material(this.m_shadeShader);
				}
			}
		}
		void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			if (null != this.m_mat)
			{
				this.m_mat.SetVector("_ignoreSize", this.m_rect);
				this.m_mat.SetColor("_MainColor", this.m_baseColor);
				this.m_mat.SetTexture("_ShadeTex", this.m_shadeTexture);
				Graphics.Blit(src, dest, this.m_mat);
				return ;
			}
			Graphics.Blit(src, dest);
		}
	}
}
