/*
 * Restarts the particle systems and legacy Animations under this object, inactive ones included,
 * either looping or once. Once-mode also replays Animators, and Start uses it. Both modes are
 * available as editor context-menu commands.
 */
using UnityEngine;

public class ParticleAndAnimation : MonoBehaviour
{

	void Start()
	{
		PlayOnce();
	}

	[ContextMenu("Play Loop")]
	public void PlayLoop()
	{
		var ps = GetComponentsInChildren<ParticleSystem>(true);
		foreach(var pe in ps)
		{
			pe.loop = true;
			pe.Play();
		}

		var aes = GetComponentsInChildren<Animation>(true);
		foreach(var ae in aes)
		{
			ae.wrapMode = WrapMode.Loop;
			ae.Play();
		}
	}
	[ContextMenu("Play Once")]
	public void PlayOnce()
	{
		var ps = GetComponentsInChildren<ParticleSystem>(true);
		foreach(var pe in ps)
		{
			pe.loop = false;
			pe.Play();
		}

		var aes = GetComponentsInChildren<Animator>(true);
		foreach(var ae in aes)
		{
			ae.Play(null);
		}

		var anims = GetComponentsInChildren<Animation>(true);
		foreach(var anim in anims)
		{
			anim.wrapMode = WrapMode.Once;
			anim.Play();
		}
	}

}
