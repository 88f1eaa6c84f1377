/// <summary>
/// Status codes for cloud app-state calls. Zero is success, 1 to 7 cover general, network and
/// encoding problems, 14 and 15 cover interruption and timeout, and the 2000 range covers write and
/// state-key limits. Deferred (5) still has the write stored locally, unlike failed (6). Values 8
/// to 13 are unnamed, and the explicit numbers let a raw integer status be cast straight to a
/// member. Casting an integer that matches no member gives an unnamed value and does not throw.
/// </summary>
public enum GP_AppStateStatusCodes
{
    /** Status codes related to succes. */
    STATUS_OK = 0,

    /** Result returned by client when the request can not be completed. */
    STATUS_INTERNAL_ERROR = 1,

    /** Foreground client did not query data before writing a new value. */
    STATUS_CLIENT_RECONNECT_REQUIRED= 2,

    /** The value being returned was retrieved from the local cache because the server was inaccessible or no connection was available. */
    STATUS_NETWORK_ERROR_STALE_DATA = 3,

    /** The value being returned is from the local cache because the server was inaccessible or no connection was available.*/
    STATUS_NETWORK_ERROR_NO_DATA = 4,

    /** The update request has been is stored locally. It will be pushed to the server when the device has a network connection.*/
    STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 5,

    /** The update request can not be completed because the server was inaccessible or no connection was available.*/
    STATUS_NETWORK_ERROR_OPERATION_FAILED = 6,

    /** The update request could no be completed because it was not encoded properly. */
    STATUS_DEVELOPER_ERROR = 7,

    /** The update request was interrupted before it was completed. */
    STATUS_INTERRUPTED = 14,

    /** The request was unable to complete within the timeout. */
    STATUS_TIMEOUT = 15,

    /** Attempt to write with a stale version **/
    STATUS_WRITE_OUT_OF_DATE_VERSION = 2000,

    /** Attempt to write data exceeded the maximum size. */
    STATUS_WRITE_SIZE_EXCEEDED  = 2001,

    /** Request for a state key with an invalid value. */
    STATUS_STATE_KEY_NOT_FOUND = 2002,

    /**  Attempt to write data creates more state keys than are allowed.*/
    STATUS_STATE_KEY_LIMIT_EXCEEDED = 2003
}
