/*
 * Named panel depth values: UIGuideView is 600 and Disconnect is 700.
 */
using UnityEngine;


namespace valriren
{
    public enum NGUIPanelDepth
    {
        UIGuideView = 600,
        Disconnect = 700,
    }
} // namespace valriren
