/// <summary>
/// Ids of System_Sound's BGM clips that the garden plays as its main BGM: day and night.
/// </summary>
public class Main_Sound {
	public enum MainBGM_list { Sub_bgm_0 = 0, Sub_bgm_5 = 5 }
}
