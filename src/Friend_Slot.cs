using UnityEngine;

/// <summary>
/// A player's row in the friend list, the found players or the friend requests: its buttons act on
/// friend_key (the player's uuid) through the panel the row belongs to.
/// </summary>
public class Friend_Slot : MonoBehaviour {
	public string friend_key;

	T Panel<T>() where T : Component {
		Transform t = transform;
		while(t != null && t.GetComponent<T>() == null) t = t.parent;
		return t == null ? null : t.GetComponent<T>();
	}

	void Touched() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
	}

	void SendPresent() { Touched(); Panel<Friend_Present>().PresentSend(friend_key); }

	void TakePresent() { Touched(); Panel<Friend_Present>().PresentTake(friend_key); }

	void DeleteFriend() {
		Touched();
		Main_Control.GetInstance().Confirm(msystem.TextLoad(464), msystem.TextLoad(3), gameObject, "ConfirmDelete", "CancelDelete");
	}

	void ConfirmDelete() { Panel<Friend_Delete>().RemoveFriend(friend_key); }

	void CancelDelete() { }

	void RequestFriend() { Touched(); Panel<Friend_Find>().FriendKudasai(friend_key); }

	void AcceptFriend() { Touched(); Panel<Friend_Request>().AnswerRequest(friend_key, true); }

	void RefuseFriend() { Touched(); Panel<Friend_Request>().AnswerRequest(friend_key, false); }
}
