/*
 * Collects one quiz while a map scenario text is parsed: its question lines, named answer sections
 * and an optional default. ParseScenario turns it into plain scenarios. The question scenario gets
 * a choice or input command that maps each answer to its own scenario, which ends in an exit
 * command.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuizStruct
{
    public QuizType Type;

    public Dictionary<string, List<string>> dc_AScenario = new Dictionary<string, List<string>>();

    public QuizStruct (QuizType type)
    {
        Type = type;
    }

    public string Name{get;set;}

    public List<string> QScenario{get;set;}

    public List<string> DefaultScenario{get;set;}

    public void AddAnswer(string aName, List<string> ls_AScenario)
    {
        try
        {
            // A repeated answer name is logged, and the first section is kept.
            dc_AScenario.Add(aName, ls_AScenario);
        }
        catch (System.ArgumentException)
        {
            Debug.LogWarning("ArgumentException : [" + aName + "]");
            foreach (string s in ls_AScenario)
            {
                Debug.LogWarning(s);
            }
        }
    }

    public Dictionary<string, List<string>> ParseScenario()
    {
        Dictionary<string, List<string>> ls_scriptQuiz = new Dictionary<string, List<string>>();
        List<string> ls_quizAnswer = new List<string>();


        string qScenario = string.Empty;

        switch (Type)
        {
            case QuizType.Choice:
                qScenario = "- - -0 /b-choices ";
                break;
            case QuizType.Input:
                qScenario = "- - -0 /b-input ";
                break;
            default:
                Debug.LogError("IllegalQuizType: " + Type);
                break;
        }

        foreach(KeyValuePair<string, List<string>> pair in dc_AScenario)
        {

            // A key such as "yes,ok" gives two answers, "<quiz>-A-yes" and "<quiz>-A-ok", which
            // share one line list.
            string[]  ar_answer = pair.Key.Split(',');

            ls_quizAnswer.AddRange(ar_answer.ToArray());

            foreach(string str in ar_answer)
            {
                string aName = Name + "-A-" + str;                
                pair.Value.Add("- - -0 /exit");
                ls_scriptQuiz[aName] = pair.Value;
            }

        }

        // Ordering by fresh GUIDs shuffles the answers, so the choice order differs on each parse.
        var shuffled = ls_quizAnswer.ToArray().OrderBy(i => System.Guid.NewGuid());

        foreach (string i in shuffled.ToArray())
        {
            string aName = Name + "-A-" + i;
            // With quiz Q1 this builds "/b-choices ok:Q1-A-ok,yes:Q1-A-yes,", trailing comma
            // included.
            qScenario += i + ":" + aName + ",";
        }

        // QScenario stays null until a Q section is filed, so a quiz with no Q section throws
        // here.
        QScenario.Add(qScenario);

        if (DefaultScenario != null)
        {
            string defName = Name + "-Default";
            QScenario.Add("- - -0 /next-scenario " + defName);
            ls_scriptQuiz[defName] = DefaultScenario;
        }

        ls_scriptQuiz[Name] = QScenario;

        return ls_scriptQuiz;


    }




    public enum QuizType
    {
        Choice,
        Input,
    }
}
