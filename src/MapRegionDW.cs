using UnityEngine;

/// <summary>
/// Map region data wrapper. Gets map piece data wrapper.
/// </summary>
public class MapRegionDW
{
	MapPieceDW _pieceDW;

	public MapRegionDW()
	{
		Index = 0;
		PieceId = string.Empty;
	}

	public MapRegionDW(int index, string pieceId)
	{
		Index = index;
		PieceId = pieceId;
	}

	/// <summary>
	/// Map region index (where map appears in Play scene).
	/// </summary>
	public int Index
	{
		get;
		set;
	}

	/// <summary>
	/// Map piece id.
	/// </summary>
	public string PieceId
	{
		get;
		set;
	}

	private MapPieceDW PieceDW
	{
		get
		{
			if(_pieceDW == null || _pieceDW.PieceId != PieceId)
			{
				_pieceDW = new MapPieceDW(PieceId);
			}

			return _pieceDW;
		}
	}

	/// <summary>
	/// Gets or sets this map content state.
	/// </summary>
	public AddContentState State
	{
		get
		{
			return PieceDW.State;
		}
		set
		{
			PieceDW.State = value;
		}
	}
}
