/**
 * game mode rules used by MatchController (FFA, TDM, SD, SP, BD controllers)
 */
public interface IGameController
{
	bool isRespawnAllowed();
	int getRound();
	bool isTeamGame();
	bool isTeam1Winners();
	bool isTeam2Winners();
	bool isRoundBased();
	bool isMatchCompleted();
	bool isMatchReallyCompleted();
	bool isLocalPlayerProtecting();
	bool isLocalPlayerWinLastRound();

	// aFlag: 1 kill, 2 dog (wolf grabbed), 3 bomb
	void updateTeamBasedGameProgress(int aFlag);
	void forceMatchCompletion(string aPlayerName);
	void finalizeRound();
	void proceedToNextRound();

	// +1 when the player's side won, -1 when it lost, 0 otherwise
	int computeGameScore(string aPlayerName);

	void setStats(int aTeam1Wins, int aTeam2Wins, int aRound, bool aTeamGame);
	void getStats(out int aTeam1Wins, out int aTeam2Wins, out int aRound, out bool aTeamGame);
}
