/*
 * Lists guide notification kinds; zero means no notification.
 */
namespace Guide
{
    public enum GuideNotifyID
    {
        none = 0,
        spwan = 1
    }
}
