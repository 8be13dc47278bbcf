/// <summary>
/// Lists the moments at which the app may show a promotion.
/// </summary>
public enum PromoMoment
{
	AppStart,
	AppClose,
	BackToCanvas,
	InterstitialClose,
	BackFromOpenedAd
}
