/// <summary>
/// Piece sources numbered 0 to 6, with None as the zero default.
/// </summary>
public enum PieceType
{
	None = 0,
	Pack = 1,
	Totems = 2,
	RewardedVideo = 3,
	Bonus = 4,
	GameEnd = 5,
	Quest = 6
}
