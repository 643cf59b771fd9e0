/// <summary>
/// Holds a tier's number, its points and a doubleRewardInMission value as public fields.
/// </summary>
public class ArcadeAckAckTiers
{
  public int number;
  public int points;
  public int doubleRewardInMission;
}
