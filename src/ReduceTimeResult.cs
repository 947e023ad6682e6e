/*
 * Reply read by Garden_UseWater: a success flag and the flowers whose times changed.
 */
using System.Collections.Generic;

public class ReduceTimeResult
{
	public bool								is_success;
	public List<FlowerDataList2.FlowerData>	flowerDatas;
}
