/*
 * Spawns a configured wave of units for a camp. If the agent unit is dead, the whole wave is
 * created at once through UnitManager; otherwise a coroutine spawns it unit by unit on the agent's
 * SpawnUnitComponent. OnInit finds the spawn component, the camp and its Player, and OnExecute
 * picks the path. The coroutine and OnStop share isSpawningWave, so the action is ended at most
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;
using valriren;

namespace valriren
{
[Name("Spawn Unit")]
[Category("#Siege.Level/Unit")]
public class Action_SpawnUnits : UnitActionTask
{
	[HideInInspector]
	public Wave wave = new Wave ();
	public float spawnInterval = .2f;
	public BBGameObjectList SaveUnitAs = new BBGameObjectList();
    public PlayerTag camp = PlayerTag.Unknown;
	[HideInInspector]
	public bool noCost = false;
	[HideInInspector]
	public bool noMaxCapacity = false;
	
	protected override string info	{
		get{
		  string msg = "No Wave";
			if ( wave==null || (wave.unitsList.Count==0)) {
				return msg;
			}
			return string.Format("SpawnUnit\n{0}Camp={1}", wave.waveInfo, 
                camp == PlayerTag.Unknown ? "Agent" : camp.ToString() );
				
		}
	}
    private SpawnUnitComponent spawn;
    private Player player;
	
	protected override string OnInit(){
		base.OnInit();
        if (agentUnit)
        {
		    spawn = agentUnit.spawn;
        }
        // An Unknown camp is replaced with the agent owner's tag, and the field keeps that value
        // afterwards.
        if (camp == PlayerTag.Unknown && agentUnit != null && agentUnit.playerOwner != null)
        {
            camp = agentUnit.playerOwner.playerTag;
        }
        player = PlayerManager.GetPlayer(camp);
		return null;
	}

	protected override void OnExecute() {
		if (wave==null || agentUnit == null || spawn == null) {
			EndAction(false);
			return;
		}

        if (agentUnit.battle && agentUnit.battle.isDead)
        {
            float range = spawn ? spawn.range : 60;
            Vector3 position = spawn.spawnPosition;
            UnitManager.CreateWave(wave, position, range, camp.ToString(), spawnInterval, null);
            EndAction(true);
            return;
        }

		// Unity cannot start a coroutine on an inactive GameObject, so that case fails here.
		if (spawn == null || !gameObject.activeInHierarchy ) {
			EndAction(false);
			return;
		}
        
        // Started by name so that OnStop can stop it with StopCoroutine(string), which only stops
        // coroutines started by name.
        StartCoroutine("SpawnWave", wave);
	}
	
	private bool isSpawningWave=false;
	/// <summary>
	/// The flag makes this run once per wave; it ends the action only if the graph has not already
	/// stopped it.
	/// </summary>
	private void OnWaveFinished() {
		if( !isSpawningWave ) return;
		isSpawningWave = false;
		if( isRunning ) EndAction();
	}
	/// <summary>
	/// Clearing the flag first keeps a late OnWaveFinished from ending an action that was already
	/// stopped.
	/// </summary>
	protected override void OnStop() {
		StopCoroutine("SpawnWave");
		isSpawningWave = false;
		base.OnStop();
		if (spawn != null) spawn.StopWave();
	}
	
	IEnumerator SpawnWave (Wave wave)
	{
        isSpawningWave = true;

        if (wave == null || wave.unitsList.Count == 0 || spawn == null || player == null)
        {
            OnWaveFinished();
            yield break;
        }
		spawn.WaitWave(wave);
		if( wave.waveTime>0 ) yield return new WaitForSeconds(wave.waveTime);

		spawn.StartWave();
		{
			for (int i=0; i<wave.units.Length; ++i) {
				WaveUnitInfo info = wave.units [i];
				if (info == null || info.unitPrefab == null || info.number <=0) {
					continue;
				}
				// Each entry spawns its number of units with spawnInterval between them; e.g.
				// entries of 3 and 2 units at 0.2 s give five spawns and about 1 s of waiting
				// after StartWave.
				for (int j=0; j<info.number; ++j) {
					// While paused, the loop waits without spawning and checks again after each
					// spawnInterval.
					while( isPaused ) {
						yield return new WaitForSeconds(spawnInterval);
						yield return 0;
					}
                    GameObject go = spawn.SpawnUnitWithTagAtRandomPos(info.unitPrefab, camp.ToString(), false, false);
                    Unit u = go.GetComponent<Unit>();
                    if (u)
                    {
                        if (info.presetLevel)
                        {
                            u.level = info.presetLevelValue;
                        }
                        if (player && player.teamManager) {
                            player.teamManager.CreateTeam(u);
                        }
                    }
					if (spawnInterval > 0f) {
						yield return new WaitForSeconds(spawnInterval);
					}
				}
			}
		}
		OnWaveFinished();
	}

	private bool IsWaveCanCreate(Wave w) {
		return true;
	}
	
	private bool CheckWaveCapacity( Wave w) {
        if (spawn == null || w == null) return false;
		return !spawn.isMaxPopulation(w.wavePopulation);
	}
	
	private bool CheckWaveGold(Wave w, Player p) {
        if (w == null || p == null) return false;
		return p.gold >= w.waveCost;
	}
}
}
