/*
 * Shows and saves Hitomi's growth. The level is a float in PlayerPrefs: its whole part is the
 * displayed level and its fraction fills the meter, which Update redraws every frame. RaiseLevel
 * plays an animation when the whole part changes, drops diamonds at multiples of five and reports
 * the new level. Age cycles through three stages, and RaiseAge passes the new age to ItemManager
 * after a two-second flashback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {
	public Text LevelText;
	public Text AgeText;
	public Image LevelMeter;

	Animation levelAnimation;

	public static int Baby = 0;
	public static int Juniour = 1;
	public static int High = 2;
	const int JuniourLevelThr = 10;
	const int HightLevelThr = 60;
	List<string> ageText = new List<string>{ "幼年体", "成長体", "成熟体"};

	/// <summary>
	/// Loaded from the saved age in Start, so the first RaiseAge goes on from it.
	/// </summary>
	int age = High;
	string ageKey = "age";

	void Awake () {
		ManagerList.LevelManager = this;
		// Awake looks these objects up by fixed scene names and overwrites whatever the inspector
		// assigned.
		LevelText = GameObject.Find ("progress").GetComponent<Text> ();
		AgeText = GameObject.Find ("ageText").GetComponent<Text> ();
		LevelMeter = GameObject.Find ("meter").GetComponent<Image> ();
		levelAnimation = GameObject.Find ("stage").GetComponent<Animation> ();
	}

	// Use this for initialization
	void Start () {
		age = getAge ();
		ManagerList.ItemManager.SetHitomiAge (age);
	}
	
	// Update is called once per frame
	void Update () {
		ShowLevel ();
	}

	public void RaiseLevel(float raisedLevel){
		float prevLevel = GetLevel();
		float nextLevel = prevLevel + raisedLevel;

		// Example: 9.8 + 0.4 = 10.2, so the floors differ; 10 is a multiple of 5, so a diamond
		// drops and level 10 is sent.
		if (Mathf.Floor (nextLevel) != Mathf.Floor (prevLevel)) {
			levelAnimation.Play ();
			if(Mathf.Floor(nextLevel) % 5 == 0){
				ManagerList.FallingSkillManager.DropDiamond ();
			}
			ManagerList.RalvaliaGateway.SendLevel ((int)nextLevel);
		}

		SetLevel(prevLevel + raisedLevel);
	}

	public float GetLevel(){
		return PlayerPrefs.GetFloat ("level", 5f);
	}

	public void SetLevel(float level){
		PlayerPrefs.SetFloat ("level", level);
	}

	public IEnumerator RaiseAge(){
		age++;
		// After High the age wraps back to Baby.
		if (age > High)
			age = Baby;
		StartCoroutine(ManagerList.UIManager.StartFlashBack());
		yield return new WaitForSeconds (2);
		 ManagerList.ItemManager.SetHitomiAge (age);
		 AgeText.text = ageText [age];
	}

	int getAge(){
		return PlayerPrefs.GetInt (ageKey, Juniour);
	}

	public void SetAge(int age){
		// Only the saved value changes here; the age field keeps its value until the next Start
		// reads it.
		PlayerPrefs.SetInt (ageKey, age);
	}
		
	public void ShowLevel(){
		ShowLevelMeter (GetLevel ());
	}

	public void ShowLevelMeter(float _level){

		float roundLv = Mathf.Floor (_level);
		// Example: level 12.35 shows "12" with the meter filled to 0.35.
		float restLv = _level - roundLv;

		LevelText.text = roundLv.ToString();
		LevelMeter.fillAmount = restLv;
	}
}
