/*
 * Base class for unit filters. ApplyFilter walks a candidate list and nulls each entry that
 * CheckReserve rejects, optionally inverted, while owner points at the calling UnitSearch so
 * subclasses can read its agent and blackboard. The base CheckReserve keeps every unit. Create and
 * GetFilterType map a UnitFilterType to a new subclass or to its Type, returning null for unlisted
 * values.
 */
using System;
using System.Collections.Generic;

namespace valriren {
public class UnitFilter {
  protected UnitFilterType filterType;
  
  /* 是否对此过滤器取反 */
  [UnityEngine.HideInInspector]
  public bool invert;

  protected UnitSearch owner;

  public virtual string Info() {
    return filterType.ToString();
  }

  public UnitFilterType GetFilterType() {
    return filterType;
  }

  /// <summary>
  /// 从输入的抉择数组中按照选定逻辑选出符合要求的结果
  /// (不符合要求的单位会被置为null)
  /// </summary>
  public virtual void ApplyFilter(ref List<BaseUnit> units, UnitSearch us) {
    owner = us;
    var r = false;
    for (var i = 0; i < units.Count; i++) {
      r = CheckReserve(units[i]);
      // With invert set, the base filter nulls every unit.
      if (invert) {
        r = !r;
      }

      // Entries are nulled, not removed, so indices stay stable and the list keeps its length;
      // null entries still reach CheckReserve on later filters.
      if (!r) {
        units[i] = null;
      }
    }
    // owner is valid only during the call, and it is cleared so that no UnitSearch is held
    // afterwards.
    owner = null;
  }

  /// <summary>
  /// 检查是否是想要保留的单位(不是想要保留的话会返回false)
  /// </summary>
  protected virtual bool CheckReserve(BaseUnit u) {
    return true;
  }

  /// <summary>
  /// Each call builds a fresh instance with its default settings.
  /// </summary>
  public static UnitFilter Create(UnitFilterType type) {
    switch (type) {
      case UnitFilterType.RelationShip: return new UnitFilter_RelationShip();
      case UnitFilterType.UnitType: return new UnitFilter_UnitType();
      case UnitFilterType.Orientation: return new UnitFilter_Orientation();
      case UnitFilterType.Area: return new UnitFilter_Area();
      case UnitFilterType.Number: return new UnitFilter_Number();
      case UnitFilterType.UnitFlag: return new UnitFilter_UnitFlag();
      case UnitFilterType.Hp: return new UnitFilter_Hp();
      case UnitFilterType.UnitSize: return new UnitFilter_UnitSize();
      case UnitFilterType.Sort: return new UnitFilter_Sort();
      case UnitFilterType.Buff: return new UnitFilter_Buff();
      case UnitFilterType.SelectOne: return new UnitFilter_SelectOne();
      default: return null;
    }
  }

  public static Type GetFilterType(UnitFilterType type) {
    switch (type) {
      case UnitFilterType.RelationShip: return typeof(UnitFilter_RelationShip);
      case UnitFilterType.UnitType: return typeof(UnitFilter_UnitType);
      case UnitFilterType.Orientation: return typeof(UnitFilter_Orientation);
      case UnitFilterType.Area: return typeof(UnitFilter_Area);
      case UnitFilterType.Number: return typeof(UnitFilter_Number);
      case UnitFilterType.UnitFlag: return typeof(UnitFilter_UnitFlag);
      case UnitFilterType.Hp: return typeof(UnitFilter_Hp);
      case UnitFilterType.UnitSize: return typeof(UnitFilter_UnitSize);
      case UnitFilterType.Sort: return typeof(UnitFilter_Sort);
      case UnitFilterType.Buff: return typeof(UnitFilter_Buff);
      default: return null;
    }
  }
}
}
