/*
 * On enable with a positive delayTime, the object deactivates itself and an Invoke re-activates it
 * after that many seconds.
 */
using UnityEngine;

public class Delay : PvpSyncBehaviour
{
    public float delayTime = 1.0f;
    protected bool delaying = false;

    override protected void OnEnable()
    {
        base.OnEnable();
        InitDelay();
    }

    void InitDelay()
    {
        if (delayTime > 0 && !delaying)
        {
            gameObject.SetActive(false);
            delaying = true;
            Invoke("DelayAction", delayTime);
        }
    }

    void DelayAction()
    {
        // Activating while delaying is still true stops the resulting OnEnable from starting the
        // delay again.
        this.gameObject.SetActive(true);
        delaying = false;
    }
}
