/// <summary>
/// A weighted pick of one id: each id's chance is its weight over the sum of the weights; an id
/// weighing 0 or less is never picked. With no positive weight the pick is null.
/// </summary>
public class ProbCalc2 {
	string[] ids;
	int[] probs;

	public ProbCalc2(string[] ids, int[] probs) {
		this.ids = ids;
		this.probs = probs;
	}

	public string GetNext() {
		int total = 0;
		for (int i = 0; i < probs.Length; i++) if (probs[i] > 0) total += probs[i];
		if (total <= 0) return null;
		int roll = UnityEngine.Random.Range(0, total);
		for (int i = 0; i < probs.Length; i++) {
			if (probs[i] <= 0) continue;
			if (roll < probs[i]) return ids[i];
			roll -= probs[i];
		}
		return null;
	}
}
