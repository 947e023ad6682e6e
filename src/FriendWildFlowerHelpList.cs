/*
 * Struct wrapping a list of friends, each with identity, an avatar number and help flags.
 */
using System.Collections.Generic;

public struct FriendWildFlowerHelpList{
	public List< Friend >	friends;

	public class Friend {
		public string			friend_uuid;
		public string			nick;
		public int				avata;
		public bool				give_help;
		public bool				recv_help;
	}
}
