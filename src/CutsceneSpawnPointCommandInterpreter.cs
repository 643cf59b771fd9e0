/// <summary>
/// Handles the ExecuteSpawnPoint command by enabling the AISpawnObject on the GameObject it
/// receives.
/// </summary>
public class CutsceneSpawnPointCommandInterpreter : UnityEngine.MonoBehaviour
{
    void CutsceneExecuteSpawnPoint(UnityEngine.GameObject SpawnPointGameObject)
    {
        SpawnPointGameObject.GetComponent<AISpawnObject>().enabled = true;
    }
}
