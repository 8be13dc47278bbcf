/// <summary>
/// Every popup the PopupManager opens. Remote settings name them as text, parsed by name.
/// </summary>
public enum PopupType
{
	none,
	Review,
	ReviewClean,
	FacebookShareApp,
	EbookPromo,
	EbookSend,
	GetEmail,
	TermsOfUse,
	SpecificApp,
	Notification,
	ShareDrawing,
	ShareFromGallery,
	ClearDrawing,
	OtherApps,
	NoAds,
	NoAdsPromo,
	MysteryQuestion,
	ExampleYoutube,
	MakeColoringpageOfMandala,
	SaveMandalaGoingHome,
	ZoomExplain,
	ColorPicker,
	Premium,
	PuzzleAskDownload,
	DeleteDrawingFromGallery,
	DeleteCreatedMandala
}
