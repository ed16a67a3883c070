/*
 * Single-instance controller for the tech screen, which levels up units, traps and player skills.
 * The UI calls back through ITechCenterCtrllerCallBack; each handler first changes local state
 * (assets in GameMgr.Data.userAsset and the entries in TechLevelUpData), then, only on success,
 * sends a matching game-server request carrying the new balance. Timed level-ups only finish when
 * Update polls them, and Update raises the finish events. Instant and diamond-paid paths raise the
 * finish events themselves. SetUI must run before any level-up request, because the level-up
 * methods report every outcome to the UI. Return clears the UI and fires OnClosed.
 */
using System.Collections.Generic;

namespace valriren
{
    public class TechLevelUpMgr : ITechCenterCtrllerCallBack
    {
        /// <summary>
        /// Created lazily by GetInstance and dropped by DestroyInstance; a later GetInstance then
        /// builds a fresh instance with fresh data.
        /// </summary>
        static TechLevelUpMgr m_instance = null;

        /// <summary>
        /// Holds the per-unit, per-trap and per-skill level state. SetUI hands this same object to
        /// the UI, so the UI sees every change made here.
        /// </summary>
        TechLevelUpData m_data;

        /// <summary>
        /// Set in SetUI and cleared in Return. UnitLevelUp, TrapLevelUp and SkillLevelUp call it
        /// without a null check, so it must be set whenever they run.
        /// </summary>
        TechCenterCtrller m_ui;

        private TechLevelUpMgr()
        {
            m_data = new TechLevelUpData();
        }

        /// <summary>
        /// Each event is raised with the id and the CurLevel read after the level-up completed, so
        /// handlers receive the level just reached.
        /// </summary>
        public event OnUnitLevelUpFinishedDelegete m_unitFinishLevelUpEvent;
        public event OnUTrapLevelUpFinishedDelegete m_trapFinishLevelUpEvent;
        public event OnSkillLevelUpFinishedDelegete m_skillFinishLevelUpEvent;

        /// <summary>
        /// Starts as an empty delegate, so Return can invoke it without a null check as long as
        /// nobody assigns null.
        /// </summary>
        public System.Action OnClosed = delegate { };

        #region ITechCenterCtrllerCallBack
        void ITechCenterCtrllerCallBack.UnitLevelUpRequest(UnitIDEnum unitID, bool useDiamond)
        {
            // Plain timed level-up, optionally topping up missing resources with diamonds. No
            // finish event is raised here; Update raises it once the timer ends.
            TechLevelUpResult levelUpResult = UnitLevelUp(unitID, useDiamond);

            if (levelUpResult == TechLevelUpResult.Success)
            {
                // Built after UnitLevelUp has already deducted the cost, so the balance snapshot
                // is the post-payment one. instant=false marks a timed upgrade.
                GameServer.UpgradeUnitRequest upgradeUnitReq = new GameServer.UpgradeUnitRequest()
                {
                    id = (int)unitID,
                    time = UtilTime.Now,
                    instant = false,
                    balance = GameMgr.Data.GetBalance()
                };

                SendUpgradeUnitRequest(upgradeUnitReq);
            }
        }

        void ITechCenterCtrllerCallBack.UnitCancelLevelUpRequest(UnitIDEnum unitID)
        {
            // Returns false when the unit is unknown or not levelling; in that case no request is
            // sent.
            bool cancelSucces = UnitCancelLevelUp(unitID);
            if (cancelSucces)
            {
                var req = new GameServer.CancelUpgradeUnitRequest()
                {
                    id = (int)unitID,
                    balance = GameMgr.Data.GetBalance()
                };

                SendCancelUpgradeUnitRequest(req);
            }
        }

        void ITechCenterCtrllerCallBack.UnitLevelUpImmediatelyRequest(UnitIDEnum unitID)
        {
            // Pays diamonds for the remaining time on a level-up that is already running, then
            // tells the server it finished.
            bool success = UnitLevelUpImmediately(unitID);

            if (success)
            {
                GameServer.FinishUpgradeUnitRequest req = new GameServer.FinishUpgradeUnitRequest()
                {
                    id = (int)unitID,
                    time = UtilTime.Now,
                    balance = GameMgr.Data.GetBalance()
                };

                SendFinishUpgradeUnitRequest(req);

                if (m_unitFinishLevelUpEvent != null)
                {
                    // CurLevel is read after LevelUpImmediately, so it is already the new level.
                    m_unitFinishLevelUpEvent(unitID, m_data.m_units[unitID].CurLevel);
                }
            }
        }

        void ITechCenterCtrllerCallBack.UnitLevelUpWithDiamondRequest(UnitIDEnum unitID)
        {
            // useDiamond is false and useDiamondDirectly is true, so UnitLevelUp takes its
            // direct-diamond branch. That branch starts and completes the level-up in one step,
            // whatever resources are held.
            TechLevelUpResult levelUpResult = UnitLevelUp(unitID, false, true);

            if (levelUpResult == TechLevelUpResult.Success)
            {
                GameServer.UpgradeUnitRequest upgradeUnitReq = new GameServer.UpgradeUnitRequest()
                {
                    id = (int)unitID,
                    time = UtilTime.Now,
                    instant = true,
                    balance = GameMgr.Data.GetBalance()
                };

                // instant=true marks a level-up already completed locally. The event below fires
                // at once because no timer is left for Update to finish.
                SendUpgradeUnitRequest(upgradeUnitReq);

                if (m_unitFinishLevelUpEvent != null)
                {
                    m_unitFinishLevelUpEvent(unitID, m_data.m_units[unitID].CurLevel);
                }
            }
        }

        void ITechCenterCtrllerCallBack.TrapLevelUpRequest(UnitIDEnum unitID, bool useDiamond)
        {
            // Same flow as the unit request, routed through TrapLevelUp and the trap request
            // types.
            TechLevelUpResult levelUpResult = TrapLevelUp(unitID, useDiamond);

            if (levelUpResult == TechLevelUpResult.Success)
            {
                GameServer.UpgradeTrapRequest upgradetrapReq = new GameServer.UpgradeTrapRequest()
                {
                    id = (int)unitID,
                    time = UtilTime.Now,
                    instant = false,
                    balance = GameMgr.Data.GetBalance(),
                };

                SendUpgradeTrapRequest(upgradetrapReq);
            }
        }

        void ITechCenterCtrllerCallBack.TrapCancelLevelUpRequest(UnitIDEnum unitID)
        {
            // Refund and state change happen in TrapCancelLevelUp; this handler only sends the
            // request when it reports success.
            bool cancelSucces = TrapCancelLevelUp(unitID);
            if (cancelSucces)
            {
                var req = new GameServer.CancelUpgradeTrapRequest()
                {
                    id = (int)unitID,
                    balance = GameMgr.Data.GetBalance()
                };

                SendCancelUpgradeTrapRequest(req);
            }
        }

        void ITechCenterCtrllerCallBack.TrapLevelUpImmediatelyRequest(UnitIDEnum unitID)
        {
            // Trap counterpart of UnitLevelUpImmediatelyRequest: pays for the remaining time, then
            // sends FinishUpgradeTrapRequest and raises the trap event.
            bool success = TrapLevelUpImmediately(unitID);

            if (success)
            {
                GameServer.FinishUpgradeTrapRequest req = new GameServer.FinishUpgradeTrapRequest()
                {
                    id = (int)unitID,
                    time = UtilTime.Now,
                    balance = GameMgr.Data.GetBalance()
                };

                SendFinishUpgradeTrapRequest(req);

                if (m_trapFinishLevelUpEvent != null)
                {
                    m_trapFinishLevelUpEvent(unitID, m_data.m_traps[unitID].CurLevel);
                }
            }
        }

        void ITechCenterCtrllerCallBack.TrapLevelUpWithDiamondRequest(UnitIDEnum unitID)
        {
            // Direct diamond purchase of the next trap level; instant=true follows on the request.
            TechLevelUpResult levelUpResult = TrapLevelUp(unitID, false, true);

            if (levelUpResult == TechLevelUpResult.Success)
            {
                GameServer.UpgradeTrapRequest upgradetrapReq = new GameServer.UpgradeTrapRequest()
                {
                    id = (int)unitID,
                    time = UtilTime.Now,
                    instant = true,
                    balance = GameMgr.Data.GetBalance()
                };

                SendUpgradeTrapRequest(upgradetrapReq);

                if (m_trapFinishLevelUpEvent != null)
                {
                    m_trapFinishLevelUpEvent(unitID, m_data.m_traps[unitID].CurLevel);
                }
            }
        }

        void ITechCenterCtrllerCallBack.SkillLevelUpRequest(SkillIDEnum skillID, bool useDiamond)
        {
            // Skill counterpart of the unit request. SkillLevelUp also spends titanium, iron and
            // uranium besides crystal.
            TechLevelUpResult levelUpResult = SkillLevelUp(skillID, useDiamond);
            if (levelUpResult == TechLevelUpResult.Success)
            {
                GameServer.UpgradeSkillRequest upgradeSkillReq = new GameServer.UpgradeSkillRequest()
                {
                    id = (int)skillID,
                    time = UtilTime.Now,
                    instant = false,
                    balance = GameMgr.Data.GetBalance()
                };

                SendUpgradeSkillRequest(upgradeSkillReq);
            }
        }

        void ITechCenterCtrllerCallBack.SkillCancelLevelUpRequest(SkillIDEnum skillID)
        {
            // On success SkillCancelLevelUp has already refunded all four resources before this
            // request is built.
            bool cancelSucces = SkillCancelLevelUp(skillID);
            if (cancelSucces)
            {
                var req = new GameServer.CancelUpgradeSkillRequest()
                {
                    id = (int)skillID,
                    balance = GameMgr.Data.GetBalance()
                };

                SendCancelUpgradeSkillRequest(req);
            }
        }

        void ITechCenterCtrllerCallBack.SkillLevelUpImmediatelyRequest(SkillIDEnum skillID)
        {
            // Requires a running skill level-up; the cost comes from the remaining time, as with
            // units and traps.
            bool success = SkillLevelUpImmediately(skillID);

            if (success)
            {
                GameServer.FinishUpgradeSkillRequest req = new GameServer.FinishUpgradeSkillRequest()
                {
                    id = (int)skillID,
                    time = UtilTime.Now,
                    balance = GameMgr.Data.GetBalance()
                };

                SendFinishUpgradeSkillRequest(req);

                if (m_skillFinishLevelUpEvent != null)
                {
                    m_skillFinishLevelUpEvent(skillID, m_data.m_skills[skillID].CurLevel);
                }
            }
        }

        void ITechCenterCtrllerCallBack.SkillLevelUpWithDiamondRequest(SkillIDEnum skillID)
        {
            // Direct diamond purchase of the next skill level; it completes locally before the
            // request and the event.
            TechLevelUpResult levelUpResult = SkillLevelUp(skillID, false, true);
            if (levelUpResult == TechLevelUpResult.Success)
            {
                GameServer.UpgradeSkillRequest upgradeSkillReq = new GameServer.UpgradeSkillRequest()
                {
                    id = (int)skillID,
                    time = UtilTime.Now,
                    instant = true,
                    balance = GameMgr.Data.GetBalance()
                };

                SendUpgradeSkillRequest(upgradeSkillReq);

                if (m_skillFinishLevelUpEvent != null)
                {
                    m_skillFinishLevelUpEvent(skillID, m_data.m_skills[skillID].CurLevel);
                }
            }
        }

        void ITechCenterCtrllerCallBack.ReturnRequest()
        {
            // Clears the UI reference and notifies OnClosed listeners.
            Return();
        }
        #endregion

        #region public
        public TechLevelUpData Data
        {
            get
            {
                return m_data;
            }
        }

        /// <summary>
        /// Delegates to the shared data. The three level-up methods check it to refuse a second
        /// concurrent level-up.
        /// </summary>
        public bool LevelUping
        {
            get
            {
                return m_data.LevelUping;
            }
        }

        public static TechLevelUpMgr GetInstance()
        {
            // Creates the instance on first use.
            if (m_instance == null)
            {
                m_instance = new TechLevelUpMgr();
            }
            return m_instance;
        }

        public void SetUI(TechCenterCtrller ui)
        {
            // The callback is registered before the data is handed over, so any UI action taken in
            // response to SetData can already reach this object.
            m_ui = ui;
            m_ui.SetCallBack(this);
            m_ui.SetData(m_data);
        }

        /// <summary>
        /// Polls the level-up in progress. Units are scanned first, then traps, then skills, and
        /// scanning stops at the first entry found levelling. Timed level-ups are only noticed as
        /// finished when this runs.
        /// </summary>
        public void Update()
        {
            bool levelUpingFound = false;
            // GetAllUnits() is called again on every iteration and for each index.
            for (int i = 0; i < valriren.UnitStaticData.GetAllUnits().Count; i++)
            {
                UnitIDEnum id = valriren.UnitStaticData.GetAllUnits()[i];
                if (m_data.m_units.ContainsKey(id) && m_data.m_units[id].LevelUping)
                {
                    levelUpingFound = true;

                    // The return value is used as "the level-up has just finished"; only then is
                    // the event raised.
                    bool levelUpFinished = m_data.m_units[id].GetCurData();
                    if (levelUpFinished && m_unitFinishLevelUpEvent != null)
                    {
                        m_unitFinishLevelUpEvent(id, m_data.m_units[id].CurLevel);
                    }

                    // Only one entry is handled per call. The level-up methods refuse a new one
                    // while m_data.LevelUping is set, so at most one is normally running.
                    break;
                }
            }

            if (!levelUpingFound)
            {
                // Traps are checked only when no unit was found levelling.
                for (int i = 0; i < valriren.TrapStaticData.GetAllTraps().Count; i++)
                {
                    UnitIDEnum id = valriren.TrapStaticData.GetAllTraps()[i];
                    if (m_data.m_traps.ContainsKey(id) && m_data.m_traps[id].LevelUping)
                    {
                        levelUpingFound = true;

                        bool levelUpFinished = m_data.m_traps[id].GetCurData();
                        if (levelUpFinished && m_trapFinishLevelUpEvent != null)
                        {
                            m_trapFinishLevelUpEvent(id, m_data.m_traps[id].CurLevel);
                        }

                        break;
                    }
                }
            }

            if (!levelUpingFound)
            {
                for (int i = 0; i < valriren.PlayerSkillStaticData.GetAllPlayerSkills().Count; i++)
                {
                    SkillIDEnum id = valriren.PlayerSkillStaticData.GetAllPlayerSkills()[i];
                    // Skills also need Actived to be set; an inactive skill is skipped even when
                    // its LevelUping flag is set.
                    if (m_data.m_skills.ContainsKey(id) && m_data.m_skills[id].Actived && m_data.m_skills[id].LevelUping)
                    {
                        levelUpingFound = true;

                        bool levelUpFinished = m_data.m_skills[id].GetCurData();
                        if (levelUpFinished && m_skillFinishLevelUpEvent != null)
                        {
                            m_skillFinishLevelUpEvent(id, m_data.m_skills[id].CurLevel);
                        }

                        break;
                    }
                }
            }
        }

        public static void DestroyInstance()
        {
            if (m_instance != null)
            {
                // Event subscribers are cleared so the old instance no longer references them
                // after it is dropped.
                m_instance.m_unitFinishLevelUpEvent = null;
                m_instance.m_trapFinishLevelUpEvent = null;
                m_instance.m_skillFinishLevelUpEvent = null;
            }
            m_instance = null;
        }
        #endregion

        #region private

        //决定该部队是否正在升级 能否升级 以及直接升级需要扣除的钻石
        private TechLevelUpResult UnitLevelUp(UnitIDEnum unitID, bool useDiamond, bool useDiamondDirectly = false)
        {
            // Starts as Success and is overwritten by the checks below. The order of checks
            // decides which failure the UI sees: a global level-up in progress wins over an
            // unknown id.
            TechLevelUpResult result = TechLevelUpResult.Success;
            List<valriren.UI.BuyResourceItem> resList = null;
            if (m_data.LevelUping)
            {
                result = TechLevelUpResult.TooManyToLevelUp;
            }
            else if (!m_data.m_units.ContainsKey(unitID))
            {
                result = TechLevelUpResult.InValidUnitOrTech;
            }
            else
            {
                // CanLevelUp fills resList; it stays null when the earlier checks fail.
                result = m_data.m_units[unitID].CanLevelUp(out resList);
            }
            // Only Success or NotEnoughResource can lead to a purchase. Any other outcome, such as
            // TooManyToLevelUp or InValidUnitOrTech, goes straight to the UI report.
            if (result == TechLevelUpResult.Success || result == TechLevelUpResult.NotEnoughResource)
            {
                if (useDiamondDirectly)
                {
                    // The direct price is charged even when CanLevelUp returned Success, so held
                    // crystal is not used on this path.
                    int cost = m_data.m_units[unitID].DirectLevelUpCostDiamond;
                    if (cost <= GameMgr.Data.userAsset.diamond)
                    {
                        // The level data is looked up before the level changes, so the experience
                        // granted belongs to the level being left.
                        valriren.UnitLevelData unitData = valriren.UnitLevelData.Get(unitID, m_data.m_units[unitID].CurLevel);
                        GameMgr.Data.userAsset.diamond -= cost;
                        // Started and completed in the same call, so no timer remains and Update
                        // will not see this unit as levelling.
                        m_data.m_units[unitID].StartLevelUp();
                        m_data.m_units[unitID].LevelUpImmediately();
                        GameMgr.Data.userAsset.AddExp(unitData.Exp);
                        result = TechLevelUpResult.Success;
                    }
                    else
                    {
                        result = TechLevelUpResult.NotEnoughDiamond;
                    }
                }
                else if (result == TechLevelUpResult.Success)
                {
                    // Normal path: crystal is paid up front and the timer starts; cancelling
                    // refunds NeedCrystal.
                    GameMgr.Data.userAsset.crystal -= m_data.m_units[unitID].NeedCrystal;
                    m_data.m_units[unitID].StartLevelUp();
                }
                else if (result == TechLevelUpResult.NotEnoughResource)
                {
                    if (!useDiamondDirectly)
                    {
                        if (useDiamond)
                        {
                            int totalCostDiamond = 0;
                            // Adds up the diamond price of each entry CanLevelUp reported.
                            // Example: entries costing 40 and 15 give 55; with 50 diamonds the
                            // result is NotEnoughDiamond and nothing is charged.
                            for (int i = 0; i < resList.Count; ++i)
                            {
                                totalCostDiamond += UtilDiamond.CostOfRes(resList[i].type, resList[i].count);
                            }
                            if (totalCostDiamond <= GameMgr.Data.userAsset.diamond)
                            {
                                // Whatever crystal the player held is used up, and the diamonds
                                // cover the rest.
                                GameMgr.Data.userAsset.crystal = 0;
                                GameMgr.Data.userAsset.diamond -= totalCostDiamond;
                                m_data.m_units[unitID].StartLevelUp();
                                result = TechLevelUpResult.Success;
                            }
                            else
                            {
                                result = TechLevelUpResult.NotEnoughDiamond;
                            }
                        }
                    }
                }
            }
            // Every outcome is reported to the UI, including failures and a NotEnoughResource
            // without diamond use, where no asset changes. resList goes along so the UI can show
            // what is missing.
            m_ui.LevelUpResult(result, resList);
            return result;
        }

        //取消升级
        private bool UnitCancelLevelUp(UnitIDEnum unitID)
        {
            // False for an unknown id or for a unit that is not levelling.
            bool result = false;
            if (m_data.m_units.ContainsKey(unitID))
            {
                if (m_data.m_units[unitID].LevelUping)
                {
                    m_data.m_units[unitID].CancelLevelUp();
                    // NeedCrystal is read after CancelLevelUp, so the refund is whatever the unit
                    // reports at that point.
                    GameMgr.Data.userAsset.crystal += m_data.m_units[unitID].NeedCrystal;
                    result = true;
                }
            }
            return result;
        }

        //立即升级
        private bool UnitLevelUpImmediately(UnitIDEnum unitID)
        {
            bool result = false;
            if (m_data.m_units.ContainsKey(unitID))
            {
                if (m_data.m_units[unitID].LevelUping)
                {
                    // The remaining time is rounded up before it is priced, e.g. 12.3 becomes 13.
                    // If the diamonds fall short the method just returns false, with no UI report.
                    int cost = valriren.UtilDiamond.CostOfTime(UnityEngine.Mathf.CeilToInt(m_data.m_units[unitID].LevelUpLeftTime));
                    if (cost <= GameMgr.Data.userAsset.diamond)
                    {
                        // Read at the pre-upgrade level, as in the direct-diamond branch of
                        // UnitLevelUp.
                        valriren.UnitLevelData unitData = valriren.UnitLevelData.Get(unitID, m_data.m_units[unitID].CurLevel);
                        GameMgr.Data.userAsset.AddExp(unitData.Exp);
                        GameMgr.Data.userAsset.diamond -= cost;
                        m_data.m_units[unitID].LevelUpImmediately();
                        result = true;
                    }
                }
            }
            return result;
        }

        //陷阱升级 能否升级 以及直接升级需要扣除的钻石
        private TechLevelUpResult TrapLevelUp(UnitIDEnum unitID, bool useDiamond, bool useDiamondDirectly = false)
        {
            // Mirrors UnitLevelUp step for step but works on m_traps and takes experience from
            // BuildingTrapLevelData.
            TechLevelUpResult result = TechLevelUpResult.Success;
            List<valriren.UI.BuyResourceItem> resList = null;
            if (m_data.LevelUping)
            {
                result = TechLevelUpResult.TooManyToLevelUp;
            }
            else if (!m_data.m_traps.ContainsKey(unitID))
            {
                result = TechLevelUpResult.InValidUnitOrTech;
            }
            else
            {
                // Fills resList with the missing resources when the result is NotEnoughResource.
                result = m_data.m_traps[unitID].CanLevelUp(out resList);
            }
            if (result == TechLevelUpResult.Success || result == TechLevelUpResult.NotEnoughResource)
            {
                if (useDiamondDirectly)
                {
                    int cost = m_data.m_traps[unitID].DirectLevelUpCostDiamond;
                    if (cost <= GameMgr.Data.userAsset.diamond)
                    {
                        // Looked up before the trap's level changes, so the experience belongs to
                        // the level being left.
                        valriren.BuildingTrapLevelData unitData = valriren.BuildingTrapLevelData.Get(unitID, m_data.m_traps[unitID].CurLevel);
                        GameMgr.Data.userAsset.diamond -= cost;
                        m_data.m_traps[unitID].StartLevelUp();
                        m_data.m_traps[unitID].LevelUpImmediately();
                        GameMgr.Data.userAsset.AddExp(unitData.Exp);
                        result = TechLevelUpResult.Success;
                    }
                    else
                    {
                        result = TechLevelUpResult.NotEnoughDiamond;
                    }
                }
                else if (result == TechLevelUpResult.Success)
                {
                    // Only crystal is charged for traps; TrapCancelLevelUp refunds the same
                    // NeedCrystal.
                    GameMgr.Data.userAsset.crystal -= m_data.m_traps[unitID].NeedCrystal;
                    m_data.m_traps[unitID].StartLevelUp();
                }
                else if (result == TechLevelUpResult.NotEnoughResource)
                {
                    if (!useDiamondDirectly)
                    {
                        if (useDiamond)
                        {
                            int totalCostDiamond = 0;
                            for (int i = 0; i < resList.Count; ++i)
                            {
                                totalCostDiamond += UtilDiamond.CostOfRes(resList[i].type, resList[i].count);
                            }
                            if (totalCostDiamond <= GameMgr.Data.userAsset.diamond)
                            {
                                // The player's crystal is used up and the summed diamond price
                                // covers the rest.
                                GameMgr.Data.userAsset.crystal = 0;
                                GameMgr.Data.userAsset.diamond -= totalCostDiamond;
                                m_data.m_traps[unitID].StartLevelUp();
                                result = TechLevelUpResult.Success;
                            }
                            else
                            {
                                result = TechLevelUpResult.NotEnoughDiamond;
                            }
                        }
                    }
                }
            }
            // Reported to the UI in every case, as in UnitLevelUp.
            m_ui.LevelUpResult(result, resList);
            return result;
        }

        //取消陷阱升级
        private bool TrapCancelLevelUp(UnitIDEnum unitID)
        {
            bool result = false;
            if (m_data.m_traps.ContainsKey(unitID))
            {
                if (m_data.m_traps[unitID].LevelUping)
                {
                    m_data.m_traps[unitID].CancelLevelUp();
                    // Refund amount is read after CancelLevelUp.
                    GameMgr.Data.userAsset.crystal += m_data.m_traps[unitID].NeedCrystal;
                    result = true;
                }
            }
            return result;
        }

        //陷阱立即升级
        private bool TrapLevelUpImmediately(UnitIDEnum unitID)
        {
            bool result = false;
            if (m_data.m_traps.ContainsKey(unitID))
            {
                if (m_data.m_traps[unitID].LevelUping)
                {
                    // Same pricing as units: the remaining time is rounded up with CeilToInt
                    // before CostOfTime.
                    int cost = valriren.UtilDiamond.CostOfTime(UnityEngine.Mathf.CeilToInt(m_data.m_traps[unitID].LevelUpLeftTime));
                    if (cost <= GameMgr.Data.userAsset.diamond)
                    {
                        valriren.BuildingTrapLevelData unitData = valriren.BuildingTrapLevelData.Get(unitID, m_data.m_traps[unitID].CurLevel);
                        GameMgr.Data.userAsset.AddExp(unitData.Exp);
                        GameMgr.Data.userAsset.diamond -= cost;
                        m_data.m_traps[unitID].LevelUpImmediately();
                        result = true;
                    }
                }
            }
            return result;
        }

        //决定该技能是否正在升级 能否升级 以及直接升级需要扣除的钻石
        private TechLevelUpResult SkillLevelUp(SkillIDEnum skillID, bool useDiamond, bool useDiamondDirectly = false)
        {
            // Same decision flow as UnitLevelUp, but a skill can need four resources: crystal,
            // titanium, iron and uranium.
            TechLevelUpResult result = TechLevelUpResult.Success;
            List<valriren.UI.BuyResourceItem> resList = null;
            if (m_data.LevelUping)
            {
                result = TechLevelUpResult.TooManyToLevelUp;
            }
            else if (!m_data.m_skills.ContainsKey(skillID))
            {
                result = TechLevelUpResult.InValidUnitOrTech;
            }
            else
            {
                // resList may list several resource types here, and each one is priced separately
                // below.
                result = m_data.m_skills[skillID].CanLevelUp(out resList);
            }
            if (result == TechLevelUpResult.Success || result == TechLevelUpResult.NotEnoughResource)
            {
                if (useDiamondDirectly)
                {
                    int cost = m_data.m_skills[skillID].DirectLevelUpCostDiamond;
                    if (cost <= GameMgr.Data.userAsset.diamond)
                    {
                        valriren.PlayerSkillLevelData skillData = valriren.PlayerSkillLevelData.Get(skillID, m_data.m_skills[skillID].CurLevel);
                        GameMgr.Data.userAsset.diamond -= cost;
                        m_data.m_skills[skillID].StartLevelUp();
                        m_data.m_skills[skillID].LevelUpImmediately();
                        GameMgr.Data.userAsset.AddExp(skillData.Exp);
                        result = TechLevelUpResult.Success;
                    }
                    else
                    {
                        result = TechLevelUpResult.NotEnoughDiamond;
                    }
                }
                else if (result == TechLevelUpResult.Success)
                {
                    // All four costs are deducted together; a skill with zero need for a resource
                    // leaves it unchanged.
                    GameMgr.Data.userAsset.crystal -= m_data.m_skills[skillID].NeedCrystal;
                    GameMgr.Data.userAsset.titanium -= m_data.m_skills[skillID].NeedTitanium;
                    GameMgr.Data.userAsset.iron -= m_data.m_skills[skillID].NeedIron;
                    GameMgr.Data.userAsset.uranium -= m_data.m_skills[skillID].NeedUranium;
                    m_data.m_skills[skillID].StartLevelUp();
                }
                else if (result == TechLevelUpResult.NotEnoughResource)
                {
                    if (!useDiamondDirectly)
                    {
                        if (useDiamond)
                        {
                            int totalCostDiamond = 0;
                            // Each entry is priced by its own type, so a shortfall in two
                            // resources adds two diamond prices.
                            for (int i = 0; i < resList.Count; ++i)
                            {
                                totalCostDiamond += UtilDiamond.CostOfRes(resList[i].type, resList[i].count);
                            }
                            if (totalCostDiamond <= GameMgr.Data.userAsset.diamond)
                            {
                                // Crystal is zeroed. Titanium, iron and uranium are charged what
                                // the player holds, up to the need; diamonds pay the shortfall.
                                GameMgr.Data.userAsset.crystal = 0;
                                // Example: holding 30 titanium with a need of 50 gives Max(0, -20)
                                // = 0; holding 80 gives 30.
                                GameMgr.Data.userAsset.titanium = System.Math.Max(0, GameMgr.Data.userAsset.titanium - m_data.m_skills[skillID].NeedTitanium);
                                GameMgr.Data.userAsset.iron = System.Math.Max(0, GameMgr.Data.userAsset.iron - m_data.m_skills[skillID].NeedIron);
                                GameMgr.Data.userAsset.uranium = System.Math.Max(0, GameMgr.Data.userAsset.uranium - m_data.m_skills[skillID].NeedUranium);
                                GameMgr.Data.userAsset.diamond -= totalCostDiamond;
                                m_data.m_skills[skillID].StartLevelUp();
                                result = TechLevelUpResult.Success;
                            }
                            else
                            {
                                result = TechLevelUpResult.NotEnoughDiamond;
                            }
                        }
                    }
                }
            }
            // Every outcome goes to the UI along with resList, as for units and traps.
            m_ui.LevelUpResult(result, resList);
            return result;
        }

        //取消技能升级
        private bool SkillCancelLevelUp(SkillIDEnum skillID)
        {
            bool result = false;
            if (m_data.m_skills.ContainsKey(skillID))
            {
                if (m_data.m_skills[skillID].LevelUping)
                {
                    m_data.m_skills[skillID].CancelLevelUp();
                    // Refunds all four resources, matching the four deductions of the normal path.
                    GameMgr.Data.userAsset.crystal += m_data.m_skills[skillID].NeedCrystal;
                    GameMgr.Data.userAsset.titanium += m_data.m_skills[skillID].NeedTitanium;
                    GameMgr.Data.userAsset.iron += m_data.m_skills[skillID].NeedIron;
                    GameMgr.Data.userAsset.uranium += m_data.m_skills[skillID].NeedUranium;
                    result = true;
                }
            }
            return result;
        }

        //技能立即升级
        private bool SkillLevelUpImmediately(SkillIDEnum skillID)
        {
            bool result = false;
            if (m_data.m_skills.ContainsKey(skillID))
            {
                if (m_data.m_skills[skillID].LevelUping)
                {
                    // The remaining time is rounded up before pricing. When the diamonds are
                    // short, the method returns false and nothing changes.
                    int cost = valriren.UtilDiamond.CostOfTime(UnityEngine.Mathf.CeilToInt(m_data.m_skills[skillID].LevelUpLeftTime));
                    if (cost <= GameMgr.Data.userAsset.diamond)
                    {
                        // Read before LevelUpImmediately, so the experience matches the level
                        // being left.
                        valriren.PlayerSkillLevelData skillData = valriren.PlayerSkillLevelData.Get(skillID, m_data.m_skills[skillID].CurLevel);
                        GameMgr.Data.userAsset.AddExp(skillData.Exp);
                        GameMgr.Data.userAsset.diamond -= cost;
                        m_data.m_skills[skillID].LevelUpImmediately();
                        result = true;
                    }
                }
            }
            return result;
        }

        //返回上一级菜单
        private void Return()
        {
            // m_ui is cleared before listeners run. Any level-up request after this needs a new
            // SetUI call first.
            m_ui = null;
            OnClosed();
        }

        //升级单位协议
        private void SendUpgradeUnitRequest(GameServer.UpgradeUnitRequest req)
        {
            // Sends the request with null for both trailing arguments, so nothing here reacts to
            // the response. Local assets and levels were already changed before sending. The other
            // Send methods follow the same pattern.
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.UpgradeUnitResponse>(req, null, null);
        }
        //升级陷阱阻碍协议
        private void SendUpgradeTrapRequest(GameServer.UpgradeTrapRequest req)
        {
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.UpgradeTrapResponse>(req, null, null);
        }
        //升级技能协议
        private void SendUpgradeSkillRequest(GameServer.UpgradeSkillRequest req)
        {
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.UpgradeSkillResponse>(req, null, null);
        }

        //取消升级单位协议
        private void SendCancelUpgradeUnitRequest(GameServer.CancelUpgradeUnitRequest req)
        {
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.CancelUpgradeUnitResponse>(req, null, null);
        }
        //取消升级陷阱阻碍协议
        private void SendCancelUpgradeTrapRequest(GameServer.CancelUpgradeTrapRequest req)
        {
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.CancelUpgradeTrapResponse>(req, null, null);
        }
        //取消升级技能协议
        private void SendCancelUpgradeSkillRequest(GameServer.CancelUpgradeSkillRequest req)
        {
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.CancelUpgradeSkillResponse>(req, null, null);
        }

        //直接完成升级单位协议
        private void SendFinishUpgradeUnitRequest(GameServer.FinishUpgradeUnitRequest req)
        {
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.FinishUpgradeUnitResponse>(req, null, null);
        }
        //直接完成升级陷阱阻碍协议
        private void SendFinishUpgradeTrapRequest(GameServer.FinishUpgradeTrapRequest req)
        {
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.FinishUpgradeTrapResponse>(req, null, null);
        }
        //直接完成升级技能协议
        private void SendFinishUpgradeSkillRequest(GameServer.FinishUpgradeSkillRequest req)
        {
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.FinishUpgradeSkillResponse>(req, null, null);
        }
        #endregion public
    }
}
