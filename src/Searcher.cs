/*
 * Finds a joined room's user by member number, or null without a room or match.
 */
using UnityEngine;

public class Searcher {
	public static User UserOf(long memberNo) {
		var key = (ulong)memberNo ;
		
		var room = Caramel.instance.joinedRoom;
		if (room == null)
			return null ;
		
		User obj ;
		room._users.TryGetValue(key, out obj);
		return obj;
	}
}
