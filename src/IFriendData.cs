/*
 * Interface for loading friend lists through a callback and reporting invite counts.
 */
using System.Collections;
using UnityEngine.Events;

public interface IFriendData {
	void GetFriendsData (UnityAction<ArrayList> callback);
	void UpdateData (ArrayList ids);

	int totalCount { get; }
	int notInvitedCount { get; }
	int invitedCount { get; }
	bool isRewarded { get; set; }
}
