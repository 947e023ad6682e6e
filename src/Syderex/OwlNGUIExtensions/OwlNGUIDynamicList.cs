using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Syderex.OwlNGUIExtensions {
	/// <summary>
	/// A recycling list of Capacity entries shown through a pool of VisibleCount items, clones of
	/// ItemTemplate placed under this object. The entries from the first shown one on are visible;
	/// entry i is shown by pool item i % VisibleCount. Scrolling hands each item that comes to show
	/// another entry to OnListItemUpdated; a refresh hands none.
	/// </summary>
	public class OwlNGUIDynamicList : MonoBehaviour {
		public delegate void ListInitialisedHandler();
		public delegate void ListItemUpdatedHandler(GameObject item, int index);

		public event ListInitialisedHandler OnListInitialised;
		public event ListItemUpdatedHandler OnListItemUpdated;

		public GameObject ItemTemplate;
		public int VisibleCount = 5;
		public int Capacity;

		int first;
		List<GameObject> items = new List<GameObject>();

		// The listeners subscribe in their own Start, so the pool is made and announced a frame later.
		IEnumerator Start() {
			yield return null;
			ItemTemplate.SetActive(false);
			for (int i = 0; i < VisibleCount; i++) {
				GameObject item = (GameObject)Instantiate(ItemTemplate);
				item.transform.parent = transform;
				items.Add(item);
			}
			if (OnListInitialised != null) OnListInitialised();
		}

		public void RefreshListItems() {
			first = Mathf.Max(0, Mathf.Min(first, Capacity - items.Count));
			for (int i = first; i < first + items.Count; i++) items[i % items.Count].SetActive(i < Capacity);
		}

		public bool IsListItemVisible(int index) {
			return index >= first && index < first + items.Count && index < Capacity;
		}

		public GameObject GetListItemAt(int index) {
			return IsListItemVisible(index) ? items[index % items.Count] : null;
		}

		/// <summary>
		/// The player's drag: shows the entries from index on.
		/// </summary>
		public void ScrollTo(int index) {
			int before = first;
			first = index;
			RefreshListItems();
			for (int i = first; IsListItemVisible(i); i++) {
				if ((i < before || i >= before + items.Count) && OnListItemUpdated != null) OnListItemUpdated(items[i % items.Count], i);
			}
		}
	}
}
