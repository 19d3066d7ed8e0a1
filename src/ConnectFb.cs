/// <summary>
/// The login answer's connectFbReward: Reward when the reward for connecting Facebook waits to be
/// claimed.
/// </summary>
public enum ConnectFb
{
	None,
	Reward
}
