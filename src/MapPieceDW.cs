using UnityEngine;

/// <summary>
/// Map piece data wrapper. Save map piece data. 
/// </summary>
public class MapPieceDW
{
	public MapPieceDW(string pieceId)
	{
		PieceId = pieceId;
	}

	/// <summary>
	/// Map piece Id.
	/// </summary>
	public string PieceId
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets or sets this map piece state  in PlayerPrefs.
	/// </summary>
	public AddContentState State
	{
		get
		{
			return (AddContentState)PlayerPrefs.GetInt("MapPieceState_" + PieceId, (int)AddContentState.Locked);
		}
		set
		{
			PlayerPrefs.SetInt("MapPieceState_" + PieceId, (int)value);
		}
	}
}
