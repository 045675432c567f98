// The input limits of the login fields (MyUI's text fields), the same as the game server's
public enum PlayerRegisterDefine
{
	USER_NAME_TEXT_LENGTH 		= 16,
	USER_PASSWORD_TEXT_LENGTH 	= 16,
	USER_EMAIL_TEXT_LENGTH 		= 64,
	USER_CLAN_TEXT_LENGTH 		= 4
}
