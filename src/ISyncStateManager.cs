/// <summary>
/// Cloud sync sign-in contract; login reports back through a bool callback.
/// </summary>
public interface ISyncStateManager
{
    bool IsInitialized();
    bool IsLoggedInForSync();
    string GetUserId();
    string GetAccessToken();
    void LoginForSync(System.Action<bool> resultCallback);
}
