/// <summary>
/// Mirrors Android's activity result constants: -1 is success, 0 is cancel, and app-defined results
/// start at 1.
/// </summary>
public enum AdroidActivityResultCodes
	{
		/// <summary>
		/// Standard success value, if request was successful
		/// </summary>
		RESULT_OK = -1,

		/// <summary>
		/// Standard success value for call cancelled or backbutton
		/// </summary>
		RESULT_CANCELED = 0,

		/// <summary>
		/// Start of user-defined activity results.
		/// </summary>
		RESULT_FIRST_USER = 1
	}
