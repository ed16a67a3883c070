/*
 * Queues the GridsTriggers inside this space and processes them one at a time. The first arrival
 * starts a timer and becomes current. Once it has stayed for m_costTime seconds of PvpTime, it is
 * removed and StartTrigger fires on it. When the current one leaves, is destroyed or is processed,
 * the timer stops and the next queued trigger starts a fresh timer. A pair of child sprites shows
 * the elapsed fraction while the timer runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren {

public class TransferTrigger : SpaceTrigger {

  public float m_costTime;
  private float m_time;
  private bool m_timerBegan;

  private tk2dSlicedSprite m_spriteBg;
  private tk2dSlicedSprite m_spriteBar;
  private Vector2 m_currentDimension;

  private List<GridsTrigger> m_Objects;
  private GridsTrigger m_current;

  void Start() {
    Init();
    InitSprites();
    UnitManager.OnUnitEventCallback += OnUnitEventCallback;
  }

  void Awake() {
    m_Objects = new List<GridsTrigger>();
  }

  void OnDestroy() {
    DestroyTrigger();
    UnitManager.OnUnitEventCallback -= OnUnitEventCallback;
  }

  void OnTriggerEnterGT(GridsTrigger other) {
    if (IsInvalidTrigger(other)) {
      return;
    }
    // StartTimer does nothing while a timer is running, so later arrivals only join the queue.
    StartTimer(other);
    if (!m_Objects.Contains(other)) {
      m_Objects.Add(other);
    }
  }

  void OnTriggerStayGT(GridsTrigger other) {
    // Progress is measured for the current trigger whatever other is, so a stay message from any
    // queued object advances it.
    CheckTimer(other);
  }

  void OnTriggerExitGT(GridsTrigger other) {
    m_Objects.Remove(other);
    if (other == m_current) {
      StopTimer();
      m_current = null;
      if (m_Objects.Count > 0) {
        StartTimer(m_Objects[0]);
      }
    }
  }


  #region private methods

  void OnUnitEventCallback(UnitEventInfo info) {
    if (m_current && (info.unitEvent == UnitEvent.UnitDestroy) &&
        (info.sender == m_current.GetComponent<BaseUnit>())) {
      StopTrigger(m_current);
      m_Objects.Remove(m_current);
      StopTimer();
      m_current = null;
      if (m_Objects.Count > 0) {
        StartTimer(m_Objects[0]);
      }
    }
  }

  void StartTimer(GridsTrigger other) {
    if (!m_timerBegan) {
      m_time = PvpTime.time;
      m_timerBegan = true;
      m_current = other;
      SetSpriteActive(true);
    }
  }

  void StopTimer() {
    if (m_timerBegan) {
      m_time = 0f;
      m_timerBegan = false;
      SetSpriteActive(false);
    }
  }

  void CheckTimer(GridsTrigger other) {
    if (!m_timerBegan) {
      return;
    }
    var secsPassed = PvpTime.time - m_time;
    if (secsPassed < m_costTime) {
      ShowProgress(secsPassed, m_costTime);
      return;
    }

    m_Objects.Remove(m_current);
    StartTrigger(m_current);
    StopTimer();

    if (m_Objects.Count > 0) {
      StartTimer(m_Objects[0]);
    }
  }

  void ShowProgress(float c, float t) {
    if ((m_spriteBg == null) || (m_spriteBar == null)) {
      return;
    }
    // The bar width is the background width times the elapsed fraction; for example, 1.5 s of 3 s
    // on a 100-wide background gives 50.
    m_currentDimension.x = m_spriteBg.dimensions.x * Mathf.Min(c / t, 1f);
    m_spriteBar.dimensions = m_currentDimension;
  }

  void SetSpriteActive(bool bActive) {
    if ((m_spriteBg == null) || (m_spriteBar == null)) {
      return;
    }
    m_spriteBg.gameObject.SetActive(bActive);
    m_spriteBar.gameObject.SetActive(bActive);
  }

  void InitSprites() {
    var sprites = GetComponentsInChildren<tk2dSlicedSprite>();
    foreach (var sprite in sprites) {
      // Any child sprite not named bg becomes the bar, and its starting dimensions supply the
      // height that ShowProgress keeps.
      if (sprite.gameObject.name == "bg") m_spriteBg = sprite;
      else {
        m_spriteBar = sprite;
        m_currentDimension = m_spriteBar.dimensions;
      }
    }
    SetSpriteActive(false);
  }
  #endregion
}
}
