/// <summary>
/// Outcomes of sharing a post to another app; success is zero and failures run 1 to 4.
/// </summary>
public enum InstagramPostResult {
    RESULT_OK = 0,
    NO_APPLICATION_INSTALLED = 1,
    USER_CANCELLED = 2,
    SYSTEM_VERSION_ERROR = 3,
    INTERNAL_EXCEPTION = 4
}
