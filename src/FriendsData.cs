/*
 * Keeps the player's invitable Facebook friends in a local day-based cache and splits them into
 * not-invited and invited lists. GetFriendsData either replays pages already saved in PlayerPrefs
 * or pages through the Graph API, saving each raw page under an indexed key. Each new calendar
 * day, the constructor moves a page cursor forward so that a different window of saved pages is
 * offered, up to Config.InvitableFriendMaxCount entries. UpdateData moves newly invited ids into
 * the invited list and persists them as one comma-joined string. A reward flag that is valid only
 * on the day it was set is stored alongside.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using Facebook.Unity;
using LitJson;

public class FriendsData{
	#region Vars
	/// <summary>
	/// Held between a request and its completion; each path that delivers a list calls it once and
	/// then clears it, so a later completion does not call it again.
	/// </summary>
	UnityAction<ArrayList> getDataCallback;
	ArrayList notInvitedList;
	ArrayList invitedList;
	
	string keyPrefix;
	string invitedKey;
	string rewardKey;
	string dateKey;
	string listPageKeyPrefix;
	string totalPagesKey;
	string currentPageKey;
	int paging;
	/// <summary>
	/// Guards against starting a second paged fetch while one is still following "next" links.
	/// </summary>
	bool requesting;
	#endregion

	#region Constructor
	public FriendsData(){
		// Every key is scoped by user id, so cached pages and invite state of different accounts
		// never mix.
		keyPrefix = "User.Invite" + Global.userData.uid + ".";
		listPageKeyPrefix = keyPrefix + "page.";
		dateKey = keyPrefix + "date";
		invitedKey = keyPrefix + "invited";
		rewardKey = keyPrefix + "rewarded";
		totalPagesKey = keyPrefix + "totalPages";
		currentPageKey = keyPrefix + "currentPage";

		string date = GetDate();
		// On a new day, the cursor moves forward by one day's worth of 100-friend pages. With a
		// cap of 300, doQueryPage is 3: totalPages 5 and currentPage 3 gives 5 < 6, so the whole
		// cache is dropped and refetched. With totalPages 9, the cursor moves to 6 and the day's
		// invited and reward state is cleared.
		if(PlayerPrefs.GetString(dateKey) != date){
			int totalPages = PlayerPrefs.GetInt(totalPagesKey);
			int currentPage = PlayerPrefs.GetInt(currentPageKey);
			int doQueryPage = Config.InvitableFriendMaxCount / 100;
			if( totalPages < currentPage + doQueryPage){
				ResetLocalData();
			}else{
				PlayerPrefs.SetInt(currentPageKey, currentPage + doQueryPage);
				PlayerPrefs.SetString(dateKey, date);
				PlayerPrefs.DeleteKey(invitedKey);
				PlayerPrefs.DeleteKey(rewardKey);
			}
		}

		notInvitedList = new ArrayList();
		// Restores the invited ids that UpdateData saved as a comma-joined string.
		if(PlayerPrefs.HasKey(invitedKey)){
			string invitedIds = PlayerPrefs.GetString(invitedKey);
			string[] invitedIdArray = invitedIds.Split(',');
			invitedList = new ArrayList(invitedIdArray);
		}else{
			invitedList = new ArrayList();
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// A guest receives an empty list at once. With a dated cache, the list is built from saved
	/// pages. Otherwise a fresh fetch starts unless one is already running; in that case only the
	/// callback is replaced, and the running fetch delivers to it when it ends.
	/// </summary>
	public void GetFriendsData(UnityAction<ArrayList> callback){
		if(Global.isGuest){
			callback(new ArrayList());
			return;
		}

		getDataCallback = callback;
		if(PlayerPrefs.HasKey(dateKey)){
			CoroutineProxy.Start(LoadDataFromLocal());
		}else if(!requesting){
			paging = 0;
			notInvitedList = new ArrayList();
			invitedList = new ArrayList();
			ResetLocalData();
			RequestData();
			requesting = true;
			Debug.Log("[FriendsData] RequestData");
		}
	}

	public void UpdateData(ArrayList ids){
		Debug.Log("ids:" + ids.Count);
		// After a Remove, the next element shifts into the same index, so count only advances when
		// there is no match. This lets duplicate entries of one id all be removed.
		foreach(string id in ids){
			int count = 0;
			while(count < notInvitedList.Count){
				JsonData friendData = (JsonData)notInvitedList[count];
				if(JsonUtils.GetString(friendData, "id", string.Empty) == id){
					notInvitedList.Remove(friendData);
					invitedList.Add(id);
				}else{
					count++;
				}
			}
		}
		
		// Replaces the saved invited string with the full current list, which the constructor
		// reads back on the next start.
		PlayerPrefs.SetString(invitedKey, string.Join( ",", (string[])invitedList.ToArray( typeof( string ) ) ));
	}
	#endregion

	#region Private Methods
	void RequestData(string next = null){
		// The first call asks for pages of 100 id/name pairs. Later calls pass the absolute "next"
		// URL taken from the previous response.
		string path = string.IsNullOrEmpty(next)? "/me/invitable_friends?fields=id,name&limit=100" : next;
		FB.API(path, HttpMethod.GET, RequestCallback);
	}

	/// <summary>
	/// On error, the fetch ends and the callback gets whatever notInvitedList holds at that moment.
	/// </summary>
	void RequestCallback(IGraphResult result){
		if(string.IsNullOrEmpty(result.Error)){
			CoroutineProxy.Start(SetData(result.RawResult));
		}else{
			requesting = false;
			if(getDataCallback != null){
				getDataCallback(notInvitedList);
				getDataCallback = null;
			}
		}
	}

	IEnumerator SetData(string jsonText){
		JsonData json = JsonMapper.ToObject(jsonText);
		if(json.Keys.Contains("data")){
			// The raw JSON of each page is stored under its zero-based page index; paging counts
			// the pages stored so far.
			PlayerPrefs.SetString(listPageKeyPrefix + paging, jsonText);
			paging++;
			if(json.Keys.Contains("paging") && json["paging"].Keys.Contains("next")){
				RequestData((string)json["paging"]["next"]);
			}else{
				requesting = false;
				// Only after the last page is the date written, which is what makes GetFriendsData
				// treat the cache as valid. totalPages becomes the page count and the cursor
				// starts at 0.
				PlayerPrefs.SetString(dateKey, GetDate());
				PlayerPrefs.SetInt(totalPagesKey, paging);
				PlayerPrefs.SetInt(currentPageKey, 0);
				if(getDataCallback != null){
					yield return CoroutineProxy.Start(LoadDataFromLocal());
				}
				Debug.Log("[LoadComplete] Total Page:" + paging);
			}
		}
	}

	/// <summary>
	/// Rebuilds notInvitedList from the cursor page to the end, then wraps to pages 0 up to the
	/// cursor. It skips ids already in invitedList. Because totalCount also counts invited ids, it
	/// stops once invited plus listed entries reach the cap. It yields one frame after each
	/// non-empty page.
	/// </summary>
	IEnumerator LoadDataFromLocal(){
		Debug.Log("LoadDataFromLocal");
		notInvitedList.Clear();
		int totalPages = PlayerPrefs.GetInt(totalPagesKey);
		int currentPage = PlayerPrefs.GetInt(currentPageKey);
		// The index equal to totalPages has no saved entry, so its empty string is skipped.
		for(int page = currentPage; page <= totalPages; page++){
			if(totalCount >= Config.InvitableFriendMaxCount){
				break;
			}
			string pageData = PlayerPrefs.GetString(listPageKeyPrefix + page);
			if(!string.IsNullOrEmpty(pageData)){
				var json = JsonMapper.ToObject(pageData);
				if(json != null && json.Keys.Contains("data")){
					JsonData list = json["data"];
					for(int i = 0; i < list.Count; i++){
						if(totalCount >= Config.InvitableFriendMaxCount){
							break;
						}
						if(!invitedList.Contains(JsonUtils.GetString(list[i], "id", string.Empty))) notInvitedList.Add(list[i]);
					}
				}	
				yield return 0;
			}
		}

		// The wrap-around pass only runs when the cursor has moved past page 0 and the cap is not
		// yet reached.
		if(currentPage > 0 && totalCount < Config.InvitableFriendMaxCount){
			int page = 0;
			while (page < currentPage && totalCount < Config.InvitableFriendMaxCount){
				string pageData = PlayerPrefs.GetString(listPageKeyPrefix + page);
				if(!string.IsNullOrEmpty(pageData)){
					var json = JsonMapper.ToObject(pageData);
					if(json != null && json.Keys.Contains("data")){
						JsonData list = json["data"];
						for(int i = 0; i < list.Count; i++){
							if(totalCount >= Config.InvitableFriendMaxCount){
								break;
							}
							if(!invitedList.Contains(JsonUtils.GetString(list[i], "id", string.Empty))) notInvitedList.Add(list[i]);
						}
					}	
					yield return 0;
				}
				page++;
			}
		}
		// The list is handed over only if a caller is still waiting, then the callback is
		// released.
		if(getDataCallback != null){
			getDataCallback(notInvitedList);
			getDataCallback = null;
		}
	}

	void ResetLocalData(){
		PlayerPrefs.DeleteKey(dateKey);
		PlayerPrefs.DeleteKey(invitedKey);
		PlayerPrefs.DeleteKey(rewardKey);
		PlayerPrefs.DeleteKey(totalPagesKey);
		PlayerPrefs.DeleteKey(currentPageKey);
		// Page keys are removed in order from 0 until the first index that has no key.
		for(int i=0; PlayerPrefs.HasKey(listPageKeyPrefix + i); i++){
			PlayerPrefs.DeleteKey(listPageKeyPrefix + i);
		}
	}
	#endregion

	#region Public Properties
	public int totalCount{
		get{
			return notInvitedList.Count + invitedList.Count;
		}
	}

	public int notInvitedCount{
		get{
			return notInvitedList.Count;
		}
	}

	public int invitedCount{
		get{
			return  invitedList.Count;
		}
	}

	/// <summary>
	/// The reward is stored as the date it was claimed, so it reads as true only on that same
	/// calendar day.
	/// </summary>
	public bool isRewarded{
		get{
			return PlayerPrefs.HasKey(rewardKey) && GetDate() == PlayerPrefs.GetString(rewardKey);
		}
		set{
			if(value){
				PlayerPrefs.SetString(rewardKey, GetDate());
			}else{
				PlayerPrefs.DeleteKey(rewardKey);
			}
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Uses the local date as an 8-digit yyyyMMdd string. All daily comparisons in this class
	/// compare these strings for equality.
	/// </summary>
	string GetDate(){
		return DateTime.Now.ToString("yyyyMMdd");
	}
	#endregion
}
