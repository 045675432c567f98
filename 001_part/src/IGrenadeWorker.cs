// What a grenade does once thrown (GrenadeFrag, GrenadeFlash, GrenadeSmoke): GrenadeManager and
// MatchController start it through processGrenade.
public interface IGrenadeWorker
{
	// Starts the fuse and then the grenade's effect
	void processGrenade();
}
