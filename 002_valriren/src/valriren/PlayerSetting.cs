/*
 * Holds the relationship between every pair of player tags and the colour index of each tag, kept
 * as an 8 by 8 matrix and an 8-entry array. The data lives in the public json string: Initialize
 * parses it through Load, and every setter rewrites it through Save. ResetData replaces the data
 * when it fails validation. The static queries use the live instance when one exists and otherwise
 * fall back to fixed rules, where equal tags are friends and all others enemies.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ZenneRex.EasyJson;

namespace valriren
{
    /// <summary>
    /// Serialised form of the settings; both arrays are indexed by GetArrayIndex, not by the enum
    /// value.
    /// </summary>
    public class PlayerSettingData
    {
        // relationship
        public RelationShip[,] relationshipArray = null;

        // color index
        public int[] colorIndexArray = null;
    }

    public class PlayerSetting : LevelSingleton<PlayerSetting>
    {
        protected PlayerSettingData m_data = null;

        /// <summary>
        /// Persisted settings text, read by Load and rewritten by Save after each change.
        /// </summary>
        public string json = string.Empty;

        public static readonly int PLAYER_COLOR_NUMBER = 8;
        public static readonly int PLAYERTAG_NUMBER = 8;

        public static RelationShip GetRelationship(PlayerTag p1, PlayerTag p2)
        {
            if (LevelSingleton<PlayerSetting>.IsInstanceExist == false)
            {
                // The fallback rules are only used with no instance. Unknown is undefined against
                // every tag, including itself, while the table built by ResetData marks Unknown as
                // a friend of Unknown.
                if (p1 == PlayerTag.Unknown || p2 == PlayerTag.Unknown)
                {
                    return RelationShip.Undefine;
                }
                return p1 == p2 ? RelationShip.Friend : RelationShip.Enemy;
            }
            return LevelSingleton<PlayerSetting>.Instance.GetPlayerRelationship(p1, p2);
        }

        public static void SetRelationship(PlayerTag p1, PlayerTag p2, RelationShip r)
        {
            if (LevelSingleton<PlayerSetting>.IsInstanceExist == false)
            {
                return;
            }
            LevelSingleton<PlayerSetting>.Instance.SetPlayerRelationship(p1, p2, r);
        }

        protected RelationShip GetPlayerRelationship(PlayerTag p1, PlayerTag p2)
        {
            return m_data.relationshipArray[GetArrayIndex(p1), GetArrayIndex(p2)];
        }

        protected void SetPlayerRelationship(PlayerTag p1, PlayerTag p2, RelationShip r)
        {
            // A tag is always its own friend, whatever value the caller passes.
            if (p1 == p2) { r = RelationShip.Friend; };
            int t1Index = GetArrayIndex(p1);
            int t2Index = GetArrayIndex(p2);
            // Both cells are written so the matrix stays symmetric and lookups give the same
            // answer in either order.
            m_data.relationshipArray[t2Index, t1Index] = m_data.relationshipArray[t1Index, t2Index] = r;
            Save();
        }

        public static bool IsNeutral(PlayerTag p1, PlayerTag p2)
        {
            return GetRelationship(p1, p2) == RelationShip.Neutral;
        }

        /// <summary>
        /// Null players count as neither neutral, enemy nor friend, so all three Player overloads
        /// return false for them.
        /// </summary>
        public static bool IsNeutral(Player p1, Player p2)
        {
            if (p1 == null || p2 == null)
            {
                return false;
            }
            return IsNeutral(p1.playerTag, p2.playerTag);
        }

        public static bool IsEnemy(PlayerTag p1, PlayerTag p2)
        {
            return GetRelationship(p1, p2) == RelationShip.Enemy;
        }

        public static bool IsEnemy(Player p1, Player p2)
        {
            if (p1 == null || p2 == null)
            {
                return false;
            }
            return IsEnemy(p1.playerTag, p2.playerTag);
        }

        public static bool IsFriend(PlayerTag p1, PlayerTag p2)
        {
            return GetRelationship(p1, p2) == RelationShip.Friend;
        }

        public static bool IsFriend(Player p1, Player p2)
        {
            if (p1 == null || p2 == null)
            {
                return false;
            }
            return IsFriend(p1.playerTag, p2.playerTag);
        }

        protected bool IsDataValid()
        {
            // Length of a two-dimensional array counts every element, so the relationship check
            // compares against 8 × 8 = 64.
            if (m_data == null || m_data.colorIndexArray == null || m_data.colorIndexArray.Length != PLAYERTAG_NUMBER || m_data.relationshipArray == null || m_data.relationshipArray.Length != PLAYERTAG_NUMBER * PLAYERTAG_NUMBER)
            {
                return false;
            }
            return true;
        }

        protected override void Initialize()
        {
            base.Initialize();
            Load();
        }

        protected void Load()
        {
            // Data that fails validation, such as wrong array sizes, is replaced by the defaults,
            // which are also written back to json.
            m_data = EasyJson.ToObject<PlayerSettingData>(json);
            if (!IsDataValid())
            {
                ResetData();
            }
        }

        protected void Save()
        {
            if (m_data != null)
            {
                json = EasyJson.ToJson(m_data);
            }
            else
            {
                json = string.Empty;
            }
        }

        protected void ResetData()
        {
            // An existing data object is reused, and both of its arrays are replaced.
            if (m_data == null)
            {
                m_data = new PlayerSettingData();
            }
            m_data.relationshipArray = new RelationShip[PLAYERTAG_NUMBER, PLAYERTAG_NUMBER];
            m_data.colorIndexArray = new int[PLAYERTAG_NUMBER];

            PlayerTag[] values = Enum.GetValues(typeof(PlayerTag)) as PlayerTag[];

            foreach (PlayerTag pt in values)
            {
                foreach (PlayerTag pt2 in values)
                {
                    // The diagonal is Friend and every other pair Enemy, matching the fallback
                    // rule in GetRelationship for known tags.
                    m_data.relationshipArray[GetArrayIndex(pt), GetArrayIndex(pt2)] = pt == pt2 ? RelationShip.Friend : RelationShip.Enemy;
                }
                m_data.colorIndexArray[GetArrayIndex(pt)] = GetDefaultPlayerColor(pt);
            }

            Save();
        }

        /// <summary>
        /// Several tags share a colour: Player and Player0 both get 0, PlayerAI and Player1 both
        /// get 5, and Player2 and Neutral both get 2.
        /// </summary>
        protected static int GetDefaultPlayerColor(PlayerTag pt)
        {
            switch (pt)
            {
                case PlayerTag.Player:
                    return 0;
                case PlayerTag.PlayerAI:
                    return 5;
                case PlayerTag.Player0:
                    return 0;
                case PlayerTag.Player1:
                    return 5;
                case PlayerTag.Player2:
                    return 2;
                case PlayerTag.Player3:
                    return 3;
                case PlayerTag.Neutral:
                    return 2;
                case PlayerTag.Unknown:
                    return 7;
                default:
                    // The modulo keeps any other tag within the eight colour slots, for example a
                    // value of 10 gives colour 2.
                    return ((int)pt) % 8;
            }
        }

        /// <summary>
        /// Maps the eight named tags onto distinct slots 0 to 7, e.g. Player is slot 4 and Neutral
        /// slot 6; any other tag uses its numeric value directly.
        /// </summary>
        protected int GetArrayIndex(PlayerTag pt)
        {
            switch (pt)
            {
                case PlayerTag.Player:
                    return 4;
                case PlayerTag.PlayerAI:
                    return 5;
                case PlayerTag.Player0:
                    return 0;
                case PlayerTag.Player1:
                    return 1;
                case PlayerTag.Player2:
                    return 2;
                case PlayerTag.Player3:
                    return 3;
                case PlayerTag.Neutral:
                    return 6;
                case PlayerTag.Unknown:
                    return 7;
                default:
                    return (int)pt;
            }
        }

        /// <summary>
        /// With no instance the colour is the default for the tag, so changes made through
        /// SetPlayerColorIndex only apply while an instance exists.
        /// </summary>
        public static int GetColorIndex(PlayerTag pt)
        {
            if (!LevelSingleton<PlayerSetting>.IsInstanceExist)
            {
                return GetDefaultPlayerColor(pt);
            }

            return LevelSingleton<PlayerSetting>.Instance.GetPlayerColorIndex(pt);
        }

        protected int GetPlayerColorIndex(PlayerTag pt)
        {
            return m_data.colorIndexArray[GetArrayIndex(pt)];
        }

        protected void SetPlayerColorIndex(PlayerTag pt, int index)
        {
            // The index is stored without checking it against PLAYER_COLOR_NUMBER.
            m_data.colorIndexArray[GetArrayIndex(pt)] = index;
            Save();
        }
    }
}
