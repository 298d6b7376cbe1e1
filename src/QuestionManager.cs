/*
 * Keeps a first-in, first-out queue of questions parsed from JSON strings: SetQuestions and
 * SetAnswers append, GetNewQuestion reads the head and OnAnsweredQuestion removes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestionManager : MonoBehaviour {
    [System.Serializable]
    public class Question {
        public string question_id = string.Empty;
        public string user_id = string.Empty;
        public string content = string.Empty;
    }

    [System.Serializable]
    class Answer {
        public string answer_id = string.Empty;
        public string user_id = string.Empty;
        public string content = string.Empty;
    }

    List<Question> questionList = new List<Question>();

    void Awake() {
        ManagerList.QuestionManager = this;
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetNewQuestion(string json) {
    }

    public void SetQuestions(List<string> jsonList) {
        foreach (string json in jsonList) {
            // JsonUtility fills the public fields by matching names; fields absent from the JSON
            // keep their empty-string defaults.
            Question q = JsonUtility.FromJson<Question>(json);
            Debug.Log(q.question_id);
            questionList.Add(q);
        }
    }

    /// <summary>
    /// Peeks without removing, so repeated calls return the same question until OnAnsweredQuestion;
    /// returns null when the queue is empty.
    /// </summary>
    public Question GetNewQuestion() {
        if (questionList.Count != 0) {
            return questionList[0];
        }
        return null;
    }

    public void OnAnsweredQuestion() {
        if (questionList.Count != 0) {
            //remove old question
            questionList.RemoveAt(0);
        }
    }

    public void SetAnswers(List<string> jsonList) {
        foreach (string json in jsonList) {
            // Each string is read as a Question and queued after any existing entries.
            Question q = JsonUtility.FromJson<Question>(json);
            questionList.Add(q);
        }
    }

}
