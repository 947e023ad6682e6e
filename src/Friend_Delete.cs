/*
 * Asks the server to remove a friend from the player's list, with a loading indicator shown while
 * the request runs. The player's key, the player's id and the friend's id are sent as form fields
 * through the HttpRequester on this same object. That requester calls back into one of two
 * handlers. Both handlers close the indicator and show an alert, and most results also reload the
 * friend list.
 */
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine;

public class Friend_Delete : MonoBehaviour {

	public void RemoveFriend(string fuuid){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		string connectUrl = Memory.Instance.serverUrl + "/ajax_RemoveFriend.aspx";
		Dictionary<string,string> connectValue = new Dictionary<string, string>() ;	
			connectValue.Add("user_key",Memory.Instance.userkey);
			connectValue.Add("UUID_Player",Memory.Instance.uuid);
			connectValue.Add("UUID_Friend",fuuid);
		// DelFriendData runs when a response arrives, and Fail_RemoveFriend runs when the request
		// fails.
		GetComponent<HttpRequester>().Request_Form(connectUrl, connectValue, DelFriendData, Fail_RemoveFriend);		
	}
	
	private void Fail_RemoveFriend(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, "");	
	}
	
	private void DelFriendData(XmlDocument xml){
		XmlNodeList node = xml.SelectNodes("//return");
		// Only the first return element is read, and its value attribute is parsed as an integer.
		int result = System.Convert.ToInt32(node.Item(0).Attributes.GetNamedItem("value").Value);

		// A result of 0 shows the same text as 2 but leaves the friend list as it is.
		if (result == 0)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(124), msystem.TextLoad(3), 0, "");	
			
		}
		else if (result == 2)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(124), msystem.TextLoad(3), 0, "");	
			// Find only locates an active object with this exact instantiated name.
			GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowFriendList();
		}
		else
		{
			// Any result other than 0 or 2 shows text 125 instead.
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(125), msystem.TextLoad(3), 0, "");	
			GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowFriendList();
		}
	}
}
