/// <summary>
/// The queues of QueueUpdator: each runs a limited number of actions per frame (see
/// ActionGroup.GetDefaultUpdateNumberPerFrame).
/// </summary>
public enum ActionGroupID
{
    Default = 0,
    AG_GT,
    AIGroup,
    MoveFSM,
    UnitAI,
    TowerAI,
    GridsTrigger,
}
