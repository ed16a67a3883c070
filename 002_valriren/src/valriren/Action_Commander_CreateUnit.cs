/*
 * Action node that spawns one configured wave at the owner's base spawn point. OnInit caches the
 * spawn component and OnExecute restarts the spawning coroutine. The coroutine waits out the wave
 * delay and then polls until gold and population allow the wave. It then spawns the units one at a
 * time before ending the action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren {
	[Name("CreateUnit")]
	[Category("#Siege.Commander")]
	public class Action_Commander_CreateUnit : CommanderActionTask {

		[HideInInspector]
		public Wave wave = new Wave();
		public BBGameObjectList units = new BBGameObjectList();

		/// <summary>
		/// Seconds between single spawns and between gold and capacity polls.
		/// </summary>
		private float spawnInterval = 0.2f;
		private SpawnUnitComponent spawn;

		/// <summary>
		/// Guards OnWaveFinished, so a wave stopped through OnStop cannot end the action
		/// afterwards.
		/// </summary>
		private bool isSpawningWave = false;

		protected override string commandName {
			get {
				return "CreateUnit";
			}
		}

		protected override string commandInfo {
			get {
				if(wave == null || wave.unitsList.Count == 0) {
					return "None";
				}
				return wave.waveInfo;
			}
		}

		protected override string OnInit () {
			base.OnInit ();
			// 设置士兵出生点
			if(aiCommander != null && aiCommander.player.baseBuilding != null) {
				spawn = aiCommander.player.baseBuilding.spawn;
			}
			return null;
		}

		protected override void OnExecute() {
			if(wave == null || aiCommander == null || spawn == null) {
				EndAction(false);
				return;
			}
			// Stopping by name first means a re-execute restarts the wave instead of running two
			// at once. The string form matches how the coroutine is started.
			StopCoroutine("SpawnWave");
			StartCoroutine("SpawnWave", wave);
		}

		private void OnWaveFinished() {
			if(!isSpawningWave) {
				return;
			}
			isSpawningWave= false;
			if(isRunning) {
				EndAction();
			}
		}

		protected override void OnStop() {
			StopCoroutine("SpawnWave");
			isSpawningWave = false;
			base.OnStop();
		}

		private IEnumerator SpawnWave(Wave wave) {
			isSpawningWave = true;
			if(wave == null || wave.unitsList.Count == 0 || spawn == null) {
				OnWaveFinished();
				yield break;
			}
			if(wave.waveTime > 0) {
				yield return new WaitForSeconds(wave.waveTime);
			}
			while(!IsWaveCanCreate(wave)) {
				yield return new WaitForSeconds(spawnInterval);
			}
			// Example: entries with numbers 3 and 2 make five single-unit spawn calls, each
			// followed by a 0.2 s wait.
			for(int i = 0; i < wave.units.Length; i++) {
				WaveUnitInfo info = wave.units[i];
				if(info == null || info.unitPrefab == null || info.number <= 0) {
					continue;
				}
				for(int j = 0; j < info.number; j++) {
					// While paused, each check waits one interval plus one frame.
					while(isPaused) {
						yield return new WaitForSeconds(spawnInterval);
						yield return null;
					}
					spawn.SpawnUnitsWithTagAtRandomPos(info.unitPrefab,
					                                      1,
					                                      aiCommander.player.playerTagStr,
					                                      true,
					                                      true,
					                                      units.value);
					if(spawnInterval > 0) {
						yield return new WaitForSeconds(spawnInterval);
					}
				}
			}
			OnWaveFinished();
		}

		private bool IsWaveCanCreate(Wave w) {
			return CheckWaveGold(w, aiCommander.player) && CheckWaveCapacity(w);
		}

		private bool CheckWaveCapacity(Wave w) {
			if(spawn == null || w == null) {
				return false;
			}
			return !spawn.isMaxPopulation(w.wavePopulation);
		}

		private bool CheckWaveGold(Wave w, Player p) {
			if(w == null || p == null) {
				return false;
			}
			// Only compares gold with the wave cost; nothing here deducts gold.
			return p.gold >= w.waveCost;
		}
	}
}
