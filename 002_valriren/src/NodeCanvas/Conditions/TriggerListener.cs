/*
 * Keeps a list of objects currently inside a SpaceTrigger and reports the condition from that
 * list. OnAwake subscribes to the trigger's began, end and destroy callbacks, which fill and empty
 * the list. In once mode, the first began event unsubscribes the began and end handlers, and the
 * check succeeds a single time while the list is non-empty. Otherwise, each check succeeds while
 * some listed object is not null, and it stores the first such object in a blackboard variable.
 */
using valriren;
using System;
using System.Collections.Generic;
using NodeCanvas.Variables;

namespace NodeCanvas.Conditions {

[Name("Trigger Listener")]
[Category("#Siege.Trigger")]
public class TriggerListener : ConditionTask {

  void OnTriggerBegan(GridsTrigger other) {
    var obj = other.gameObject;
    // Duplicates are skipped, so a single end event removes an object completely.
    if (!m_Objects.Contains(obj)) {
      m_Objects.Add(obj);
    }
    if (mode == TriggerListenerMode.once) {
      Terminate();
    }
  }

  void OnTriggerEnd(GridsTrigger other) {
    var obj = other.gameObject;
    if (m_Objects.Contains(obj)) {
      m_Objects.Remove(obj);
    }
  }

  void OnTriggerDestroy(SpaceTrigger trigger) {
    if (m_Objects != null && trigger && trigger.gameObject && m_Objects.Contains(trigger.gameObject)) {
      m_Objects.Remove(trigger.gameObject);
    }
  }

  #region parameters
  public SpaceTrigger trigger;
  public TriggerListenerMode mode;
  private List<UnityEngine.GameObject> m_Objects;
  private bool m_ignorInOnceMode;

  public BBGameObject triggerObjectSaveAs = new BBGameObject();
  #endregion

  #region implemented methods

  protected override void OnAwake() {
    if (trigger) {
      trigger.OnTriggerBeganCallback += OnTriggerBegan;
      trigger.OnTriggerEndCallback += OnTriggerEnd;
      trigger.OnTriggerDestroyCallback += OnTriggerDestroy;
    }
    m_Objects = new List<UnityEngine.GameObject>();
    base.OnAwake();
  }

  protected override string info { get { return "TriggerListener"; } }

  protected void OnDisable() {
    Terminate();
    if (m_Objects != null) {
      m_Objects.Clear();
      m_Objects = null;
    }
  }

  protected override bool OnCheck() {
    return (mode == TriggerListenerMode.once) ? DoOnce() : DoAlways();
  }

  #endregion

  bool DoOnce() {
    var result = false;
    // Nothing here clears m_ignorInOnceMode, so once mode reports true at most once per instance.
    if (!m_ignorInOnceMode && m_Objects.Count > 0) {
      m_ignorInOnceMode = true;
      result = true;
    }
    return result;
  }

  bool DoAlways() {
    // This is cleared first so that a failed search leaves the variable null instead of holding an
    // earlier object.
    triggerObjectSaveAs.value = null;
    foreach (var i in m_Objects) {
      if (i != null) {
        triggerObjectSaveAs.value = i;
        break;
      }
    }
    return triggerObjectSaveAs.value != null;
  }

  void Terminate() {
    if (trigger) {
      trigger.OnTriggerBeganCallback -= OnTriggerBegan;
      trigger.OnTriggerEndCallback -= OnTriggerEnd;
    }
  }
}
}
