/// <summary>
/// The kinds of store offer: none, ads only, subscription or premium purchase.
/// </summary>
public enum StoreMode
{
	None,
	AddsOnly,
	Subscription,
	BuyPremium
}
