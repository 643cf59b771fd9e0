/// <summary>
/// Contains specified request and count of enemies spawned from this request
/// </summary>
public class AISpawnCountRequest
{
    public AISpawnRequest spawnRequest;
	public int count;
	
	public AISpawnCountRequest(string enemyID)
	{
		spawnRequest = new AISpawnRequest();
		spawnRequest.EnemyID = enemyID;
		// A request starts at one spawned enemy, counted from creation.
		count = 1;
	}
}
