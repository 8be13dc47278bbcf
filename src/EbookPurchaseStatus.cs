public enum EbookPurchaseStatus
{
	BaseState,
	NotPurchased,
	PushedBuy,
	PaymentSucces,
	MailAdresCollected,
	EmailSent,
	BookDownloaded
}
