/// <summary>
/// Activity result codes for games-service screens. The first three mirror the platform's standard
/// results, and game-specific failures start at 10001 and rise by one.
/// </summary>
public enum GP_GamesActivityResultCodes
    {
		/** Standard success value. */
		RESULT_OK  = -1,

		RESULT_CANCELED = 0,

		/** Standard user-defined values. */
		RESULT_FIRST_USER    = 1,

		RESULT_RECONNECT_REQUIRED = 10001,

		RESULT_SIGN_IN_FAILED = 10002,

		RESULT_LICENSE_FAILED = 10003,

		RESULT_APP_MISCONFIGURED = 10004, // 0x2744

		RESULT_LEFT_ROOM = 10005, // 0x2745

		RESULT_NETWORK_FAILURE = 10006, // 0x2746

		RESULT_SEND_REQUEST_FAILED = 10007, // 0x2747

		// The room is invalid, and the player cannot join.
		RESULT_INVALID_ROOM = 10008,
    }
