/*
 * Fires once timeToTrigger seconds of PvpTime have passed since the last Reset, which On calls.
 * Time that is set or added later shifts the deadline without restarting the count.
 */
namespace valriren {
public class Trigger_Timer : BaseTrigger {
  public float timeToTrigger = 5f;
  protected float startTime;

  public override void Reset() {
    base.Reset();
    startTime = PvpTime.time;
  }

  public override bool CheckTrigger() {
    if (!triggerAvailable) {
      return false;
    }
    var result = (PvpTime.time - startTime) > timeToTrigger;
    if (result) {
      triggered = true;
    }
    return result;
  }

  public override void On() {
    base.On();
    Reset();
  }

  public string GetTriggerTimeString() {
    return (PvpTime.time - startTime).ToString();
  }

  public void SetTriggerTime(float t) {
    timeToTrigger = t;
  }

  public void AddTriggerTime(float t) {
    timeToTrigger += t;
  }
}
}
