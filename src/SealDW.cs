using UnityEngine;

/// <summary>
/// Seal Data Wrapper. Uses PlayerPrefs to store seal data like if seal is already received.
/// </summary>
public class SealDW
{
	public SealDW(int id)
	{
		Id = id;
	}

	/// <summary>
	/// Seal id.
	/// </summary>
	public int Id
	{
		get;
		set;
	}

	/// <summary>
	/// Gets if seal was just received.
	/// </summary>
	public bool IsJustReceived
	{
		get
		{
			return PlayerPrefs.GetInt("SealState_" + Id.ToString(), 0) == 1;
		}
	}

	/// <summary>
	/// Gets and sets seal position on scene for animations.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			return PlayerPrefsUtils.GetVector3("SealPosition_" + Id.ToString());
		}
		set
		{
			PlayerPrefsUtils.SetVector3("SealPosition_" + Id.ToString(), value);
		}
	}

	/// <summary>
	/// Skips the just received state so (used in the beginning so that seal will not be animating again).
	/// </summary>
	public void SkipJustReceived()
	{
		PlayerPrefs.SetInt("SealState_" + Id.ToString(), 2);        // Make state 2 so that this isn't JustReceived
	}

	/// <summary>
	/// Determines whether seal is received.
	/// </summary>
	/// <param name="sealId">Seal id.</param>
	/// <returns>True if seal is received.</returns>
	public static bool IsSealReceived(int sealId)
	{
		return PlayerPrefs.GetInt("SealState_" + sealId.ToString(), 0) > 0;
	}

	/// <summary>
	/// Sets seal as received and sets just received so that seal can be animated as it appears.
	/// </summary>
	/// <param name="sealId">Seal id.</param>
	public static void SetSealReceived(int sealId)
	{
		PlayerPrefs.SetInt("SealState_" + sealId.ToString(), 1);        // State 1 means that is just received
	}
}
