/*
 * Abstract base whose readonly CommandType is fixed by each subclass's constructor.
 */
using UnityEngine;

namespace valriren {
    public abstract class TeamCommand {
        public readonly TeamCommandType CommandType;
        public TeamCommand(TeamCommandType t) {
            CommandType = t;
        }
    } // TeamCommand
}
