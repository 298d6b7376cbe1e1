/*
 * Poses the character in two ways: an Animator that plays named states, or direct writes to the
 * rotations and positions of body parts fetched by number from AxisMap. Direct writes remove the
 * Animator first. Update re-adds it on any frame where none exists, unless a touch or a
 * pose-easing coroutine is in progress. On frames that pass those checks, Update picks an
 * animation from the HitomiManager state and the BehaviorManager behavior, but PlayAnimation
 * starts one only while isAnimationPlaying is false. checkAnimationEnded clears that flag when the
 * Animator enters NotPlaying, ends eating and gestures in BehaviorManager, and starts a short
 * cooldown before the next idle animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationManager : MonoBehaviour {
	private Animator HitomiAnimator;
	private Dictionary<int,string> axis_map;
	/// <summary>
	/// Set by PlayAnimation and by the forced play, and cleared by checkAnimationEnded or
	/// StopAnimation; while it is true, new animations are refused and waitForAnimation keeps
	/// polling.
	/// </summary>
	private bool isAnimationPlaying = false;
	public bool IsAnimationPlaying {
		get{ return isAnimationPlaying; }
		set{ isAnimationPlaying = value; }
	}
	/// <summary>
	/// True while a moveAxisAnimation or movePartsAnimation coroutine runs. Update returns early
	/// meanwhile, so it neither plays animations nor re-adds the Animator.
	/// </summary>
	public bool IsSelfAnimationPlaying = false;

	private static bool IsHitomiExist = false;

	/// <summary>
	/// Hash of the base layer's NotPlaying state; reaching it marks the end of a played animation.
	/// </summary>
	private int NotPlayingHash;
	/// <summary>
	/// State hash from the previous checkAnimationEnded call, so that end-of-animation handling
	/// runs once on entering NotPlaying rather than on every frame spent there.
	/// </summary>
	private int PreviousStateHash;
	/// <summary>
	/// True during the 2 to 4 s cooldown started by Wait; only PlayIdleAnimation checks it.
	/// </summary>
	private bool IsWaiting = false;

	List<string> IdleAnimationList = new List<string>();
	List<string> SpeakingAnimationList = new List<string>();
	List<string> LaughingAnimationList = new List<string>();

	void Awake () {
		AxisMap.CreateDictionary ();

		ManagerList.AnimationManager = this;

		// AxisMap's dictionary has to be built first for this lookup, and the Hitomi part must
		// already carry an Animator at Awake.
		HitomiAnimator = AxisMap.GetBodyPart (AxisMap.Hitomi).GetComponent<Animator>();
		NotPlayingHash = Animator.StringToHash ("Base Layer.NotPlaying");

		InitializeAnimationList ();
	}

	void InitializeAnimationList ()
	{
		//待機・思考
		IdleAnimationList.Add ("idle_arm"); // 腕組み
		IdleAnimationList.Add ("idle_right_leg"); //右足
		IdleAnimationList.Add ("idle_head"); //頭
		IdleAnimationList.Add ("body_tilt"); //胴体
		IdleAnimationList.Add ("nene");
		IdleAnimationList.Add ("pose_cool");
		// Listing pose_cool twice gives it 2 of the 7 idle picks; likewise jump gets 2 of the 8
		// speaking picks.
		IdleAnimationList.Add ("pose_cool");

		//会話
		SpeakingAnimationList.Add ("wave_hand_start"); //右手でぴょこ
		SpeakingAnimationList.Add ("head_tilt"); //頭
		SpeakingAnimationList.Add ("ude_patapata");
		SpeakingAnimationList.Add ("body_tilt");
		SpeakingAnimationList.Add ("jump"); //ジャンプ
		SpeakingAnimationList.Add ("jump"); //ジャンプ
		SpeakingAnimationList.Add ("fufufu"); //笑う
		SpeakingAnimationList.Add ("cute_jump");
		//笑う
		LaughingAnimationList.Add ("ude_patapata");
	}

	// Use this for initialization
	void Start () {
	}

	public void Test ()
	{
		Debug.Log (AxisMap.GetBodyPart (AxisMap.Head).transform.localEulerAngles.z);
	}
	// Update is called once per frame
	void Update () {
		if (ManagerList.TouchManager.IsHitomiTouched) {
			return;
		}
		if (IsSelfAnimationPlaying) {
			Debug.Log ("is self animation playing");
			return;
		}

		// Restores the Animator after direct pose writes removed it; by this point no touch or
		// pose coroutine is running.
		if (HitomiAnimator == null) {
			AddAnimator ();
		}

		//表情
		if (BehaviorManager.IsSlipping) {
			// While slipped, the laughing animation is requested every frame, and PlayAnimation
			// ignores the request while another animation plays.
			PlayLaughingAnimation ();
		}
		if (ManagerList.SoundManager.IsSpeaking && ManagerList.BehaviorManager.isMovingWhileSpeaking) {
			PlaySpeakingAnimation ();
		}

		switch (ManagerList.HitomiManager.HitomiState) {
		case HitomiManager.Standby:
			if (ManagerList.BehaviorManager.IsGesturePlaying) {
				break;
			}
			//ビヘイビアー
			switch (ManagerList.BehaviorManager.CurrentBehavior) {
			case BehaviorManager.Nothing:
				//待機中
				if (Random.Range (0, 100) == 1) {
					// The int form of Random.Range(0, 100) returns 0 to 99, so this runs on about
					// 1 frame in 100, which is roughly every 1.7 s at 60 frames per second,
					// subject to the cooldown.
					PlayIdleAnimation ();
				}
				break;
			case BehaviorManager.Speaking:
				//会話中

				//震え
				if (ManagerList.BehaviorManager.isMovingWhileSpeaking) {
					PlaySpeakingAnimation ();
				}
				break;
			case BehaviorManager.Laughing:
				PlayLaughingAnimation ();
				break;
			case BehaviorManager.PlayingGesture:
				//遊んでイルアニメーション
				PlayLaughingAnimation ();
				break;
			case BehaviorManager.Sleeping:
				//寝る
				if (Random.Range (0, 100) == 1) {
					PlayAnimation ("sleeping"); //いびき
				}
				break;
			default:
				break;
			}
			break;
		case HitomiManager.Frustration:
			break;
		case HitomiManager.Sleepy:
			//疲労
			if (Random.Range (0, 100) == 1) {
				PlayAnimation ("sleepy"); //あくび＋むすっとした顔
			}
			break;
		default:
			break;
		}
		checkAnimationEnded ();
	}
	/// <summary>
	/// Reads layer 0's full path hash and acts only on the frame the Animator enters NotPlaying. On
	/// that frame it finishes eating by hiding the snack, resetting the behavior and sending food
	/// data through RalvaliaGateway. It also ends any gesture, clears isAnimationPlaying and starts
	/// the idle cooldown. Every state played here therefore needs a transition back to NotPlaying,
	/// or the flag stays set.
	/// </summary>
	void checkAnimationEnded ()
	{
		var nowStateHash = HitomiAnimator.GetCurrentAnimatorStateInfo (0).fullPathHash;
		if (nowStateHash == NotPlayingHash) {
			if (nowStateHash != PreviousStateHash) {
				if (ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Eating) {
					ManagerList.BehaviorManager.IsBehaviorRunning = false;
					ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Nothing;

					ManagerList.ItemManager.SetPotechi (false);
					//さやに通知
					ManagerList.RalvaliaGateway.SendGameDataFood (1);
				}

				if (ManagerList.BehaviorManager.IsGesturePlaying) {
					ManagerList.BehaviorManager.IsGesturePlaying = false;
					ManagerList.BehaviorManager.IsBehaviorRunning = false;

					ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Nothing;
				}
				StartCoroutine (Wait ());
				isAnimationPlaying = false;
			}
		}
		PreviousStateHash = nowStateHash;
	}

	/// <summary>
	/// Picks a body part number from 1 to 10 and a z angle from Perlin noise sampled at a random
	/// point, then eases to that angle over 10 to 100 steps. PerlinNoise gives roughly 0 to 1, so a
	/// sample of 0.6 becomes 0.6 * 90 - 45 = 9 degrees.
	/// </summary>
	void playRandomAnimation ()
	{
		if (HitomiAnimator != null) {
			RemoveAnimator ();
		}
		float ox = Random.value * 100f;
		float oy = Random.value * 100f;
		int rotateAxis = Random.Range (1, 11);
		// パーリンノイズ
		float val = Mathf.PerlinNoise (ox, oy);
		// プラスマイナスの値にする
		Debug.Log (val);
		val = val * 90f- 45f;

		// The upper arms only accept bends in one direction each, so rolls the other way are
		// dropped.
		if (rotateAxis == AxisMap.RightUpperArm && val > 0) {
			return;
		}
		if (rotateAxis == AxisMap.LeftUpperArm && val < 0) {
			return;
		}

		int step = Random.Range (10, 101);
		StartCoroutine (moveAxisAnimation (rotateAxis, 0, 0, val, step));
	}

	void PlayIdleAnimation ()
	{
		if (isAnimationPlaying){
			return; 		
		}

		if (IsWaiting) {
			return;
		}

		PlayAnimation (IdleAnimationList [Random.Range(0, IdleAnimationList.Count)]);
	}

	/// <summary>
	/// Holds IsWaiting for a random 2 to 4 s after an animation ends, and PlayIdleAnimation
	/// declines during that time.
	/// </summary>
	IEnumerator Wait ()
	{
		IsWaiting = true;
		var ran = Random.Range (2f, 4f);
		yield return new WaitForSeconds (ran);
		IsWaiting = false;
	}

	void PlaySpeakingAnimation ()
	{
		if (isAnimationPlaying) {
			return;
		}

		string animName = SpeakingAnimationList [Random.Range (0, SpeakingAnimationList.Count)];
		// While KeywordSetting is active, any pick containing jump, cute_jump included, is
		// replaced with ude_patapata.
		if (KeywordSetting.IsActive && animName.Contains ("jump")) {
			animName = "ude_patapata";
		}
		PlayAnimation (animName);
	}

	public void PlayLaughingAnimation ()
	{
		if (isAnimationPlaying) {
			return;
		}

		PlayAnimation ("ude_patapata");
	}

	/// <summary>
	/// Polls every 0.1 s until the current animation ends, then runs the action once. If nothing is
	/// playing, the action runs immediately inside StartCoroutine.
	/// </summary>
	IEnumerator waitForAnimation (System.Action action)
	{
		while (isAnimationPlaying) {
			Debug.Log ("waiting for animation");
			yield return new WaitForSeconds (0.1f);
		}

		action.Invoke ();
	}

	/// <summary>
	/// Waits for the current animation to end, then switches the behavior to Eating, shows the
	/// snack and plays the start state. checkAnimationEnded reverses these once the Animator
	/// returns to NotPlaying.
	/// </summary>
	public void StartEatingAnimation ()
	{
		StartCoroutine (waitForAnimation (() => {
			ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Eating;
			ManagerList.ItemManager.SetPotechi (true);
			//さやに通知しない
			PlayAnimation ("eat_potato_start");

			//効果音
			var inst = SoundEffectManager.Instance;
			inst.Play (inst.clipPoteti);
		}));
	}

	/// <summary>
	/// Removes the Animator and writes either the lying pose, starting from a full reset, or the
	/// zeroed pose, then adds a fresh Animator. The off branch zeroes the same parts as
	/// InitializeAxes except Neck.
	/// </summary>
	public void Sleep (bool isOn, bool flash)
	{
		//ポップアップ
		if (flash) {
			ManagerList.PopupManager.Flash();
		}
	
		RemoveAnimator ();
		if (isOn) {
			InitializeAxes ();
			// The body is moved by position, and every part from the body to the left calf is
			// rotated. A single value means a rotation about z.
			moveParts (AxisMap.Body, 0f, -1f, 0f);
			moveAxis (AxisMap.Body, 3f);
			moveAxis (AxisMap.Head, 5f);
			moveAxis (AxisMap.RightUpperArm, 10f);
			moveAxis (AxisMap.RightForeArm, 60f);
			moveAxis (AxisMap.LeftUpperArm, -15f);
			moveAxis (AxisMap.LeftForeArm, -55f);
			moveAxis (AxisMap.RightThigh, 90f, 0f, 0f);
			moveAxis (AxisMap.RightCalf, -90f, 0f, 0f);
			moveAxis (AxisMap.LeftThigh, 90f, 0f, 0f);
			moveAxis (AxisMap.LeftCalf, -90f, 0f, 0f);
		} else {
			moveParts (AxisMap.Body, 0f, 0f, 0f);
			moveAxis (AxisMap.Body, 0f);
			moveAxis (AxisMap.Head, 0f);
			moveAxis (AxisMap.RightUpperArm, 0f);
			moveAxis (AxisMap.RightForeArm, 0f);
			moveAxis (AxisMap.LeftUpperArm, 0f);
			moveAxis (AxisMap.LeftForeArm, 0f);
			moveAxis (AxisMap.RightThigh, 0f, 0f, 0f);
			moveAxis (AxisMap.RightCalf, 0f, 0f, 0f);
			moveAxis (AxisMap.LeftThigh, 0f, 0f, 0f);
			moveAxis (AxisMap.LeftCalf, 0f, 0f, 0f);
		}
		AddAnimator ();
	}

	/// <summary>
	/// When on, eases the head to z 5 and both forearms to y 150 over 30 steps; when off, eases
	/// them back to zero. The Animator stays removed until the coroutines end and Update re-adds
	/// it.
	/// </summary>
	public void Hungry (bool isOn)
	{
		int rotX = 0;
		int rotY = 0;

		int step = 30;
		 
		if (isOn) {
			rotX = 5;
			rotY = 150;
		}

		RemoveAnimator ();

		StartCoroutine (moveAxisAnimation (AxisMap.Head, 0, 0, rotX, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightForeArm, 0, rotY, 0, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftForeArm, 0, rotY, 0, step));
	}

	/// <summary>
	/// A touch removes the Animator so that drags can write the pose. The pose is reset unless the
	/// character has slipped, which lets PullSlippedHitomi continue from the slipped pose.
	/// </summary>
	public void SetTouching (bool isTouch)
	{
		if (isTouch) {
			RemoveAnimator ();

			if (!BehaviorManager.IsSlipping) {
				InitializeAxes ();
			}
		} else {
			AddAnimator ();
		}
	}

	//とりあえずつけるアニメーション
	public void InitializeAxes ()
	{
		// Snaps each listed part to zero rotation and the body to the origin with the Animator
		// removed; callers add it back themselves or leave that to Update.
		RemoveAnimator ();
		moveParts (AxisMap.Body, 0f, 0f, 0f);
		moveAxis (AxisMap.Body, 0f, 0f, 0f);
		moveAxis (AxisMap.Neck, 0f, 0f, 0f);
		moveAxis (AxisMap.Head, 0f, 0f, 0f);
		moveAxis (AxisMap.RightUpperArm, 0f, 0f, 0f);
		moveAxis (AxisMap.RightForeArm, 0f, 0f, 0f);
		moveAxis (AxisMap.LeftUpperArm, 0f, 0f, 0f);
		moveAxis (AxisMap.LeftForeArm, 0f, 0f, 0f);
		moveAxis (AxisMap.RightThigh, 0f, 0f, 0f);
		moveAxis (AxisMap.RightCalf, 0f, 0f, 0f);
		moveAxis (AxisMap.LeftThigh, 0f, 0f, 0f);
		moveAxis (AxisMap.LeftCalf, 0f, 0f, 0f);
	}

	//初期ポースへ戻すアニメーション
	public void InitializeAxesAnimation ()
	{
		// Eases the same parts as InitializeAxes back to zero over 30 steps, about 0.3 s, without
		// removing the Animator.
		int step = 30;
		StartCoroutine (movePartsAnimation (AxisMap.Body, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.Body, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.Neck, 0f, 0f, 0f , step));
		StartCoroutine (moveAxisAnimation (AxisMap.Head, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightUpperArm, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightForeArm, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftUpperArm, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftForeArm, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightThigh, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightCalf, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftThigh, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftCalf, 0f, 0f, 0f, step));
	}


	public void PullHitomi (float powerX, float powerY)
	{
		// Pulls stronger than 100 in either direction are ignored and leave the previous pose in
		// place.
		var limit = 100f;
		var absPowerX = Mathf.Abs (powerX);
		if (absPowerX > limit) {
			return;
		}
		// For example, powerX 40 and powerY 0 shift the body by (1, 0.2, 0) and rotate the body by
		// -20 and the head by -40.
		moveParts (AxisMap.Body, powerX / 40f, (absPowerX / 200f) - powerY/50f, 0f);
		moveAxis (AxisMap.Body, -powerX / 2f);
		moveAxis (AxisMap.Head,  -powerX);
		// The arms spread symmetrically by |powerX| degrees and the legs by half that, whatever
		// the pull direction.
		moveAxis (AxisMap.RightUpperArm, -absPowerX);
		moveAxis (AxisMap.LeftUpperArm,  absPowerX);
		moveAxis (AxisMap.RightThigh, -absPowerX / 2f);
		moveAxis (AxisMap.RightCalf, -absPowerX / 2f);
		moveAxis (AxisMap.LeftThigh, absPowerX / 2f);
		moveAxis (AxisMap.LeftCalf, absPowerX / 2f);
	}

	public void PullHitomiHand (float horizontalPower, float verticalPower, bool rightHand)
	{
		// Only zero or downward vertical pulls count; for the left hand the sign is then flipped
		// to mirror the right.
		if (verticalPower > 0) {
			verticalPower = 0f;
		}
		int axisNum1;
		int axisNum2;
		if (rightHand) {
			axisNum1 = AxisMap.RightUpperArm;
			axisNum2 = AxisMap.RightForeArm;
		} else {
			axisNum1 = AxisMap.LeftUpperArm;
			axisNum2 = AxisMap.LeftForeArm;
			verticalPower *= -1;
		}

		// For the right hand with horizontalPower 10 and verticalPower -20, vertical becomes -30
		// and powerY is -30 + 20 = -10, so the upper arm turns to -60 and the forearm to -20.
		verticalPower *= 1.5f;
		var powerY = verticalPower + horizontalPower * 2;

		moveAxis (axisNum1, verticalPower * 2f);
		moveAxis (axisNum2, powerY * 2f);
	}

	/// <summary>
	/// Marks the character as slipped and eases it over 50 steps, about 0.5 s, into a fallen pose
	/// mirrored by dir. The body shifts to (-2.5·dir, -1.5) and tilts 85·dir, and the head tilts
	/// 15·dir. The right upper arm is raised 10 when isRight, the left one otherwise.
	/// </summary>
	public void Slip (bool isRight)
	{
		ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Slipping;
		BehaviorManager.IsSlipping = true;

		int step = 50;
		int dir = 1;
		int rot3 = 10;
		int rot5 = 0;
		if (!isRight) {
			dir = -1;
			rot3 = 0;
			rot5 = 10;
		}

		StartCoroutine (movePartsAnimation (AxisMap.Body, -2.5f * dir, -1.5f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.Body, 0f, 0f, 85 * dir, step));
		StartCoroutine (moveAxisAnimation (AxisMap.Head, 0f, 0f, 15 * dir, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightUpperArm, 0f, 0f, rot3, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightForeArm, 0f, 0f, 0, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftUpperArm, 0f, 0f, rot5, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftForeArm, 0f, 0f, 0, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightThigh, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.RightCalf, 0f, 0f, 0, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftThigh, 0f, 0f, 0f, step));
		StartCoroutine (moveAxisAnimation (AxisMap.LeftCalf, 0f, 0f, 0, step));
	}

	/// <summary>
	/// Offsets the pose that Slip set up, and with zero power it reproduces that pose. Vertical
	/// power is doubled and horizontal power scaled by 1.5 first. For example, isRight with
	/// verticalPower 10 and horizontalPower 0 gives 20, which places the body at (-3, -1.9) with
	/// angle 105, the head at 5 and the left upper arm at -20.
	/// </summary>
	public void PullSlippedHitomi (float horizontalPower, float verticalPower, bool isRight)
	{
		var dir = 1;
		var rot5 = AxisMap.LeftUpperArm;
		if (!isRight) {
			dir = -1;
			rot5 = AxisMap.RightUpperArm;
		}

		verticalPower *= 2f;
		horizontalPower *= 1.5f;

		moveParts (AxisMap.Body,       -2.5f * dir - verticalPower * dir / 40f + horizontalPower / 40f,           -1.5f - verticalPower / 50f + horizontalPower * dir / 80f, 0f);
		moveAxis (AxisMap.Body,       85 * dir + verticalPower * dir - horizontalPower / 2f);
		moveAxis (AxisMap.Head,       15 * dir - verticalPower * dir / 2f - horizontalPower * dir / 4f);
		// rot5 is used as an axis number: the left upper arm when slipping right, the right upper arm
		// when slipping left.
		moveAxis (rot5, -verticalPower * dir - horizontalPower * dir / 4f);
	}

	/// <summary>
	/// Adds a new Animator to the Hitomi part and loads its controller from Resources at
	/// Animations/Hitomi; does nothing if one is already present.
	/// </summary>
	public void AddAnimator ()
	{
		if (HitomiAnimator != null) {
			return;
		}
		HitomiAnimator = AxisMap.GetBodyPart (AxisMap.Hitomi).AddComponent<Animator>();
		HitomiAnimator.runtimeAnimatorController = Resources.Load("Animations/Hitomi", typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
	}

	void RemoveAnimator ()
	{
		if (HitomiAnimator == null) {
			return;
		}
		// DestroyImmediate removes the component at once, so the field compares equal to null
		// straight away and a later AddAnimator in the same call can attach a new one; Destroy
		// would defer removal to the end of the frame.
		DestroyImmediate (HitomiAnimator);
	}

	/// <summary>
	/// Starts the named state only if an Animator exists and nothing is playing; otherwise the
	/// request is dropped, not queued.
	/// </summary>
	public void PlayAnimation (string animationName)
	{
		if (HitomiAnimator == null) {
			return;
		}
		if (!isAnimationPlaying) {
			isAnimationPlaying = true;
			HitomiAnimator.Play (animationName);
		}
	}

	/// <summary>
	/// Unlike PlayAnimation, this waits for the current animation to end and then plays, so the
	/// request is kept rather than dropped.
	/// </summary>
	public void PlayAnimationForce (string animationName)
	{
		// A gesture first resets the pose, which removes the Animator, so it is put back here.
		if (HitomiAnimator == null) {
			AddAnimator ();
		}

		StartCoroutine (waitForAnimation (() => {
			isAnimationPlaying = true;
			HitomiAnimator.Play (animationName);
		}));
	}

	public void StopAnimation ()
	{
		if (HitomiAnimator == null) {
			return;
		}
		if (isAnimationPlaying) {
			HitomiAnimator.Stop ();
			isAnimationPlaying = false;
		}
	}

	public void PlayTest () {
		PlayAnimation ("sleep");
	}

	public void MoveDown ()
	{
		AxisMap.GetBodyPart (AxisMap.Body).transform.localPosition = new Vector3(0, -1, 0);
	}

	public void MoveRight ()
	{
		AxisMap.GetBodyPart (AxisMap.Body).transform.localPosition = new Vector3(1, 0, 0);
	}

	public void MoveLeft ()
	{
		AxisMap.GetBodyPart (AxisMap.Body).transform.localPosition = new Vector3(-1, 0, 0);
	}

	public void ReturnPosition ()
	{
		AxisMap.GetBodyPart (AxisMap.Body).transform.localPosition = new Vector3(0, 0, 0);
	}

	public void testRotate ()
	{
		GameObject gameObj = GameObject.Find ("hitomi_head");
		gameObj.transform.Rotate (0f, 0f, 40f);
		Debug.Log (gameObj.transform.rotation);
	}

	void moveAxis (int axis_num, float value)
	{
		// The single-value form rotates about z only and zeroes x and y.
		moveAxis (axis_num, 0, 0, value);
	}

	void moveAxis (int axis_num, float x, float y, float z)
	{
		var axis = AxisMap.GetBodyPart (axis_num);
		if (axis == null) {
			Debug.Log ("null");
		}
		// Sets an absolute local rotation rather than adding to the current one.
		axis.transform.localRotation = Quaternion.Euler (x, y, z);
	}

	IEnumerator moveAxisAnimation (int axis_num, float x, float y , float z, int step)
	{
		IsSelfAnimationPlaying = true;

		var axis = AxisMap.GetBodyPart (axis_num);

		// Stored angles run from 0 to 360, so they are mapped to -180..180 first. A part at 350
		// starts from -10 and turns 20 degrees to reach 10, instead of turning 340.
		var currentX = checkRotationAngle (axis.transform.localEulerAngles.x);
		var currentY = checkRotationAngle (axis.transform.localEulerAngles.y);
		var currentZ = checkRotationAngle (axis.transform.localEulerAngles.z);

		// Each frame moves i/step of the way from the starting pose, with about 0.01 s between
		// frames, the last one onto the target. For example, step 30 takes about 0.3 s.
		for (int i=0; i<=step; i++) {
			// The float difference is multiplied by i before dividing by step, so the division
			// happens in floating point.
			var diffX = (x - currentX) * i / step;
			var diffY = (y - currentY) * i / step;
			var diffZ = (z - currentZ) * i / step;
			moveAxis (axis_num, currentX + diffX, currentY + diffY, currentZ + diffZ);
			yield return new WaitForSeconds (0.01f);
		}

		IsSelfAnimationPlaying = false;
	}

	/// <summary>
	/// Maps 0..360 onto -180..180, so 270 becomes -90 while 180 itself stays 180.
	/// </summary>
	float checkRotationAngle (float angle)
	{
		if (angle > 180f) {
			angle = angle - 360;
		}

		return angle;
	}

	/// <summary>
	/// Removes the Animator around a single rotation write and adds it back at once.
	/// </summary>
	public void MoveAxisCommand(int axis_num, float value) {
		RemoveAnimator ();
		moveAxis (axis_num, value);
		AddAnimator ();
	}

	public void MovePartsCommand(int axis_num, float x, float y, float z) {
		RemoveAnimator ();
		InitializeAxes ();
		moveParts (axis_num, x, y, z);
		AddAnimator ();
	}
	/// <summary>
	/// The easing overload leaves the Animator removed, and Update re-adds it once the coroutine
	/// ends.
	/// </summary>
	public void MovePartsCommand(int axis_num, float x, float y, float z, int step) {
		RemoveAnimator ();
		InitializeAxes ();
		StartCoroutine (movePartsAnimation (axis_num, x, y, z, step));
	}

	void moveParts (int axis_num, float x, float y, float z)
	{
		var axis = AxisMap.GetBodyPart (axis_num);
		if (axis == null) {
			Debug.Log ("null");
		}
		axis.transform.localPosition = new Vector3(x, y, z);
	}

	/// <summary>
	/// Same easing as moveAxisAnimation but applied to local position, with no angle wrapping.
	/// </summary>
	IEnumerator movePartsAnimation (int axis_num, float x, float y , float z, int step)
	{
		IsSelfAnimationPlaying = true;

		var axis = AxisMap.GetBodyPart (axis_num);

		var currentX = axis.transform.localPosition.x;
		var currentY = axis.transform.localPosition.y;
		var currentZ = axis.transform.localPosition.z;

		for (int i=0; i<=step; i++) {
			var diffX = (x - currentX) * i / step;
			var diffY = (y - currentY) * i / step;
			var diffZ = (z - currentZ) * i / step;
			moveParts (axis_num, currentX + diffX, currentY + diffY, currentZ + diffZ);
			yield return new WaitForSeconds (0.01f);
		}

		IsSelfAnimationPlaying = false;
	}
}
