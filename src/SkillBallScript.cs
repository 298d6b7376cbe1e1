using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ball that FallingSkillManager drops on the front canvas. It carries a skill: a built-in one
/// by number (-1 is a diamond) or a scenario skill by name. Tapping it invokes the skill.
/// </summary>
public class SkillBallScript : MonoBehaviour {

	/// <summary>
	/// Balls dropped and not yet tapped; FallingSkillManager resets it when it clears them.
	/// </summary>
	public static int BallCount = 0;

	private const float fallSpeed = 100f;
	private const float groundY = -250f;

	private bool initialized = false;
	private int skillType;
	private string skillName;

	public void Initialize (int skillType) {
		this.skillType = skillType;
		setUp ();
	}

	public void Initialize (string skillName) {
		this.skillName = skillName;
		setUp ();
	}

	private void setUp () {
		initialized = true;
		BallCount++;
		GetComponent<Button> ().onClick.AddListener (Tapped);
	}

	void Update () {
		if (!initialized) {
			return;
		}
		// The ball falls until it lands on the ground line and waits there to be tapped.
		Vector3 position = transform.localPosition;
		if (position.y > groundY) {
			position.y = System.Math.Max (groundY, position.y - fallSpeed * Time.deltaTime);
			transform.localPosition = position;
		}
	}

	public void Tapped () {
		if (skillName != null) {
			// A scenario skill clears every ball, this one included.
			ManagerList.FallingSkillManager.InvokeLocalScenarioSkill (skillName);
			return;
		}
		ManagerList.FallingSkillManager.InvokeSkill (skillType);
		BallCount--;
		Destroy (gameObject);
	}
}
