/*
 * Runs a capture contest for an area. While resumed, UpdateProgress repeats every m_updateInterval
 * seconds, counts the non-owner units contained in the attached GridsTrigger grouped by player
 * tag, and moves a progress bar toward the side holding the claim. The side with the most units
 * takes an unclaimed area. Its bar grows by its margin over all other units and shrinks when it is
 * outnumbered. The claim is dropped when the bar is empty, and OnStrivedCallback is called when it
 * is nearly full. Pause stops the repetition and resets the bar, while despawn and destroy stop it
 * and empty the unit table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren {

public class StriveTrigger_ByAmount : StriveTrigger {

  /// <summary>
  /// These thresholds sit just inside 0 and 1, so a clamped bar is treated as empty or full despite
  /// float rounding.
  /// </summary>
  private const float PROGRESS_MIN = 0.000001f;
  private const float PROGRESS_MAX = 0.999999f;

  public UI_tk2dProgressbar m_progressbar;
  /// <summary>
  /// Seconds between UpdateProgress calls; this is read only when Resume starts the repetition.
  /// </summary>
  public float m_updateInterval = 2f;
  /// <summary>
  /// Each surplus unit adds 0.01 * m_factor per tick, so a value of 100 fills the bar in one tick
  /// with a one-unit margin.
  /// </summary>
  [Range(0, 100)] public float m_factor;

  private Dictionary<string, List<Unit>> mUnits = new Dictionary<string, List<Unit>>();
  private BaseUnit mOwnerUnit;
  private GridsTrigger mGT;
  private string mDominant;
  private int mCount;

  public StriveTrigger_ByAmount() {
  }

  protected override void RealAwake() {
    InitCollider();
    PoolUtil.RegisterOnDespawnedEvent(gameObject, OnDespawned);
  }

  void Start() {
    if (m_progressbar) {
      m_progressbar.gameObject.SetActive(false);
      InitProgress();
    }
    OnShowRangeRenderCallback(false);
  }

  void OnDespawned() {
    CancelInvoke("UpdateProgress");
    mUnits.Clear();
    // Emptied on despawn; the repeating invoke is cancelled first and only Resume starts it again.
    mUnits = new Dictionary<string, List<Unit>>();
  }

  protected override void OnDestroy() {
    base.OnDestroy();
    CancelInvoke("UpdateProgress");
    if (mUnits != null) {
      mUnits.Clear();
      mUnits = null;
    }
  }

  void InitProgress() {
    if (m_progressbar) {
      m_progressbar.gameObject.SetActive(false);
      m_progressbar.Value = 0f;
    }
  }

  void SetColor(int index) {
    if (m_progressbar) {
      UtilPlayer.SetTeamColor(m_progressbar.slicedSpriteBar, index);
    }
  }

  public override void Pause() {
    CancelInvoke("UpdateProgress");
    OnShowRangeRenderCallback(false);
    InitProgress();
    base.Pause();
  }

  public override void Resume() {
    base.Resume();
    CancelInvoke("UpdateProgress");
    if (m_progressbar) {
      m_progressbar.gameObject.SetActive(true);
    }
    OnShowRangeRenderCallback(true);
    InvokeRepeating("UpdateProgress", 0f, m_updateInterval);
  }

  public override void SetActive(bool toActive) {
    gameObject.SetActive(toActive);
    if (m_progressbar) {
      m_progressbar.gameObject.SetActive(toActive);
    }
  }

  protected virtual bool IsValidUnit(BaseUnit u) {
    return true;
  }

  /// <summary>
  /// This is true only when the bar is exactly full after clamping, and it dereferences
  /// m_progressbar.
  /// </summary>
  public override bool ShouldPlayerCapture {
    get { return m_progressbar.Value >= 1f; }
  }

  /// <summary>
  /// Configures the GridsTrigger once for polling: it sends no messages and counts only contained
  /// triggers, which UpdateUnitsInRange reads through nContained.
  /// </summary>
  void InitGT() {
    if (mGT == null) {
      mGT = GetComponent<GridsTrigger>();
      mGT.SendEnterMessage = false;
      mGT.SendExitMessage = false;
      mGT.SendStayMessage = false;
      mGT.IsDetected = false;
      mGT.OnlyCheckContained = true;
    }
    if (mOwnerUnit == null) {
      mOwnerUnit = GetComponentInParent<BaseUnit>();
    }
  }

  void UpdateUnitsInRange() {
    InitGT();
    if (mGT == null) {
      return;
    }
    var triggers = mGT.GetFixedTriggersArray();
    mUnits.Clear();
    // mCount totals the contained units of every side and drives IsNoneNearBy.
    mCount = 0;
    for (int i = 0, length = mGT.nContained; i < length; i++) {
      var unit = (triggers[i] as Unit);
      if (unit == null || unit.playerOwner == null || unit == mOwnerUnit) {
        continue;
      }
      var s = unit.playerOwner.playerTagStr;
      if (!mUnits.ContainsKey(s)) {
        mUnits.Add(s, new List<Unit>());
      }
      if (!mUnits[s].Contains(unit)) {
        mUnits[s].Add(unit);
      }
      mCount++;
    }
  }

  protected void UpdateProgress() {
    UpdateUnitsInRange();
    // Zero or fewer means the current side no longer outnumbers everyone else combined; the
    // claim is dropped only once its bar has drained to empty.
    if (DominantCount <= 0 && m_progressbar.Value < PROGRESS_MIN) {
      Dominant = null;
    }
    var b = IsLocalPlayerDominant;
    OnShowRangeRenderCallback(b);
    // XOR toggles the bar only when its shown state differs from whether the local player holds
    // the claim.
    if (b ^ m_progressbar.gameObject.activeInHierarchy) {
      m_progressbar.gameObject.SetActive(b);
    }
    if (IsNoneNearBy) {
      return;
    }
    // With no claim, the tag with the strictly largest count wins; on a tie, the first one
    // enumerated keeps it.
    if (string.IsNullOrEmpty(mDominant)) {
      Dominant = PickDominant;
    }
    if (string.IsNullOrEmpty(mDominant)) {
      return;
    }
    // DominantCount can be negative here, so an outnumbered side's bar drains before another side
    // claims it; with 3 units against 1 and m_factor 5, each tick adds 2*0.01*5 = 0.1.
    m_progressbar.Value = Mathf.Clamp01(m_progressbar.Value + DominantCount * 0.01f * m_factor);
    if (m_progressbar.Value < PROGRESS_MIN) {
      mDominant = null;
    } else if (m_progressbar.Value > PROGRESS_MAX) {
      OnStrivedCallback(mDominant, true);
    }
  }

  public List<Unit> Units(string t) {
    if (!mUnits.ContainsKey(t)) {
      return null;
    }
    return mUnits[t];
  }

  string PickDominant {
    get {
      var c = 0;
      string s = null;
      foreach (var i in mUnits) {
        if (i.Value.Count > c) {
          c = i.Value.Count;
          s = i.Key;
        }
      }
      return s;
    }
  }

  string Dominant {
    get { return mDominant; }
    set {
      mDominant = value;
      if (!string.IsNullOrEmpty(mDominant)) {
        var p = PlayerManager.GetPlayer(mDominant);
        if (p) {
          SetColor(p.teamColorIndex);
        }
      }
    }
  }

  /// <summary>
  /// Units of the claiming side minus the units of every other side; for example, 2 against 3 and 1
  /// gives -2. With no claim, every count is subtracted.
  /// </summary>
  int DominantCount {
    get {
      var c = 0;
      foreach (var i in mUnits) {
        if (i.Key == mDominant) {
          c += i.Value.Count;
        } else {
          c -= i.Value.Count;
        }
      }
      return c;
    }
  }

  bool IsLocalPlayerDominant {
    get { return mDominant == PlayerManager.localPlayer.playerTagStr; }
  }

  bool IsNoneNearBy {
    get { return mCount <= 0; }
  }
}
}
