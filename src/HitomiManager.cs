/*
 * Holds Hitomi's current mood as one of four int constants, registers itself in ManagerList on
 * Awake and resets to Standby on Start; StateName gives each constant's label by index.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitomiManager : MonoBehaviour {

	public const int Standby = 0;
	public const int Hungry = 1;
	public const int Sleepy = 2;
	public const int Frustration = 3;

	static bool IsExist = false; 

	public static string[] StateName = {
		"Stand-by", 
		"Hungry", 
		"Sleepy", 
		"Frustration"
	};

	public int HitomiState {get; private set;}

	public void SetState(int state){
		HitomiState = state;
	}

	void Awake(){
		ManagerList.HitomiManager = this;
	}

	// Use this for initialization
	void Start () {
		SetState (Standby);
	}

	// Update is called once per frame
	void Update () {
		
	}
}
