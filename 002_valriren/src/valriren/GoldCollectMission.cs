/*
 * Completes when the player found by playerTag at Start holds at least number gold, and reports
 * progress as gold over target.
 */
using UnityEngine;

namespace valriren
{
    public class GoldCollectMission : BaseMission
    {
        public int number;
        protected Player player;
        public PlayerTag playerTag = PlayerTag.Player;

        void Start()
        {
            player = PlayerManager.GetPlayer(playerTag.ToString());
        }

        void Update()
        {
        }

        void OnDestroy()
        {
        }

        public override bool IsComplete()
        {
            return player.gold >= number;
        }

        public override string text()
        {
            if (player)
            {
                // For example, 120 gold against a target of 500 shows as 120/500; with no player
                // found it shows 0/500.
                return player.gold + "/" + number;
            }
            return 0 + "/" + number;
        }
    }
}
