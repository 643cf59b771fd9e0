/*
 * Callback giving a request id and the reward it triggered.
 */
namespace PlayHaven
{
	public delegate void RewardTriggerHandler(int requestId, Reward reward);
}
