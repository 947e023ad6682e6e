/// <summary>
/// Wraps a single FlowerDataList2.FlowerData record; it has no logic of its own.
/// </summary>
public class GetFlowersResult
{
	public FlowerDataList2.FlowerData	flower;
}
