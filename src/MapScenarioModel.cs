/*
 * Holds a parsed map scenario, made of a name, the name of the first list scenario and a table of
 * named list scenarios, and builds it from text. ParseDataFromServer reads a JSON record, splits
 * its content into lines and hands them to ParseListType. ParseListType walks the lines once: text
 * lines collect in a buffer, and each "<Tag>value" line first files the buffer according to the
 * previous tag and then opens a new section for the current tag. Quiz and group sections are
 * expanded into plain scenarios, and each collected line list is finally parsed by
 * ListScenarioModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MapScenarioModel
{
    public MapScenarioModel(string name, string initialScenarioName, Dictionary<string, ListScenarioModel> scenario)
    {
        Name = name;
        InitialScenarioName = initialScenarioName;
        Scenario = scenario;
    }

    public string Name{
        private set;get;
    }

    public string InitialScenarioName {
        private set;get;
    }

    public Dictionary<string, ListScenarioModel> Scenario{
        private set;get;
    }

    public static MapScenarioModel ParseListType(string mapName, string[] ar)
    {

        // Used when no InitialScenarioName tag appears.
        string initialScenarioName = "First";
        Dictionary<string, List<string>> scenario_dic = new Dictionary<string, List<string>>();
        // Key for buffered lines when no Scenario, A or Member tag has named a section yet.
        string currentScenarioName = "Unexpected";
        // Buffer of text lines for the open section; it is swapped for a new list whenever its
        // lines are filed.
        List<string> ls_scenario = new List<string>();

        Dictionary<string, List<string>> groupScenario_dic = new Dictionary<string, List<string>>();

        string groupName = null;

        const string TAG_SCENARIO = "Scenario";
        // Holds the previous tag, which decides where the buffer goes when the next tag line
        // arrives.
        string tag = string.Empty;
        QuizStruct qstruct = null;

        GroupStructForParse gStruct = null;

        foreach (string line in ar)
        {
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }
            if (line.StartsWith("<"))
            {
                // "<Scenario>Intro" splits into "" and "Scenario>Intro". Malformed lines are only
                // logged, and index 1 is still used; a tag with no '>' is skipped.
                string[] tagAndContent = line.Split("<".ToCharArray());
                if (tagAndContent.Length != 2)
                {
                    Debug.LogWarning("Illegal ListScenario grammer ... [" + line + "]");
                }

                // "Scenario>Intro" splits into tag "Scenario" and value "Intro", and "<EndQuiz>"
                // gives an empty value. A value holding a further '>' is cut at it.
                string[] tagAndValue = tagAndContent[1].Split(">".ToCharArray());
                if (tagAndValue.Length != 2)
                {
                    Debug.LogWarning("Illegal ListScenario grammer ... [" + line + "]");
                    if (tagAndValue.Length < 2)
                    {
                        continue;
                    }
                }

                string currentTag = tagAndValue[0];
                string value = tagAndValue[1];
                Debug.Log("tag: [" + currentTag + "], content: [" + value + "]");

                // First close the section opened by the previous tag. Tags with no case here, such
                // as Quiz, Group or the empty tag before the first tag line, file nothing. Their
                // text lines stay in the buffer and join the next section, so lines before the
                // first tag become part of it.
                switch (tag)
                {
                    case TAG_SCENARIO:
                        // An empty section is not stored, so a Scenario tag with no lines creates
                        // no entry.
                        if (ls_scenario.Count > 0)
                        {
                            scenario_dic[currentScenarioName] = ls_scenario;
                            ls_scenario = new List<string>();
                        }
                        break;
                    case "Q":
                        // Q, A and Default sections are filed only inside a quiz; outside one
                        // their lines stay buffered.
                        if (qstruct != null)
                        {
                            qstruct.QScenario = ls_scenario;
                            ls_scenario = new List<string>();
                        }
                        break;
                    case "A":
                        if (qstruct != null)
                        {
                            qstruct.AddAnswer(currentScenarioName, ls_scenario);
                            ls_scenario = new List<string>();
                        }
                        break;
                    case "Default":
                        if (qstruct != null)
                        {
                            qstruct.DefaultScenario = ls_scenario;
                            ls_scenario = new List<string>();
                        }
                        break;
                    case "Member":
                        if (gStruct == null)
                        {
                            Debug.LogWarning("Invalid State ... gStruct == null");
                        }
                        else
                        {
                            gStruct.AddMember(currentScenarioName, ls_scenario);
                            ls_scenario = new List<string>();
                        }                        
                        break;
                    default:
                        break;
                }

                // Then open the section for the current tag.
                switch (currentTag)
                {
                    case TAG_SCENARIO:
                        Debug.Log("ScenarioName: " + value);
                        currentScenarioName = value;
                        // A duplicate name is only logged; the later section overwrites the
                        // earlier one when it is filed.
                        if (scenario_dic.ContainsKey(currentScenarioName))
                        {
                            Debug.LogWarning("Scenario Name [" + currentScenarioName + "] is Duplicated");
                        }
                        if (groupName != null)
                        {
                            // The name is also noted under the open group.
                            groupScenario_dic[groupName].Add(currentScenarioName);
                        }
                        break;
                    case "InitialScenarioName":
                        Debug.Log("InitialScenarioName: " + value);
                        initialScenarioName = value;
                        break;
                    case "Group":
                        groupName = value;
                        groupScenario_dic[groupName] = new List<string>();
                        gStruct = new GroupStructForParse(groupName);
                        break;
                    case "EndGroup":
                        if (groupName == null)
                        {
                            Debug.LogWarning("Cannot find group tag");
                        }
                        else
                        {
                            // The closing step above already filed the last Member, so the group
                            // is complete here. Add throws ArgumentException when a generated name
                            // already exists.
                            Dictionary<string, List<string>> rnd_dic = gStruct.Parse();
                            foreach (KeyValuePair<string, List<string>> rnd in rnd_dic)
                            {
                                scenario_dic.Add(rnd.Key, rnd.Value);
                            }
                            Debug.Log("Group: " + groupName);
                            groupName = null;
                        }
                        break;
                    case "Quiz":
                        // Quiz makes a choice quiz and QuizText an input quiz; either one replaces
                        // any quiz still open.
                        qstruct = new QuizStruct(QuizStruct.QuizType.Choice);
                        qstruct.Name = value;
                        Debug.Log("Quiz: " + value);
                        break;
                    case "QuizText":
                        qstruct = new QuizStruct(QuizStruct.QuizType.Input);
                        qstruct.Name = value;
                        Debug.Log("Quiz: " + value);
                        break;
                    case "Q":
                        break;
                    case "A":
                        // An A value names the answer, possibly several separated by commas, and a
                        // Member value names the group member.
                        currentScenarioName = value;
                        break;
                    case "Default":
                        break;
                    case "Member":
                        currentScenarioName = value;
                        break;
                    case "EndQuiz":
                        if (qstruct == null)
                        {
                            Debug.LogWarning("qstruct == null");
                        }
                        else
                        {
                            // The closing step above already filed the last answer or default, so
                            // the quiz is whole here. Its entries overwrite same-named scenarios.
                            Dictionary<string, List<string>> dic = qstruct.ParseScenario();
                            foreach (KeyValuePair<string, List<string>> pnq in dic)
                            {
                                scenario_dic[pnq.Key] = pnq.Value;
                            }
                            Debug.Log("EndQuiz: " + qstruct.Name);
                            qstruct = null;
                        }
                        break;
                    default:
                        Debug.LogWarning("Illegal tag name [" + currentTag + "]");
                        break;
                }
                tag = currentTag;
            }
            else
            {
                // is text

                ls_scenario.Add(line);
            }
        }
        // The last answer of a quiz with no EndQuiz goes to its quiz.
        if (qstruct != null && tag == "A")
        {
            qstruct.AddAnswer(currentScenarioName, ls_scenario);
            ls_scenario = new List<string>();
        }
        // Text left after the last tag, such as a final Scenario section, is stored under the
        // current name.
        if (ls_scenario.Count > 0)
        {
            scenario_dic[currentScenarioName] = ls_scenario;
            ls_scenario = null;
        }
        // A quiz that never reached EndQuiz is still expanded, so its scenarios are kept.
        if (qstruct != null)
        {
            Debug.LogWarning("qstruct is not finished");
            Dictionary<string, List<string>> dic = qstruct.ParseScenario();
            foreach (KeyValuePair<string, List<string>> pnq in dic)
            {
                scenario_dic[pnq.Key] = pnq.Value;
            }
            Debug.Log("EndQuiz: " + qstruct.Name);
            qstruct = null;
        }




        Dictionary<string, ListScenarioModel> scenario = new Dictionary<string, ListScenarioModel>();
        foreach (KeyValuePair<string, List<string>> pair in scenario_dic)
        {
            // Each raw list becomes a ListScenarioModel. One that fails to parse is left out with
            // a warning, so the map can lack names that later lookups expect.
            ListScenarioModel lsc = ListScenarioModel.Parse(pair.Key, pair.Value.ToArray());
            if (lsc == null)
            {
                Debug.LogWarning("Failed to load ListScenario ...  [" + pair + "]");
                continue;
            }
            Debug.Log(lsc.ToText());
            scenario[pair.Key] = lsc;
        }


        MapScenarioModel ms = new MapScenarioModel(mapName, initialScenarioName, scenario);

        return ms;
    }

    /// <summary>
    /// Expects the keys "skill_name" and "content"; "skill_type" may be left out. A missing key
    /// throws KeyNotFoundException, which is not caught here.
    /// </summary>
    public static MapScenarioModel ParseDataFromServer(string jsonstring)
    {
        Debug.Log("ParseDataFromServer: {"+  jsonstring + "}");

        Dictionary<string, object> json_dic = JsonUtil.ToDictionary(jsonstring);

        if (json_dic == null)
        {
            Debug.LogWarning("Failed to load Json");
            return null;
        }

        // A JSON null for skill_name casts to a null string and returns null below.
        string skillName = (string)json_dic["skill_name"];

        if (skillName == null)
        {
            Debug.LogWarning("Skill[" + skillName + "] does not registered on server");
            return null;
        }

        string skillType = json_dic.ContainsKey("skill_type") ? (string)json_dic["skill_type"] : null;
        string skillContent = (string)json_dic["content"];

        try{

            // Splitting on both characters leaves an empty entry between lines ending in CR LF,
            // and ParseListType skips empty entries.
            char[] delimiters = new char[] { '\n', '\r' };
            string[] lines = skillContent.Split(delimiters);

            return ParseListType(skillName, lines);

        }catch(System.NullReferenceException e){
            // A null content field, for example, ends up here; the record is logged and null is
            // returned.
            Debug.LogWarning(e.StackTrace);
            Debug.LogWarning("UnexpectedState ... {" + json_dic.ToString()  + "}");
            foreach(KeyValuePair<string, object> item in json_dic)
            {
                Debug.LogWarning(item.Key + " -> " + (string)item.Value );
            }
        }

        return null;
    }

}
