/*
 * Shows a column of resource loot counters during asynchronous PvP battles and their replays.
 * Start takes the local player and, in those two game types only, builds one resource item for
 * each reward entry that is positive and active for the user, stacked downward in the award
 * container. Update then writes the player's current loot stat for each resource index into the
 * matching item. The dictionary built in Start is the state both steps share, and Update skips the
 * refresh until it exists.
 */
using valriren;
using valriren.GameServer.Models;
using Player = valriren.Player;
using System.Collections.Generic;
using UnityEngine;

public class UI_InfoPanel : MonoBehaviour
{
    public GameObject m_container;
    public GameObject m_containerOldPve;
    public UILabel goldLabel;
    public UILabel capacityLabel;
    public UILabel m_techLabel;

    public GameObject m_containerTeamLeader;

    public Transform m_awardContainer;

    protected Player player;
    /// <summary>
    /// Keyed by the resource's position in the rewards list, which is also cast to ResourceType and
    /// passed to GetResourceLootStat.
    /// </summary>
    private Dictionary<int, UI_ResourceItem> mResItems;

#region MonoBehaviour implementations

    void Start()
    {
        player = PlayerManager.localPlayer;
        m_container.SetActive(true);

        if (player == null)
        {
            UniLog.Log("UI_InfoPanel Reference Null");
        }

        // In other game types mResItems stays null, so Update never refreshes any items.
        if (shouldShowResourceAward)
        {
            InitAwardRes();
        }
    }

    void Update()
    {
        if (player == null) return;

        if (shouldShowResourceAward && mResItems != null)
        {
            foreach (KeyValuePair<int, UI_ResourceItem> item in mResItems)
            {
                item.Value.SetValue(player.GetResourceLootStat(item.Key));
            }
        }
    }

    void InitAwardRes()
    {
        if (!shouldShowResourceAward) return;
        Rewards rewards = valriren.GameMgr.Data.levelRewards;
        if (rewards == null)
        {
            UniLog.LogError("rewards is NULL.");
            return;
        }

        mResItems = new Dictionary<int, UI_ResourceItem>();

        // Items start 5 units left of the container origin, and each next one sits 42 units lower,
        // so the third shown item is at y = -84.
        Vector3 itemTransPos = new Vector3(-5, 0, 0);
        UserAssets asset = valriren.GameMgr.Data.userAsset;

        List<int> resources = rewards.resources;
        if (resources != null)
        {
            for (int i = 0, imax = resources.Count; i < imax; i++)
            {
                // Zero or negative rewards and resources the user has not activated get no item
                // and no dictionary entry, so Update never reads their stat.
                if (resources[i] <= 0 || !asset.IsResActived(i)) continue;

                UI_ResourceItem resItem = UI_ResourceItem.Create(new valriren.ResourceItem((ResourceType)i, resources[i]), itemTransPos, m_awardContainer);
                resItem.SetSpriteScale(0.5f);
                resItem.SetFontColor(Color.white);
                mResItems.Add(i, resItem);
                itemTransPos.y -= 42;
            }
        }
        else
        {
            UniLog.LogError("ReplayInfo.resourceGained is NULL.");
        }
    }

    bool shouldShowResourceAward
    {
        get
        {
            return valriren.GameMgr.gameType == valriren.GameType.ASyncPVP || valriren.GameMgr.gameType == valriren.GameType.AsyncPVP_Replay;
        }
    }

#endregion
}
