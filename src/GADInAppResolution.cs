/// <summary>
/// Outcomes of an in-app purchase resolution, implicitly numbered 0 to 3 in declaration order.
/// </summary>
public enum GADInAppResolution {
	/// Resolution State is finished Successfully
  	RESOLUTION_SUCCESS, 
 
  	/// Resolution State is failure
	RESOLUTION_FAILURE, 

	RESOLUTION_INVALID_PRODUCT, 

	/// Resolution State is User pressed cancel button
  	RESOLUTION_CANCELLED, 
 
  }
