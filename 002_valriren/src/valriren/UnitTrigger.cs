/*
 * Tracks the units inside a sphere collider parented to a unit and sized to that unit's sight
 * range. An entering unit is added once, UnitInSight is raised on the owner, and the unit's events
 * are subscribed to. Leaving, death or destruction removes the unit, raises UnitOutSight and
 * unsubscribes. CleanUp unsubscribes from all tracked units without raising events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren {
public class UnitTrigger : MonoBehaviour {
  private const string s_UnitTrigger_Prefab_Path = "Trigger/Unit_Trigger";

  protected BaseUnit owner;
  public SphereCollider sphereCollider;
  public List<BaseUnit> unitsNear = new List<BaseUnit>();


  public void Initialize(BaseUnit u) {
    // Without a battle component, the collider keeps its prefab radius.
    if (u && u.battle) {
      sphereCollider.radius = u.battle.sightRange;
    }
    owner = u;
  }

  public void CleanUp() {
    for (int i = 0; i < unitsNear.Count; ++i) {
      unitsNear[i].UnitEventCallback -= CheckDeadEvent;
    }
    unitsNear.Clear();
  }

  void AddUnit(BaseUnit u) {
    // Nothing is tracked until Initialize sets owner.
    if (u == null || owner == null) {
      return;
    }

    if (!unitsNear.Contains(u)) {
      unitsNear.Add(u);

      owner.RaiseUnitEvent(UnitEvent.UnitInSight);

      u.UnitEventCallback += CheckDeadEvent;
    }
  }

  void RemoveUnit(BaseUnit u) {
    if (u == null || owner == null) {
      return;
    }

    if (unitsNear.Contains(u)) {
      unitsNear.Remove(u);

      owner.RaiseUnitEvent(UnitEvent.UnitOutSight);

      u.UnitEventCallback -= CheckDeadEvent;
    }
  }

  void OnTriggerEnter(Collider other) {
    AddUnit(UnitManager.GetUnit(other.gameObject));
  }

  void OnTriggerExit(Collider other) {
    RemoveUnit(UnitManager.GetUnit(other.gameObject));
  }

  void CheckDeadEvent(UnitEventInfo info) {
    if (owner == null || info.sender == null) {
      return;
    }

    if (info.unitEvent == UnitEvent.UnitDestroy || info.unitEvent == UnitEvent.UnitDead) {
      RemoveUnit(info.sender);
      info.sender.UnitEventCallback -= CheckDeadEvent;
    }
  }

  public static UnitTrigger CreateTrigger(BaseUnit u) {
    if (u == null) {
      return null;
    }

    // The prefab is loaded, placed at the unit's position and parented to it before Initialize
    // runs, so the sphere follows the unit.
    var result = UtilGO.Load<UnitTrigger>(s_UnitTrigger_Prefab_Path);
    if (result) {
      result.transform.position = u.unitTransform.position;
      result.transform.parent = u.unitTransform;
      result.Initialize(u);
    }
    return result;
  }
}
}
