/*
 * Reads a JSON array of objects and returns each object's "skill_name" string in order, or an
 * empty list when the data does not parse as an array.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapScenarioList
{
    public static List<string> Parse(string data)
    {
        if (data == null)
        {
            Debug.LogWarning("data is null");
        }
        System.Collections.IList ja = JsonUtil.ToIList(data);
        List<string> ls = new List<string>();
        if (ja == null)
        {
            Debug.LogWarning("Failed to parse MapScenarioList[" + data + "]");
            return ls;
        }
        for (int i = 0; i < ja.Count; i++)
        {
            // Each element must be an object holding "skill_name"; otherwise the lookup throws.
            Dictionary<string,object> dicItem = ja[i] as Dictionary<string, object>;
            string skillName = (string)dicItem["skill_name"];

            ls.Add(skillName);
        }
        return ls;
    }
}
