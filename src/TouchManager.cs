/*
 * Turns left-mouse-button input into reactions of the character. Update decides each frame whether
 * input is ignored, answered with a recovery popup, or passed to ProcessTouch, which sends press,
 * hold and release to TouchDowned, TouchDowning and TouchUpped. A press on a 2D collider either
 * counts as a double tap, which only plays a laugh or gesture with a spoken line, or starts a drag
 * that stores the pressed object, part name and press points. While held, the drag offset is
 * scaled by 10 and sent to AnimationManager's pull methods; on release the last head offset
 * decides a slip. Shared state lives in IsHitomiTouched, the stored points and the timing fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class TouchManager : MonoBehaviour {
    //タッチされているオブジェクト
    GameObject TouchedObject;

    //前回タッチされていたpoint
    Vector2 PreviousPoint;
    /// <summary>
    /// Position that head and slip drags measure from: the pressed object's localPosition, or its
    /// parent's when Secret is pressed during a slip.
    /// </summary>
    Vector2 ObjectPoint;
    /// <summary>
    /// World point of the press; arm drags and the release checks measure from it, and its x sign
    /// picks the slip direction.
    /// </summary>
    Vector2 DownPoint;

    //はみ出たかどうか
    bool outOfTouchRange = false;

    //ヒトミがタッチされているかどうか
    public bool IsHitomiTouched{ get; set; }

    //タッチされた部位
    string touchedPart = string.Empty;

    //mouse
    float touchPointIncrement = 0.1f;

    List<string> slippingUtter;
    List<string> movingUtter;
    List<string> angryUtter;
    List<string> happyUtter;
    List<string> eroticUtter;


    /// <summary>
    /// Set once the hold-time line has been spoken for the current press, and reset on each new
    /// press.
    /// </summary>
    bool isMovingUtter = false;

    float touchStartTime = 0.0f;
    float previousTouchStartTime = 0.0f;
    float doubleTouchStartTime = 0.0f;
    /// <summary>
    /// Times are in seconds. A head hold longer than 2 s speaks one moving line; two presses under
    /// 0.3 s apart form a double tap, which only reacts if more than 1 s has passed since the last
    /// double tap that reacted.
    /// </summary>
    float movingUtterThr = 2f;
    float doubleTouchThr = 0.3f;
    float doubleTouchIntervalThr = 1f;

    /// <summary>
    /// Set after holding the head for over 5 s. It is kept until a head release that was dragged
    /// but did not slip, which speaks an angry line and clears it; a new press does not clear it.
    /// </summary>
    bool gotAngry = false;
    float angryThre = 5f;

    // Use this for initialization
    void Awake () {
        // Registers this instance so other code can reach it through ManagerList.TouchManager.
        ManagerList.TouchManager = this;
        this.IsHitomiTouched = false;

     
        slippingUtter = new List<string>() {
            "うわー！！",
            "ちょっとー！",
            "転んじゃう！！",
            "起こしてよー！！",
        };

        movingUtter = new List<string>() {
            "むーむーむー",
            "おうおうおうー！",
            "目が回るー！！",
            "ちょっとー！！！",
            "ぐるぐるぐるぐるー！"
        };

        angryUtter = new List<string>() {
            "もう！なんでそんなことするの！",
            "もうやめてよー！！",
            "目が回っちゃうよ！！",
            "もうーーーーーー！！！",
        };

        happyUtter = new List<string>() {
            "くすぐったい！",
            "わーいわーい！",
            "ぽっ",
            "にゃんにゃん", 
            "にゃあ",
            "はにゃあ"
        };

        eroticUtter = new List<string>() {
            "んんー、やめて！",
            "触らないで",
            "どこ触ってるの？",
            "やーめーて", 
            "何なの？"
        };

    }


    private void Start()
    {
       
    }


    // Update is called once per frame
    void Update () {
        // While a popup is shown no input is read, so a press during it never starts a drag.
        if (ManagerList.PopupManager.IsDisplayed)
        {
            return;
        }

        //ずっこけ禁止
        if (BehaviorManager.IsSlipping)
        {
            //何かアニメ中だったら
            if (ManagerList.AnimationManager.IsSelfAnimationPlaying)
            {
                return;
            }
            // The slipping case skips the Sleeping and Frustration checks below, so a slipped
            // character can always be pulled once no self animation plays.
            ProcessTouch();
        }
        else
        {
            //ドキドキゲス中
            if (ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Sleeping)
            {
                // In Sleeping, touches never reach ProcessTouch: the self-animation flag is
                // cleared every frame, and a tap on any 2D collider only opens the RecoverHp
                // popup.
                ManagerList.AnimationManager.IsSelfAnimationPlaying = false;
                if (Input.GetMouseButtonDown(0))
                {
                    //hitomi
                    Vector2 clickPoint = (Vector2)Camera.main.ScreenToWorldPoint((Vector2)Input.mousePosition);
                    Collider2D col = Physics2D.OverlapPoint(clickPoint);
                    if (col != null)
                    {
                        ManagerList.PopupManager.PopupThree(AlertTextList.RecoverHp);
                    }

                }
                return;

            }
            //とまどり中
            if (ManagerList.HitomiManager.HitomiState == HitomiManager.Frustration)
            {
                // This is the same tap-to-popup handling, used for the Frustration state.
                ManagerList.AnimationManager.IsSelfAnimationPlaying = false;
                if (Input.GetMouseButtonDown(0))
                {
                    //hitomi
                    Vector2 clickPoint = (Vector2)Camera.main.ScreenToWorldPoint((Vector2)Input.mousePosition);
                    Collider2D col = Physics2D.OverlapPoint(clickPoint);
                    if (col != null)
                    {
                        ManagerList.PopupManager.PopupThree(AlertTextList.RecoverHp);
                    }
                }

                return;
            }
            ProcessTouch();

        }

    }


    //タッチの情報を取る
    public void ProcessTouch()
    {
        // These checks are not exclusive. In the frame of a press, GetMouseButton is also true, so
        // TouchDowning runs right after TouchDowned but returns early, because the point still
        // equals PreviousPoint.
        if (Input.GetMouseButtonDown(0))
        {
            TouchDowned();
        }

        if (Input.GetMouseButton(0))
        {
            TouchDowning();
        }

        //mouse
        if (Input.GetMouseButtonUp(0))
        {
            TouchUpped();
            // The release is handled first, so the reset to Nothing happens before the check below.
            // TouchUpped has already cleared IsHitomiTouched, so the behavior is not set back to
            // Touched in the same frame.
            if (ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Touched)
            {
                ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Nothing;
            }


        }

        // While a touch is held and the current behavior is Nothing, it is held at Touched
        // until release.
        if (this.IsHitomiTouched && ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Nothing)
        {
            ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Touched;
        }
    }

    //TouchDowned - Down
    private void TouchDowned()
    {
        //二重タッチの防ぐ
        if (this.IsHitomiTouched)
        {
            Debug.Log("hitomi is touched");
            return;
        }
        // The mouse position is given with z 0, and the result is cut back to x and y.
        Vector2 clickPoint = (Vector2)Camera.main.ScreenToWorldPoint((Vector2)Input.mousePosition);
        Collider2D col = Physics2D.OverlapPoint(clickPoint);
        if (col != null)
        {

            //タッチスタート
            //double touch
            this.previousTouchStartTime = this.touchStartTime;
            this.touchStartTime = Time.realtimeSinceStartup;
            this.isMovingUtter = false;

            GameObject go = col.transform.gameObject;
            Debug.Log("touched " + go.name);
            // Example: presses at 10.0 s and 10.2 s give 0.2 < 0.3, a double tap. If the last
            // reacting one was at 8.5 s, 1.7 > 1, so it reacts and 10.2 becomes the new mark. A
            // third press at 10.35 s is again a double tap, but 0.15 < 1, so nothing plays.
            float touchInterval = this.touchStartTime - this.previousTouchStartTime;

            //double touch
            if (touchInterval < this.doubleTouchThr)
            {
                Debug.Log("Double touched");
                float doubleTouchInterval = this.touchStartTime - this.doubleTouchStartTime;
                if (doubleTouchInterval > this.doubleTouchIntervalThr)
                {
                    if (go.name.Equals("Secret"))
                    {
                        this.EroticUtter();
                        ManagerList.BehaviorManager.PlayGesture("cute_jump");
                    }
                    else
                    {
                        ManagerList.AnimationManager.PlayLaughingAnimation();
                        this.HappyUtter();
                    }
                    this.doubleTouchStartTime = this.touchStartTime;
                }
                // A double tap returns before the drag state is set, so it never starts a drag.
                return;
            }

            //single touch
            this.IsHitomiTouched = true;
            ManagerList.AnimationManager.SetTouching(true);
            this.touchedPart = go.name;
            this.TouchedObject = go;
            ObjectPoint = go.transform.localPosition;
            DownPoint = clickPoint;
            this.PreviousPoint = clickPoint;
            if (BehaviorManager.IsSlipping && go.name.Equals("Secret"))
            {
                Debug.Log("hoge");
                ObjectPoint = go.transform.parent.transform.localPosition;
            }



        }
    }



    //TouchDowning - Keep Down
    private void TouchDowning()
    {
        if (!this.IsHitomiTouched)
        {
            return;
        }

        if (outOfTouchRange)
        {
            return;
        }

        Vector2 clickPoint = (Vector2)Camera.main.ScreenToWorldPoint((Vector2)Input.mousePosition);
        // An unmoved pointer skips the animation call and leaves PreviousPoint as it is.
        if (clickPoint == this.PreviousPoint)
        {
            return;
        }

        //animation

        //スリップ中
        if (BehaviorManager.IsSlipping)
        {
            //down点から現在までの差分を取る
            var diffpoint = clickPoint - ObjectPoint;
            Debug.Log(ObjectPoint.ToString());
            Debug.Log(diffpoint.ToString());

            // The offset is scaled by 10 with y flipped, and the sum of the absolute parts is the
            // pull strength. For an offset of (3, -2.5) that is 30 + 25 = 55, above 50, so the
            // slip ends, the axes reset and the touch is dropped while the button is still held.
            float dx = diffpoint.x * 10f;
            float dy = -diffpoint.y * 10f;
            float distance = Mathf.Abs(dx) + Mathf.Abs(dy);

            if (distance > 50)
            {
                ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Nothing;

                BehaviorManager.IsSlipping = false;
                ManagerList.AnimationManager.InitializeAxes();
                this.IsHitomiTouched = false;
                ManagerList.BehaviorManager.isMovingWhileSpeaking = true;
                return;
            }

            // The flag passed is true unless the press was at a positive world x.
            bool isTouchedRightSide = true;
            Debug.Log(this.DownPoint.x);
            if (this.DownPoint.x > 0)
            {
                isTouchedRightSide = false;
            }
            ManagerList.AnimationManager.PullSlippedHitomi(dx, dy, isTouchedRightSide);

        }
        //腕
        else if (this.touchedPart.Equals(AxisMap.AxisName[AxisMap.Head]))
        {
            // Hold time is measured from the press, so one continuous press gives the moving line
            // after 2 s and the angry flag after 5 s.
            float touchInterval = Time.realtimeSinceStartup - this.touchStartTime;
            if (!this.isMovingUtter && touchInterval > this.movingUtterThr)
            {
                this.isMovingUtter = true;
                this.MovingUtter();
            }
            if (!this.gotAngry &&  touchInterval > this.angryThre)
            {
                this.gotAngry = true;
            }
            //down点から現在までの差分を取る
            var diffpoint = clickPoint - ObjectPoint;

            float dx = diffpoint.x * 10f;
            float dy = -diffpoint.y * 10f;

            ManagerList.AnimationManager.PullHitomi(dx, dy);
        }
        else if (this.touchedPart.Equals(AxisMap.AxisName[AxisMap.RightForeArm]))
        {
            // Arm drags measure from the press point rather than from ObjectPoint; the last
            // argument is true for the right forearm and false for the left.
            var diffpoint = clickPoint - DownPoint;

            float dx = diffpoint.x * 10f;
            float dy = -diffpoint.y * 10f;
            Debug.Log(dx);
            ManagerList.AnimationManager.PullHitomiHand(dx, dy, true);

        }
        else if (this.touchedPart.Equals(AxisMap.AxisName[AxisMap.LeftForeArm]))
        {
            //down点から現在までの差分を取る
            var diffpoint = clickPoint - DownPoint;

            float dx = diffpoint.x * 10f;
            float dy = -diffpoint.y * 10f;

            ManagerList.AnimationManager.PullHitomiHand(dx, dy, false);
        }
        // The stored point lets the next frame skip when the pointer has not moved, and lets
        // TouchUpped use the last drag position.
        this.PreviousPoint = clickPoint;

    }



    //TouchUp
    private void TouchUpped()
    {
        // A release does nothing unless a drag is recorded, which covers double taps and drags
        // already ended by a slip recovery.
        if (!this.IsHitomiTouched)
        {
            return;
        }

        if (outOfTouchRange)
        {
            this.IsHitomiTouched = false;
            this.outOfTouchRange = false;
            return;
        }
        //slip check
        else if (this.touchedPart.Equals(AxisMap.AxisName[AxisMap.Head]))
        {
            var pullpoint = this.PreviousPoint - ObjectPoint;

            // Only the last horizontal offset counts. 2.5 units right gives 25 ≥ 20 and
            // Slip(false); 2.5 units left gives -25 and Slip(true); 1.5 either way gives 15 or
            // -15, so there is no slip.
            float dx = pullpoint.x * 10f;

            if (dx >= 20)
            {
                ManagerList.BehaviorManager.isMovingWhileSpeaking = false;
                SlippingUtter();
                ManagerList.AnimationManager.Slip(false);
            }
            else if (dx <= -20)
            {
                ManagerList.BehaviorManager.isMovingWhileSpeaking = false;
                SlippingUtter();
                ManagerList.AnimationManager.Slip(true);
            }
            else if (this.DownPoint == this.PreviousPoint)
            {
                this.HeadReaction();
            }
            else
            {
                if (this.gotAngry)
                {
                    this.AngryUtter();
                    this.gotAngry = false;
                }
                ManagerList.BehaviorManager.isMovingWhileSpeaking = true;
                ManagerList.AnimationManager.InitializeAxesAnimation();
            }
            this.IsHitomiTouched = false;
        }

        //スリップ中
        else if (BehaviorManager.IsSlipping)
        {
            // The press side picks the slip direction; a press at exactly x 0 calls neither Slip.
            if (DownPoint.x < 0)
            {
                ManagerList.AnimationManager.Slip(true);
            }
            if (DownPoint.x > 0)
            {
                ManagerList.AnimationManager.Slip(false);
            }
            this.IsHitomiTouched = false;
        }
        else
        {
            ManagerList.AnimationManager.SetTouching(false);


            //animation
            Vector2 clickPoint = (Vector2)Camera.main.ScreenToWorldPoint((Vector2)Input.mousePosition);

            ManagerList.AnimationManager.InitializeAxes();

            // The release point is read fresh, so only a release on the exact press point counts
            // as a tap.
            if (DownPoint == clickPoint)
            {
                this.HeadReaction();
            }
            this.IsHitomiTouched = false;
        }
    }



    void HeadReaction()
    {
    }

    /// <summary>
    /// Shows the tap count of each active touch tapped more than once as the character's utterance
    /// text.
    /// </summary>
    void GetTouchInfo()
    {
        //pcではmouse毎回見てる
        //spではtouch
        if (Input.touchCount > 0)
        {
            foreach (Touch t in Input.touches)
            {
                if (t.tapCount > 1)
                {
                    ManagerList.UIManager.SetHitomiUtterance(t.tapCount.ToString());
                }

            }

        }

    }

    /// <summary>
    /// Each utter method picks a random line with the int overload of Random.Range, whose upper
    /// bound is exclusive, so any entry can be chosen. If speech is already in progress, the new
    /// line is dropped, not queued.
    /// </summary>
    void SlippingUtter()
    {
        if (!ManagerList.BehaviorManager.CheckCurrentState(BehaviorManager.Speaking))
        {

            ManagerList.BehaviorManager.Say(this.slippingUtter[UnityEngine.Random.Range(0, this.slippingUtter.Count)], "IntonedVoice");

        }
    }

    void MovingUtter()
    {
        if (!ManagerList.BehaviorManager.CheckCurrentState(BehaviorManager.Speaking))
        {
            ManagerList.BehaviorManager.Say(this.movingUtter[UnityEngine.Random.Range(0, this.movingUtter.Count)], "IntonedVoice");
        }
    }

    void AngryUtter()
    {
        if (!ManagerList.BehaviorManager.CheckCurrentState(BehaviorManager.Speaking))
        {
            ManagerList.BehaviorManager.Say(this.angryUtter[UnityEngine.Random.Range(0, this.angryUtter.Count)], "IntonedVoice");
        }
    }

    void HappyUtter()
    {
        if (!ManagerList.BehaviorManager.CheckCurrentState(BehaviorManager.Speaking))
        {
            ManagerList.BehaviorManager.Say(this.happyUtter[UnityEngine.Random.Range(0, this.happyUtter.Count)], "IntonedVoice");
        }
    }

    void EroticUtter()
    {
        if (!ManagerList.BehaviorManager.CheckCurrentState(BehaviorManager.Speaking))
        {
            // Unlike the other utter methods, this one passes extra voice arguments instead of the
            // IntonedVoice style.
            ManagerList.BehaviorManager.Say(this.eroticUtter[UnityEngine.Random.Range(0, this.eroticUtter.Count)], string.Empty, 1.3f, 1.1f, 1.5f, 1.6f, false);
        }
    }
}
