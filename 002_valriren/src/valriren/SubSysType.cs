/*
 * Sub-system enum, plus a callback interface with Clear and ChangeToLoginSys.
 */
using valriren;
using UnityEngine;

namespace valriren
{
    public interface IUpdateSysCallBack
    {
        void Clear();
        void ChangeToLoginSys();
    }

    public enum SubSysType
    {
        /// <summary>
        /// None is -1, so Update takes 0 and the list ends with Opening at 9.
        /// </summary>
        None = -1,
        Update = 0,
        Login,
        Earth,
        Homeland,
        Prepare,
        Battle,
        Scout,
        ScoutMiniPve,
        VisitHomeland,
        Opening,
    }

} // namespace valriren
