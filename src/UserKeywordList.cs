/*
 * Keeps user-set keyword-to-reply pairs in a static dictionary saved under "keywordlist", plus a
 * keyword limit stored under "keywordlimit".
 */
using System.Collections.Generic;
using UnityEngine;

public static class UserKeywordList {

    private static Dictionary<string, string> UserKeywordSet = new Dictionary<string, string>();

    const string keyName = "keywordlist";
    const string limitKeyName = "keywordlimit";

    public static void LoadKeywordDictionary() {
        UserKeywordSet = PrefsUtility.LoadDict<string, string>(keyName);
    }

    public static void SetKeywordSet(string key, string value) {
        Debug.Log("word \"" + key + ":" + value + "\" set" );
        // Dictionary.Add throws on an existing keyword, so a duplicate is neither replaced nor
        // saved.
        UserKeywordSet.Add(key, value);
        PrefsUtility.SaveDict(keyName, UserKeywordSet);
    }

    public static Dictionary<string, string> GetKeywordSet() {
        return UserKeywordSet;
    }

    /// <summary>
    /// ユーザーの発話に、設定しているキーワードがあるかをチェック
    /// ついでにデータも返す
    /// </summary>
    public static bool CheckUserKeyword(string utterance) {
        // Only an exact, case-sensitive match of the whole utterance counts; its reply is handed
        // to RalvaliaGateway.SetReply.
        foreach (string key in UserKeywordSet.Keys) {
            if (utterance.Equals(key)) {
                ManagerList.RalvaliaGateway.SetReply(UserKeywordSet[key]);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    ///　自分が今まで登録したキーワードの数を返す
    /// </summary>
    public static int GetKeywordCount() {
        return UserKeywordSet.Count;
    }

    public static int GetKeywordLimit() {
        // Defaults to 5 when never set; the limit is only stored here, and SetKeywordSet does not
        // check it.
        return PlayerPrefs.GetInt(limitKeyName,5);
    }

    public static void SetKeywordLimit(int limit) {
        PlayerPrefs.SetInt(limitKeyName, limit);
    }

    public static void ExtendKeywordLimit() {
        // Adds 5 to the current limit, so the first extension on a fresh install gives 10.
        int n=PlayerPrefs.GetInt(limitKeyName,5);
        PlayerPrefs.SetInt(limitKeyName, (n + 5));
    }

    public static void DebugDic(){
        foreach(string key in UserKeywordSet.Keys){
            Debug.Log (key);
            Debug.Log (UserKeywordSet [key]);
        }
    }
}
