/*
 * Reports whether something of the selected kind is within distance of this object, measured with
 * Util2D.Distance2DLogic. The candidates are the listed active GameObjects, units with the listed
 * IDs, or units tagged with the camp name. Only the check matching triggerObjectType runs, and a
 * true result marks the trigger as triggered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren {
public class Trigger_Distance : BaseTrigger {
  /// <summary>假如想要实现判定距离的话，可以将需要的触发器类型设置为GameObject且设置相应的gameObjects列表
  /// 也可以设置为unit或camp并设置相应的unit列表变量或是camp类型 </summary>
  public TriggerObjectType triggerObjectType;

  public GameObject[] gameObjects;

  public string[] unitIDs;

  public SiegeCamp camp;

  public float distance = 200f;

  /// <summary>暂时保存unit引用，防止重复加入</summary>
  private List<GameObject> m_triggerObjects = new List<GameObject>();

  protected List<Unit> units = new List<Unit>();
  public override bool CheckTrigger() {
    if (!triggerAvailable) {
      return false;
    }
    var result = false;
    result = CheckGameObject() || CheckUnitID() || CheckCampUnit();
    if (result) {
      triggered = true;
    }

    return result;
  }

  private bool CheckGameObject() {
    if (triggerObjectType != TriggerObjectType.GameObject) {
      return false;
    }

    foreach (var go in gameObjects) {
      if (go != null && go.activeSelf && Util2D.Distance2DLogic(gameObject, go) < distance) {
        mTriggerObject = go;
        return true;
      }
    }

    return false;
  }

  private bool CheckUnitID() {
    if (triggerObjectType != TriggerObjectType.UnitID) {
      return false;
    }

    for (var i = 0; i < unitIDs.Length; i++) {
      // The shared units list is refilled by reference for each ID and then reused by
      // CheckDistance.
      UnitManager.GetUnitsByID(unitIDs[i], ref units);
      if (CheckDistance(gameObject, units, distance)) {
        return true;
      }
    }

    return false;
  }

  bool CheckCampUnit() {
    if (triggerObjectType != TriggerObjectType.Camp) {
      return false;
    }

    // The name of the camp enum value is used as the unit tag.
    UnitManager.GetUnitsByTag(camp.ToString(), ref units);

    if (CheckDistance(gameObject, units, distance)) {
      return true;
    }

    return false;
  }

  private void OnDrawGizmosSelected() {
    Gizmos.color = Color.green;
    Gizmos.DrawWireSphere(transform.position, distance);
  }

  private bool CheckDistance(GameObject triggerObject, List<Unit> unitList, float triggerDistance) {
    var result = false;
    foreach (var u in unitList) {
      if (u != null &&
          u.gameObject.activeSelf &&
          (Util2D.Distance2DLogic(triggerObject, u.gameObject) < triggerDistance)) {
        // A unit's first sighting records it and ends the scan without returning true. Only a
        // recorded unit found in range on a later call makes the result true, so a unit that
        // enters range fires on the second check.
        if (!m_triggerObjects.Contains(u.gameObject)) { // 第一次触发
          mTriggerObject = u.gameObject;
          m_triggerObjects.Add(u.gameObject);
          break;
        } else {
          result = true;
        }
      }
    }
    return result;
  }
}
}
