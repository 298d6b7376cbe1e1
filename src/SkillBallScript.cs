using UnityEngine;

/// <summary>
/// A falling ball that carries a skill. Written by the Main issue.
/// </summary>
public class SkillBallScript : MonoBehaviour {

	public static int BallCount = 0;

	public void Initialize (int skillType) { }
	public void Initialize (string skillName) { }
}
