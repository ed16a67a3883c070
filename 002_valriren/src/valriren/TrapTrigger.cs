/*
 * Fires StartTrigger on each valid GridsTrigger that enters and StopTrigger on exit, with stay
 * messages turned off. When m_autoDestroy is set, the trap destroys itself after firing.
 */
using UI = valriren.UI;

namespace valriren {

public class TrapTrigger : SpaceTrigger {

  void Start() {
    Init();
    if (mCacheGT) {
      mCacheGT.SendStayMessage = false;
    }
  }

  void OnDestroy() {
    DestroyTrigger();
  }

  void OnTriggerEnterGT(GridsTrigger other) {
    if (IsInvalidTrigger(other)) {
      return;
    }
    StartTrigger(other);
    if (m_autoDestroy) {
      Destroy(gameObject);
    }

  }

  void OnTriggerExitGT(GridsTrigger other) {
    StopTrigger(other);
  }

  public void AddHint() {
    valriren.UI.UI_UnitHint.LoadFromPrefab(this);
  }
}

}
