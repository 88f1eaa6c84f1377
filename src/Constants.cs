/// <summary>
/// Small value lists for a social platform's app requests, profile gender, HTTP verbs, permission
/// replies, picture sizes and request actions.
/// </summary>
public enum FB_AppRequestState
{
    Pending,
    Deleted
}

public enum FB_Gender
{
    Male=1,
    Female=2
}

public enum FB_HttpMethod
{
    GET, POST, DELETE
}

public enum FB_PermissionStatus
{
    Granted,
    Declined
}

public enum FB_ProfileImageSize
{
    large, normal, small, square
}

public enum FB_RequestActionType
{
    Send, AskFor, Turn, Undefined
}
