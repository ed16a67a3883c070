/*
 * Turns particle emission on or off for the task's own object and its children, then succeeds.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;
namespace valriren{
	[Name("Set ParticleSystem")]
	[Category("#Siege.Action")]
	public class Action_SetParticleSystem : ActionTask{
		public bool enablePS;
		
		protected override string info	{
			get{ 
				return "ParticleSystem Enable=" + enablePS.ToString(); }
		}
		
		protected override void OnExecute()	{
			SetParticleSystem(enablePS);
			EndAction(true);
		}

		/// <summary>
		/// Enabling also activates each system's GameObject and calls Play. Disabling only stops
		/// new emission, so the objects stay active and particles already emitted live on.
		/// </summary>
		private void SetParticleSystem(bool onoff) {
			ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem p in ps) {
				p.enableEmission = onoff;
                if (onoff)
                {
                    p.gameObject.SetActive(true);
                    p.Play();
                }
			}
			// A second pass applies the same settings to the systems that GetComponents finds on
			// the object itself.
			ps = GetComponents<ParticleSystem>();
			foreach (ParticleSystem p in ps) {
				p.enableEmission = onoff;
                if (onoff)
                {
                    p.gameObject.SetActive(true);
                    p.Play();
                }
			}
		}
	}
}
