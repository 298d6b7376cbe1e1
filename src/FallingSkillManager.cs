/*
 * Spawns falling skill balls on the canvas named FrontCanvas and carries out the skill a ball
 * stands for. Update makes one random draw per second of game time, and generateSkillBall maps the
 * drawn number to a built-in skill, the diamond, or a falling skill listed by
 * LocalScenarioManager, then clones the matching prefab above the screen. Awake registers this
 * component in ManagerList, and Start caches the scenario and diamond managers that the spawn and
 * invoke paths use. InvokeSkill plays built-in effects through ManagerList managers, while
 * InvokeLocalScenarioSkill runs a scenario and then clears the balls.
 */
using UnityEngine;


public class FallingSkillManager : MonoBehaviour {

	public GameObject SkillBall;

	public GameObject DiamondBall;

	private GameObject canvas;

	private LocalScenarioManager scenarioSkill;

	private DiamondManager diamond; 

	void Awake()
	{
		ManagerList.FallingSkillManager = this;
		this.canvas = GameObject.Find ("FrontCanvas");
	}


	void Start () {
		Debug.Log (this.SkillBall.name);
		this.scenarioSkill = LocalScenarioManager.GetInstance ();
		diamond = DiamondManager.Instance;
	}

	public void DropDiamond(){
		generateSkillBall (SkillList.Diamond);
	}
	
	private float drawTime = 0f;

	// Update is called once per frame
	void Update ()
	{
		// A random draw once a second of game time.
		drawTime += Time.deltaTime;
		if (drawTime >= 1f) {
			// Subtracting one second instead of resetting keeps the leftover time, so a frame that
			// brings the total to 1.3 leaves 0.3 toward the next draw.
			drawTime -= 1f;
			generateSkillBall ();
		}
	}

	void OnDestroy(){
		// Resets the static ball counter so it does not carry over once this manager is gone.
		SkillBallScript.BallCount = 0;
	}


	/// <summary>
	/// The default of -2 means draw at random; any other value picks the ball directly, as
	/// DropDiamond does.
	/// </summary>
	private void generateSkillBall(int skillType = -2)
	{
		if (skillType == -2) {
			skillType = UnityEngine.Random.Range (0, 300);
			// Only draws below the combined count of built-in names and scenario falling skills
			// spawn a ball; with, say, 7 names and 3 scenario skills, 10 of the 300 values spawn
			// and the rest return with nothing.
			if (skillType >= SkillList.SkillName.Length +  this.scenarioSkill.GetSkillList (LocalScenarioManager.SkillType.FalingSkill).Length) {
				return;
			}
		}
		
		GameObject skillBallObj;
		if (skillType == SkillList.Diamond) {
			skillBallObj = Object.Instantiate (this.DiamondBall);
			skillBallObj.GetComponent<SkillBallScript> ().Initialize (skillType);
		} else if (skillType >= SkillList.SkillName.Length) {
			// Values past the built-in names index the scenario list: with 7 names, a draw of 8
			// gives specialId 1.
			int specialId = skillType - SkillList.SkillName.Length;
			skillBallObj = Object.Instantiate (this.SkillBall);
			skillBallObj.GetComponent<SkillBallScript> ().Initialize (this.scenarioSkill.GetSkillList (LocalScenarioManager.SkillType.FalingSkill)[specialId]);
		} else {
			skillBallObj = Object.Instantiate (this.SkillBall);
			skillBallObj.GetComponent<SkillBallScript>().Initialize (skillType);
		}
		skillBallObj.transform.SetParent (this.canvas.transform);
		// A value in -100..100 is pushed 50 further from zero, so balls start in -150..-50 or
		// 50..150 and never at the centre; Random.value 0.8 gives 60, then 110.
		float positionX = UnityEngine.Random.value * 200 - 100;
		if(positionX>0){
			positionX+=50;
		}else{
			positionX-=50;
		}
		skillBallObj.transform.localPosition = new Vector3 (positionX, 300, 0);
		skillBallObj.transform.localScale = new Vector3 (1, 1, 1);
		// Every ball, diamond included, takes the SkillBall prefab's name, and destroyAllBall
		// matches children by the name "SkillBall".
		skillBallObj.name = this.SkillBall.name;
	}

	private void destroyAllBall()
	{
		foreach (Transform child in this.canvas.transform) 
		{
			if (child.name.Equals ("SkillBall")) 
			{
				Object.Destroy (child.gameObject);
			}
		}
        SkillBallScript.BallCount = 0;
	}

	public void InvokeSkill(int skillType)
	{
        switch (skillType)
        {
			case SkillList.Diamond:
				this.diamond.Increment (1, DiamondManager.FreeCoin, true, true);
				ManagerList.UIManager.PlayDiamondAnimation();
				SoundEffectManager.Instance.Play(SoundEffectManager.Instance.clipGachaGetRare);
				break;
            case SkillList.Say:
                break;
            case SkillList.HighVoice:
                ManagerList.BehaviorManager.Say("きええええええええええええええええええええええええええええ", "HighVoice");
                break;
            case SkillList.LowVoice:
                ManagerList.BehaviorManager.Say("うおおおおおおおおおおおおおおおおおおおおおおおおお", "LowVoice");
                break;
            case SkillList.FastVoice:
                ManagerList.BehaviorManager.Say("生麦生米生卵生麦生米生卵生麦生米生卵", "FastVoice");
                break;
            case SkillList.Food:
                ManagerList.BehaviorManager.Eat();
                break;
            case SkillList.Joke:
                ManagerList.BehaviorManager.PlayGestureAndVoice(null, "一発ギャグやりまーす！");
                ManagerList.BehaviorManager.PlayGestureAndVoice("inochi", "いのち！！");
                break;
            default:
                break;
        }
       	
	}

	public void InvokeLocalScenarioSkill(string scenarioName)
	{
		this.scenarioSkill.Execute (scenarioName, false, true);			
		// The scenario starts first, then every ball on the canvas is removed and the ball counter
		// is zeroed.
		this.destroyAllBall ();
	}
}
