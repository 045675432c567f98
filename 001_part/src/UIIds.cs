// Screens that the tutorial returns to once completed
public enum UIIds : short
{
	// After the first-run tutorial
	UIID_main 		= MyUI.SCREEN_MAIN,
	// After a tutorial launched by hand, from the single player menu
	UIID_customize 	= MyUI.SCREEN_SINGLEPLAYER
}
