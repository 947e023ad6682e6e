/*
 * Same friend fields as the help list, plus each friend's own WildFlower entries.
 */
using System.Collections.Generic;

public struct FriendWildFlowerList {
	public List< Friend >	friends;
	
	public class Friend {
		public string			friend_uuid;
		public string			nick;
		public int				avata;
		public bool				give_help;
		public bool				recv_help;
		
		/// <summary>
		/// Defaults to null; nothing here creates the list.
		/// </summary>
		public List< WildFlower >	list;	
	}
}
