/// <summary>
/// Per-frame work that PvpEngine runs inside each logical frame: first every registered
/// UpdateCoroutine, then every registered UpdateInvoke, in registration order.
/// </summary>
public interface IPvpUpdateInterface
{
    void UpdateCoroutine();
    void UpdateInvoke();
}
