/*
 * Keeps the units that fall inside a chosen area: the agent's attack range or sight, read through
 * its battle component, a fixed circle, or a circle around the agent. Circle tests use only x and
 * y. An optional positive blackboard value replaces the circle's radius before the test.
 */
using UnityEngine;
using EasyJson = ZenneRex.EasyJson;

namespace valriren {
[System.Serializable]
[EasyJson.EasyJsonOptionsAttribute(EasyJson.EasyJsonOption.MapMemberNamesUsingPascalCase)]
public class UnitFilter_Area : UnitFilter {

  public enum AreaType {
    UnitAttackRange = 0,
    UnitSight,
    CustomCircle,           // 定义范围，落入则成功，不落入则失败 默认以world center为圆心
    CustomCircleAroundAgent // 定义范围，落入则成功，不落入则失败 默认以agent为圆心
  }

  public AreaType area;
  public bool useBlackboardVariable;
  public Vector3 customCircleCenter = Vector3.zero;
  public float customCircleRadius = 100f;
  public float customCircleAroundAgent = 200f;
  public string blackboardVariableName = string.Empty;

  public UnitFilter_Area() {
    filterType = UnitFilterType.Area;
  }

  public override string Info() {
    return "Area = " + area.ToString();
  }

  protected override bool CheckReserve(BaseUnit u) {
    return IsUnitInArea(u);
  }

  protected bool IsUnitInArea(BaseUnit u) {
    if (u == null) {
      return false;
    }

    switch (area) {
      case AreaType.UnitAttackRange:
        // Any missing link from owner to battle makes the unit fail instead of throwing.
        return (owner != null) && (owner.agentUnit != null) && (owner.agentUnit.battle != null) && owner.agentUnit.battle.IsInAttackRange(u);
      case AreaType.UnitSight:
        return (owner != null) && (owner.agentUnit != null) && (owner.agentUnit.battle != null) && owner.agentUnit.battle.IsInSight(u.gameObject);
      case AreaType.CustomCircle: {
        if (useBlackboardVariable && (owner != null) && (owner.blackboard != null)) {
          float f = owner.blackboard.GetDataValue<float>(blackboardVariableName);
          if (f > 0) {
            // The field itself is overwritten, so the blackboard radius stays for later checks
            // even if the variable later becomes zero.
            customCircleRadius = f;
          }
        }
        return CircleTest2D(u.transform.position, customCircleCenter, customCircleRadius);
      }
      case AreaType.CustomCircleAroundAgent: {
        if (useBlackboardVariable && (owner != null) && (owner.blackboard != null)) {
          float f = owner.blackboard.GetDataValue<float>(blackboardVariableName);
          if (f > 0) {
            customCircleAroundAgent = f;
          }
        }
        return (owner != null) && (owner.agent != null) && CircleTest2D(u.transform.position, owner.agent.transform.position, customCircleAroundAgent);
      }
    }
    // Unlisted enum values reject the unit.
    return false;
  }
  private bool CircleTest2D(Vector3 testPoint, Vector3 center, float radius) {
    float dx = testPoint.x - center.x;
    float dy = testPoint.y - center.y;

    // Compares squared distances, which avoids a square root; for example, a point offset by 60,80
    // from the centre lies 100 away and fails for radius 100 because the test is strict.
    return (dx * dx + dy * dy) < (radius * radius);
  }
  private bool IsNull(BaseUnit u) {
    if (u == null) {
      return true;
    }

    return false;
  }
}
}
