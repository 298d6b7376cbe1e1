/*
 * Keeps owned items as item id to count in a static dictionary, written to PlayerPrefs under
 * "useritemlist" after each change. Adding raises or creates a count; deleting lowers a count or
 * drops the key. When an item is gone, checkDeletedItemOnSkin takes it off the character.
 * CheckAcquiredItems makes local counts match a server list and reports each difference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to manage user items.
/// </summary>
public static class UserItemList {

    //itemId,count
    private static Dictionary<string, int> userItemList = new Dictionary<string, int>();

    private const string prefsKey = "useritemlist";

    public static void LoadUserItemList() 
    {
        userItemList = PrefsUtility.LoadDict<string,int> (prefsKey);
        // An empty id saved earlier is dropped on load; the removal is written back only at the
        // next save.
        userItemList.Remove (string.Empty);
    }

    public static void AddUserItem(string itemId, int count = 1) {
        Debug.Log("added user item : " + itemId);

        // For an id already present the stored count goes up by one; count is used only when the
        // id is new, so AddUserItem("a", 3) called twice gives 4.
        foreach (string item in userItemList.Keys) {
            if (item.Equals (itemId)) {
                //取得済みアイテムの場合には+1する
                userItemList [itemId] = userItemList [itemId] + 1;
                PrefsUtility.SaveDict (prefsKey, userItemList);
                return;
            }
        }
        //取得してないアイテムの場合には追加する
        userItemList.Add(itemId, count);
        PrefsUtility.SaveDict(prefsKey, userItemList);
    }

    public static bool Contains(string itemId) {
        return userItemList.ContainsKey(itemId);
    }

    /// <summary>
    /// Deletes the user item.ただしkeyは残す
    /// </summary>
    public static void DeleteUserItem(string itemId) {
        Debug.Log("delete user item : " + itemId);

        // The key stays even at zero, so Contains still reports true for an item whose count has
        // reached 0.
        foreach (string item in userItemList.Keys) {
            if (item.Equals (itemId)) {
                userItemList [itemId] = userItemList [itemId] - 1;
                //アイテムが全て失われた場合消す
                if (userItemList [itemId] == 0) {
                    checkDeletedItemOnSkin(itemId);
                }
                break;
            }
        }

        PrefsUtility.SaveDict(prefsKey, userItemList);
    }
    /// <summary>
    /// Deletes the user item.ただしUseritemDictからは削除する
    /// </summary>
    public static void DeleteUserItemFromKeyList(string itemId) {
        foreach (string item in userItemList.Keys) {
            if (item.Equals (itemId)) {
                userItemList.Remove (itemId);
                checkDeletedItemOnSkin (itemId);
                break;
            }
        }

        PrefsUtility.SaveDict(prefsKey, userItemList);
    }

    public static void checkDeletedItemOnSkin(string itemId){
        Debug.Log ("UserItemList.checkDeletedItemOnSkin");
        if (ManagerList.UserManager.CurrentSkin == itemId) {
            Debug.Log ("UserItemList.checkDeletedItemOnSkin.CurrentSkin==itemId");
            ManagerList.ItemManager.SetHitomiSkin(itemId,false);
        } else if (ManagerList.UserManager.CurrentItemList.Contains(itemId)) {
            Debug.Log ("UserItemList.checkDeletedItemOnSkin.ContainsItem");
            ManagerList.ItemManager.SetHitomiItem(itemId, false,true);
        }
        ManagerList.ItemManager.SaveCurrent ();
    }

    /// <summary>
    /// Returns the live dictionary, not a copy: edits by the caller change the held counts but are
    /// not saved until the next save call.
    /// </summary>
    public static Dictionary<string, int> GetItemListDic()
    {
        return userItemList;
    }

    /// <summary>
    /// デバッグ用
    /// 全アイテムをユーザーのものとして追加する
    /// </summary>
    public static void AddAllItem()
    {
        List<string> itemList = ManagerList.DataLoader.GetItemIdList();
        foreach (string itemName in itemList)
        {
            AddUserItem(itemName, 1);
        }
    }

    /// <summary>
    /// 全アイテムを削除する
    /// </summary>
    public static void DeleteAllItem()
    {
        userItemList.Clear();
		// Clears both memory and the stored key, so a later LoadUserItemList returns an empty
		// dictionary.
		PlayerPrefs.DeleteKey (prefsKey);
    }

	/// <summary>
	/// Reconciles local counts with server entries that carry item_id and count. For example, local
	/// {a:2, b:1} against server [a:3, c:1] sets a to 3, adds c and removes b, and returns
	/// "a:wrong_item_count/c:only_on_server/b:only_on_app/". An empty result means the two matched.
	/// </summary>
	public static string CheckAcquiredItems(IList items){
		string AnyError = string.Empty;

		//ローカルでとったアイテム一覧
		List<string> UserItemList = new List<string> ( GetItemListDic ().Keys );
		//サーバーからとったアイテム一覧(acquiredCheckで持ってくる)
		List<string> ServerItemList=new List<string>();

		//出力パラメータ
		string itemId;
		int itemCount;
		string SumarizeString;

		if (items != null) {
			foreach (IDictionary item in items) {
				itemId = item ["item_id"].ToString ();
				itemCount=int.Parse(item ["count"].ToString ());

				ServerItemList.Add (itemId);

				if (UserItemList.IndexOf (itemId) < 0) {
					AddUserItem (itemId,itemCount);
					SumarizeString = AnyError;
					AnyError = SumarizeString + itemId + ":" + UserManager.ONLY_ON_SERVER+"/";
				} else{
					if(userItemList[itemId]!=itemCount){
						userItemList[itemId]=itemCount;
						SumarizeString = AnyError;
						AnyError = SumarizeString + itemId + ":" + UserManager.WRONG_ITEM_COUNT+"/";
					}
				}
			}
		}
		// A null items list leaves ServerItemList empty, so every local item is removed here.
		foreach (string userItem in UserItemList) {
			if (!ServerItemList.Contains (userItem)) {
				DeleteUserItemFromKeyList (userItem);
				SumarizeString = AnyError;
				AnyError = SumarizeString + userItem + ":" + UserManager.ONLY_ON_APP+"/";
			}
		}
		PrefsUtility.SaveDict (prefsKey, userItemList);
		return AnyError;
	}
}
