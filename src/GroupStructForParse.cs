/*
 * Collects the member scenarios of one group while a map scenario text is parsed, then turns them
 * into scenario entries. Parse renames each member to "Group-<group>-<member>". It adds
 * "Random-All-<group>", which jumps to every member in the order DictionaryUtil.ElementsAtRandom
 * yields, and "Random-Repeat-<group>", which runs that list and then itself again.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupStructForParse
{
    public GroupStructForParse (string name)
    {
        Name = name;
        scenarios = new Dictionary<string, List<string>>();
    }
    public string Name {get;set;}

    public Dictionary<string, List<string>> scenarios {get;set;}

    public Dictionary<string, List<string>> Parse()
    {
        Dictionary<string, List<string>> res_dic = new Dictionary<string, List<string>>();

        List<string> random_ls_string = new List<string>();
        foreach (KeyValuePair<string, List<string>> kvp in DictionaryUtil.ElementsAtRandom<string, List<string>>(scenarios))
        {
            string name = "Group-" + Name + "-" + kvp.Key;
            res_dic[name] = kvp.Value;
            random_ls_string.Add("- - -0 /next-scenario " + name);
        }

        res_dic["Random-All-" + Name] = random_ls_string;

        res_dic["Random-Repeat-" + Name] = new List<string>(new string[]{
            "- - -0 /next-scenario Random-All-" + Name,
            "- - -0 /next-scenario Random-Repeat-" + Name,
        });

        return res_dic;
    }

    public void AddMember(string name, List<string> ls_Scenario)
    {
        // A repeated member name replaces the earlier lines.
        scenarios[name] = ls_Scenario;
    }
}
