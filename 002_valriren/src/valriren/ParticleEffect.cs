/*
 * Particle effect whose lifetime follows executeMode. Play starts every child system, sets looping
 * per mode, and may schedule DestroyEffect after the longest system duration or after
 * customDuration. DestroyEffect fades material alpha over fadeTime in a coroutine before pooling
 * the object. It releases the object at once when there are no systems, the object is inactive, or
 * the application is quitting. With MergeDC, renderers get sorting orders keyed by material name
 * and shared across all such effects. These orders live in static tables that reset when the last
 * registered effect is destroyed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
	public class ParticleEffect : EffectBase
	{
		public bool MergeDC = false;
		
		protected List<ParticleSystem> psList;
		
		public float fadeTime = 0f;
		
		
		static Dictionary<string, int> material_dic = new Dictionary<string, int>();
		static BetterList<GameObject> object_list = new BetterList<GameObject>();
		static int material_index = 0;

		private bool isApplicationQuit;

		protected int particleCount
		{
			get
			{
				int count = 0;
				for (int i=0; i<psList.Count; i++)
				{
					var ps = psList[i];
					count += ps.particleCount;
				}
				return count;
			}
		}
		

		/// <summary>
		/// Longest duration among the systems, or 0 with none; Play uses it as the lifetime in the
		/// timed modes.
		/// </summary>
		protected float particleDuration
		{
			get
			{
				float duration = 0;
				for (int i=0; i<psList.Count; i++)
				{
					var ps = psList[i];
					if (ps.duration > duration)
					{
						duration = ps.duration;
					}
				}
				return duration;
			}
		}

        /// <summary>
        /// Only systems on child objects are kept; the root's own ParticleSystem, if any, is
        /// removed from the list.
        /// </summary>
        protected void InitParticleArray()
        {
            psList = new List<ParticleSystem>();
            psList.AddRange(GetComponentsInChildren<ParticleSystem>());
            psList.Remove(gameObject.GetComponent<ParticleSystem>());
        }
	
		public override void Play()
		{
			if (psList == null)
				InitParticleArray();

			
			for (int i=0; i<psList.Count; i++)
			{
				var ps = psList[i];
				ps.enableEmission = true;
				ps.gameObject.SetActive(true);
				ps.Play();
			}

			// Pending invokes are cancelled so a replay restarts the timer.
			CancelInvoke();
			switch (executeMode)
			{
			case ExecuteMode.Default:
				Invoke("DestroyEffect", particleDuration);
				isInvokeRunning = true;
				break;
			case ExecuteMode.Once:
				SetLoop(false);
				Invoke("DestroyEffect", particleDuration);
				isInvokeRunning = true;
				break;
			case ExecuteMode.Loop:
				SetLoop(true);
				break;
			// These modes stop looping but schedule no destroy here, and Loop ends only through
			// DestroyEffect.
			case ExecuteMode.OnceAndHide:
			case ExecuteMode.OnceAndStay:
				SetLoop(false);
				break;
			case ExecuteMode.CustomDuration:
				Invoke("DestroyEffect", customDuration);
				isInvokeRunning = true;
				break;
			case ExecuteMode.UnitAppear:
				SetLoop(false);
				Invoke("DestroyEffect", particleDuration);
				isInvokeRunning = true;
				break;
			}
		}
				
		public override void Stop()
		{
			if (psList == null)
				InitParticleArray();
			
			for (int i=0; i<psList.Count; i++)
			{
				var ps = psList[i];
				ps.enableEmission = false;
				ps.Stop();
			}
		}
	
		/// <summary>
		/// Each new material name gets the next index starting at 1, so renderers sharing a
		/// material share an order; the order is also appended to the renderer object's name.
		/// </summary>
		void AutoOrder()
		{
			if (!ParticleEffect.object_list.Contains(gameObject))
			{
				ParticleEffect.object_list.Add(gameObject);
			}

			for (int i=rendererArray.Length-1; i>0; i--)
			{
				Renderer renderer = rendererArray[i];
				if (renderer == null)
					continue;
				string mn = renderer.sharedMaterial.name;
				if (!material_dic.ContainsKey(mn))
				{
					material_dic.Add(mn, ParticleEffect.material_index + 1);
					ParticleEffect.material_index++;
				}
				renderer.sortingOrder = material_dic[mn];
				renderer.gameObject.name += "_" + renderer.sortingOrder.ToString();
			}
		}

		/// <summary>
		/// When the last registered object goes, the name table and counter start over.
		/// </summary>
		void ResetOrder()
		{
			object_list.Remove(this.gameObject);
			if (object_list.Count == 0) {
				material_dic.Clear();
				material_index = 0;
			}
		}

		protected override void Initialize()
		{
			if (inited)
				return;

			base.Initialize();
			
			if (MergeDC)
			{
				// Turned off so UpdateSortingOrder does not overwrite the orders AutoOrder
				// assigns.
				setSortingOrder = false;
				AutoOrder();
			}

			// Playing is part of initialization, so each enable through EffectBase.OnEnable starts
			// the effect.
			Play();
		}

        public override void DestroyEffect()
        {
            if (destroyed) 
                return;

            if (psList.Count==0 || !gameObject.activeInHierarchy || isApplicationQuit) 
            {
                RealDestroy();
                return;
            }

            StartCoroutine(DestroyCorrotine());
        }

		protected override void CleanUp()
        {
            // Alpha goes back to 1 so a faded effect is opaque when it is reused from the pool.
            SetAlpha(1);

			base.CleanUp();
		}
        
		protected IEnumerator DestroyCorrotine()
		{
			if (destroyed)
				yield break;

			if (psList.Count == 0)
			{
				RealDestroy();
				yield break;
			}

			isCoroutineRunning = true;

			// Example: fadeTime 0.5 with 0.2 s elapsed gives t 0.4 and alpha 0.6; with fadeTime 0
			// the loop body never runs and the object is released at once.
			float endTime = PvpTime.time + fadeTime;
			while (PvpTime.time < endTime) 
            {
				var t = 1-(endTime-PvpTime.time)/ fadeTime;
				var alpha = Mathf.Lerp(1f, 0f, t);

                SetAlpha(alpha);

				yield return null;
			}
			
			RealDestroy();
			isCoroutineRunning = false;
	
			yield break;
		}
		
		protected void SetLoop(bool loop)
		{
			if (psList == null)
				return;
			for (int i=0; i<psList.Count; i++)
			{
				var ps = psList[i];
				ps.loop = loop;
			}
		}
		
		protected void SetEmission(bool enableEmission)
		{
			if (psList == null)
				return;
			for (int i=0; i<psList.Count; i++)
			{
				var ps = psList[i];
				ps.enableEmission = enableEmission;
			}
		}

		/// <summary>
		/// Scale stays untouched, and originScale is not recorded.
		/// </summary>
		public override void SetScale(Vector3 scale)
		{
			//do not scale particle system
		}

		public void OnApplicationQuit()
		{
			isApplicationQuit = true;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (MergeDC)
			{
				ResetOrder();
			}
		}
	}
}
