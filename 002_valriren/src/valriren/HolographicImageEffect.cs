/*
 * A camera image effect that renders the screen through a holographic shader. Start disables the
 * component when image effects or the shader are unsupported or missing. OnRenderImage copies the
 * inspector values into a lazily created material and blits through it, or blits unchanged when
 * there is no shader. Update clamps the inputs each frame, and OnDisable destroys the material.
 */
using UnityEngine;

namespace valriren
{
	public class HolographicImageEffect : MonoBehaviour
	{
		public Shader holographicShader = null;
		Material curMat ;
		public Color baseColor = Color.white;
		public float power = 1f;
		public float tileCountX = 10f;
		public float tileCountY = 10f;
		public float idleSpeed = 0.5f;
		public float idleAmount = 1f;
		
		public Texture2D noiseTex = null;
		public float phase = 0f;
		public float vertical = 0f;
		public float direction = 0f;
		public float scatter = 0.3f;
		public float fromCenter = 1f;
		public float scaleCenter = 0f;
		public float sharpness = 0.078f;
		public float flashPower = 0.2f;
		public float scaleX = 1f;
		public float scaleY = 1;
		[Header("---------------GlitchEffectControllor---------------")]
		public float glitchIntervalTime = 0.02f;
		[Header("--Dis Change&Intensity | Color Change&Intensity--")]
		public Vector4 fxArgs = new Vector4(0.6f,0.1f,0.2f,0.2f);
		[Header("EffectActiveSwitch---->Only 0 or 1")]
		public float dispGlitchSwitch = 1.0f;
		public float colorGlitchSwitch = 1.0f;
		Material mat
		{
			get{
				// Created on first use and flagged hide-and-don't-save, so it must be destroyed by
				// hand, which OnDisable does.
				if (curMat == null)
				{
					curMat = new Material(holographicShader) ;
					curMat.hideFlags = HideFlags.HideAndDontSave ;
				}
				return curMat ;
			}
		}

		void Start()
		{
			if (!SystemInfo.supportsImageEffects)
			{
				enabled = false ;
				return ;
			}

			if (!holographicShader || holographicShader.isSupported == false)
			{
				enabled = false ;
			}
		}

		void OnRenderImage (RenderTexture srcTex,RenderTexture dstTex )
		{
			if (holographicShader != null)
			{
				mat.SetColor("_Color", baseColor) ;
				mat.SetFloat("_Power", power) ;
				mat.SetFloat("_TileCountX", tileCountX) ;
				mat.SetFloat("_TileCountY", tileCountY) ;
				mat.SetFloat("_IdleSpeed", idleSpeed) ;
				mat.SetFloat("_IdleAmount", idleAmount) ;
				mat.SetFloat("_Phase", phase) ;
				// The scatter, direction, sharpness and scale parameters are sent only when a
				// noise texture is assigned; the texture itself is not set on the material here.
				if (noiseTex)
				{
					mat.SetFloat("_Scatter", scatter) ;
					mat.SetFloat("_Vertical", vertical) ;
					mat.SetFloat("_Direction", direction) ;
					mat.SetFloat("_FromCenter", fromCenter) ;
					mat.SetFloat("_Sharpness", sharpness) ;
					mat.SetFloat("_Flash", flashPower) ;
					mat.SetFloat("_ScaleCenter",scaleCenter) ;
					mat.SetFloat("_ScaleX",scaleX) ;
					mat.SetFloat("_ScaleY",scaleY) ;
				}

				mat.SetFloat("_GlitchInterval",glitchIntervalTime) ;

				mat.SetVector("_FxArgs",fxArgs) ;
				mat.SetFloat("_DispGlitchOn",dispGlitchSwitch);
				mat.SetFloat("_ColorGlitchOn",colorGlitchSwitch);
				
				Graphics.Blit(srcTex, dstTex, mat) ;
			}
			else
			{
				Graphics.Blit(srcTex, dstTex) ;
			}
		}

		void Update()
		{
			// Clamped every frame so inspector edits stay in range, e.g. phase 1.4 becomes 1 and
			// scatter -2 becomes 0. Power, tile counts, idle speed, scaleX, scaleY and the glitch
			// interval are not clamped.
			idleAmount = Mathf.Clamp01(idleAmount) ;
			phase = Mathf.Clamp01(phase) ;
			vertical = Mathf.Clamp01(vertical) ;
			direction = Mathf.Clamp01(direction) ;
			fromCenter = Mathf.Clamp01(fromCenter) ;
			sharpness = Mathf.Clamp01(sharpness) ;
			flashPower = Mathf.Clamp01(flashPower) ;
			scaleCenter = Mathf.Clamp01(scaleCenter) ;
			scatter = Mathf.Clamp(scatter,0f,5f) ;

			dispGlitchSwitch = Mathf.Clamp01(dispGlitchSwitch) ;
			colorGlitchSwitch = Mathf.Clamp01(colorGlitchSwitch) ;
		}

		void OnDisable()
		{
			if (curMat)
			{
				// A destroyed material compares equal to null in Unity, so the mat getter builds a
				// new one if the component is enabled again.
				DestroyImmediate(curMat) ;
			}
		}
	}
}
