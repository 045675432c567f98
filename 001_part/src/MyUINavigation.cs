// Screens that the friends form leaves to
public static class MyUINavigation
{
	// Joining a friend's room goes through the match creation screen (GameManager.FriendRoomToJoin)
	public const short JOIN_FRIEND_FORM = MyUI.SCREEN_MPMATCH_CREATE;
	// Back to the multiplayer lobby
	public const short Play 			= MyUI.SCREEN_MPLOBBY;
}
