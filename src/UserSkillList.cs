/*
 * Keeps the player's owned skill names in a static list mirrored to player prefs under
 * user_skill_list. LoadUserSkillList replaces the list from prefs, and every add or delete writes
 * the whole list back. CheckAcquiredSkills brings the local list in line with the server's.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public static class UserSkillList {

    static List<string> userSkillList = new List<string>();

    private const string prefsKey = "user_skill_list";

    public static void LoadUserSkillList() {
        userSkillList = PrefsUtility.LoadList<string>(prefsKey);

        foreach (string s in userSkillList) {
            Debug.Log("skill : " + s);
        }
    }

    /// <summary>
    /// Saves even when the name was already present, so a duplicate call still rewrites prefs.
    /// </summary>
    public static void AddSkill(string skillName) {
        Debug.Log("added skill : " + skillName);
        if (userSkillList.Contains(skillName)) {
            Debug.Log("Warning : already have skill : " + skillName);
        } else {
            userSkillList.Add(skillName);
        }

        PrefsUtility.SaveList<string>(prefsKey, userSkillList);
    }


    public static void DeleteSkill(string skillName) {
        Debug.Log("delete skill : " + skillName);
        if (userSkillList.Contains(skillName)) {
            userSkillList.Remove(skillName);
        } else {
            Debug.Log("Warning : don't have skill : " + skillName);
        }

        PrefsUtility.SaveList<string>(prefsKey, userSkillList);
    }

    public static List<string> GetSkillList() {
        // Returns the live list, so changes made through it alter the state here without being
        // saved.
        return userSkillList;
    }

    public static bool HasSkill(string skillName) {
        if (userSkillList.Contains(skillName)) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// デバッグ用
    /// </summary>
    public static void AddAllSkill() {
        string[] skills = ManagerList.LocalScenarioManager.GetSkillList(new LocalScenarioManager.SkillType[]{
                                LocalScenarioManager.SkillType.ShortSkillRare,
                                LocalScenarioManager.SkillType.SkillRare,
        });

        foreach (string skill in skills) {
            AddSkill(skill);
        }
    }

    /// <summary>
    /// デバッグ用
    /// </summary>
    public static void DeleteAllSkill() {
        userSkillList.Clear();
        // Clears memory and removes the prefs key directly instead of saving an empty list.
        PlayerPrefs.DeleteKey(prefsKey);
    }

    /// <summary>
    /// Builds a string of name:tag/ entries. Server-only names are added locally and tagged
    /// ONLY_ON_SERVER, and local-only names are deleted and tagged ONLY_ON_APP. For example, server
    /// [A, B] with local [B, C] leaves local [B, A] and yields A tagged server-only, then C tagged
    /// app-only.
    /// </summary>
    public static string CheckAcquiredSkills(System.Collections.IList skills) {
        string mixedResult = string.Empty;
        List<string> serverSKills = new List<string>();

        if (skills != null) {
            foreach (IDictionary data in skills) {
                string skillName = data["skill_name"].ToString();

                serverSKills.Add(skillName);

                if (!userSkillList.Contains(skillName)) {
                    AddSkill(skillName);
                    mixedResult += skillName + ":" + UserManager.ONLY_ON_SERVER + "/";
                }
            }
        }

        for (int i = 0; i < userSkillList.Count; i++) {
            if (!serverSKills.Contains(userSkillList[i])) {
                mixedResult += userSkillList[i] + ":" + UserManager.ONLY_ON_APP + "/";
                DeleteSkill(userSkillList[i]);
                // DeleteSkill shifts later entries down one place, so the index steps back to
                // check the item that moved into slot i.
                i--;
            }
        }

        return mixedResult;
    }
}
