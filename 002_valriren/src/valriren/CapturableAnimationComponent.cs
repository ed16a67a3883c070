/*
 * Plays a race-specific transition on a tk2d sprite animator when the owning race changes.
 * OnRaceChanged looks up per-race clip names and queues the old race's fade-out, then the new
 * race's fade-in and stay. A coroutine plays them in order. The isPlayingAnimationList flag,
 * shared by the stop method and the coroutine, keeps a single sequence running.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
	[Serializable]
	public class RaceAnimationConfig
	{
		public Race race = Race.Unknown;
		public string fadeIn;
		public string fadeOut;
		public string stay;
	}

	public class CapturableAnimationComponent : PvpSyncBehaviour {
		public RaceAnimationConfig[] animationConfig;
		private bool isPlayingAnimationList;
		private tk2dSpriteAnimator tkAnimator;
		protected Race race = Race.Unknown;

		protected override void RealAwake ()
		{
			tkAnimator = GetComponent <tk2dSpriteAnimator>();
		}

		public void OnRaceChanged (Race newRace)
		{
			if (newRace == race)
				return;
			PlayRaceChangeAnimation(race, newRace);
			race = newRace;
		}

		protected RaceAnimationConfig GetRaceAnimationConfig (Race r)
		{
			// The first entry matching the race is returned, so later duplicates are ignored. Null
			// means the race has no config.
			foreach (var raceConfig in animationConfig) {
				if (raceConfig.race == r)
					return raceConfig;
			}
			return null;
		}

		protected void PlayRaceChangeAnimation (Race pre, Race current)
		{
			var preConfig = GetRaceAnimationConfig(pre);
			var currentConfig = GetRaceAnimationConfig(current);
			List<string> list = new List<string>();
			if (preConfig != null)
				list.Add(preConfig.fadeOut);
			if (currentConfig != null)
			{
				list.Add(currentConfig.fadeIn);
				list.Add(currentConfig.stay);
			}
			PlayAnimationList(list);
		}

		protected void PlayAnimationList (List<string> aniList)
		{
			if (null == tkAnimator || aniList.Count == 0)
				return;
			// The running sequence is stopped by name first, which clears the flag so the new
			// coroutine is not turned away by its own guard.
			StopAnimationList();
			StartCoroutine("PlayAnimationListCoroutine", aniList);
		}

		protected void StopAnimationList()
		{
			StopCoroutine("PlayAnimationListCoroutine");
			isPlayingAnimationList = false;
		}

		protected IEnumerator PlayAnimationListCoroutine (List<string> aniList)
		{
			if (null == tkAnimator || aniList.Count == 0 || isPlayingAnimationList)
				yield break;
			isPlayingAnimationList = true;
			for (int i = 0; i < aniList.Count; i++)
			{
				var item = aniList[i];
				if (string.IsNullOrEmpty(item))
					continue;
				var clip = tkAnimator.GetClipByName(item);
				if (clip == null)
					continue;
				// Only the last clip loops, so fade-out, fade-in, stay ends with stay looping.
				// Earlier clips play once and are waited on until the animator stops.
				bool lastAnimation = i == aniList.Count - 1;
				if (lastAnimation)
				{
					clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
				}
				else
					clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
				tkAnimator.Play(clip);
				// The last clip is not waited on, so the coroutine ends and clears the flag while
				// that clip keeps looping.
				while (tkAnimator.Playing && !lastAnimation) {
					yield return null;
				}
			}
			isPlayingAnimationList = false;
		}
	}
}
