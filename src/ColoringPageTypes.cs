public enum ColoringPageTypes
{
	CleanColoringPage,
	CleanClearPage,
	CleanMysteryPage,
	CleanCreatedMandala,
	CleanLoadedMandala,
	LoadedColoringPage,
	LoadedClearPage,
	LoadedMysteryPage,
	ColoredLoadedMandala
}
