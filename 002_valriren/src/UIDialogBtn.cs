/*
 * Skip button for dialogs. A click records a skip-dialog button event when analytics returns one,
 * and then runs the OnDialogSkip callback.
 */
using UnityEngine;
using valriren;
using ZenneRex.DataAnalytics;
using ZenneRex.DataAnalytics.EventModel;

public class UIDialogBtn : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty delegate so that skip() can invoke it when nothing has subscribed.
    /// </summary>
    public System.Action OnDialogSkip = () => { };

    private static System.Action abr;

    public void skip()
    {
        var skipClick = AnalyticsEvent.Get(AnalyticsEventType.ButtonClick) as ButtonClickEvent;
        if (skipClick != null)
        {
            skipClick.Collect(ButtonClickEvent.Category.SkipDialog);
        }
        OnDialogSkip();
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
