using System.Collections.Generic;
using System.Text;

/// <summary>
/// What the player holds of one kind (materials, items, mandrakes, trips): a count per id, and the
/// table key of the slot that holds it, given in order of first gain from 1. Get and GetTableKey
/// give 0 for an id never held.
/// </summary>
public class DataSlotList
{
	List<int[]> slots = new List<int[]>();	// { id, count, table key }

	public DataSlotList()
	{
	}

	/// <summary>
	/// Reads the form that ToString writes: "id:count:key" entries joined by ",".
	/// </summary>
	public DataSlotList(string saved)
	{
		if(string.IsNullOrEmpty(saved)) return;
		foreach(string entry in saved.Split(',')) {
			string[] p = entry.Split(':');
			slots.Add(new int[] { int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]) });
		}
	}

	int[] Slot(int id, bool create)
	{
		foreach(int[] slot in slots) {
			if(slot[0] == id) return slot;
		}
		if(!create) return null;
		int[] added = new int[] { id, 0, slots.Count + 1 };
		slots.Add(added);
		return added;
	}

	public int Get(int id)
	{
		int[] slot = Slot(id, false);
		return slot == null ? 0 : slot[1];
	}

	public void Set(int id, int count)
	{
		Slot(id, true)[1] = count;
	}

	public void Inc(int id, int count)
	{
		Slot(id, true)[1] += count;
	}

	public int GetTableKey(int id)
	{
		int[] slot = Slot(id, false);
		return slot == null ? 0 : slot[2];
	}

	public override string ToString()
	{
		StringBuilder text = new StringBuilder();
		foreach(int[] slot in slots) {
			if(text.Length > 0) text.Append(',');
			text.Append(slot[0]).Append(':').Append(slot[1]).Append(':').Append(slot[2]);
		}
		return text.ToString();
	}
}
