/// <summary>
/// Offer kinds with spaced values 10 and 20, so zero matches neither.
/// </summary>
public enum OfferType
{
	ShopOffer = 10,
	GetThreeStars = 20
}
