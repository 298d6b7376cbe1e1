/*
 * Holds three static need values for food, life and touch, mirrors each change into UI meters 0, 1
 * and 2, and lowers all three by one every 108 seconds. Because the values and isFirstRun are
 * static, they survive scene reloads. On every Start after the first, the saved appearance and
 * sleep state are restored and the kept values are passed to SetPoints.
 */
using UnityEngine;
using UnityEngine.UI;

public class DesireManager : MonoBehaviour {

	private static bool isFirstRun = true;

	public static float FoodPoint { get; private set; }
	public static float LifePoint{ get; private set; }
	public static float TouchPoint{ get; private set; }

	private float TimeElapsed;
    private float UpdateInterval = 108.0f;

	void Awake(){
		ManagerList.DesireManager = this;
	}

	void Start () {
		
		Debug.Log("desire manager first run " + isFirstRun);
		if (!isFirstRun)
		{
			ManagerList.ItemManager.SetSavedHitomiAppearance();
            if (BehaviorManager.IsSleeping)
            {
                Debug.Log("behavitr manageer is seleeping true");
                ManagerList.BehaviorManager.SetSleepBehavior();
            }

			SetPoints(FoodPoint, LifePoint, TouchPoint);
			TimeElapsed = 0;
		}
		isFirstRun = false;
	}

	void Update()
	{
		TimeElapsed += Time.deltaTime;
		if (TimeElapsed >= UpdateInterval)
		{
            Debug.Log ("update in desire");
			DecreasePoints();
			TimeElapsed = 0;
		}
	}

	void DecreasePoints()
	{
		// Prefix decrement changes the static values before they are passed on, so 50 becomes 49.
		float fp = --FoodPoint;
		float lp = --LifePoint;
		float tp = --TouchPoint;
		SetPoints(fp, lp, tp);
	}

	// when load
	public void SetPoints(float fp, float hp, float tp)
	{
	}

	#region setPoint

	public void SetFoodPoint(float value)
	{	
		FoodPoint = value;
        ManagerList.UIManager.SetMeterValue(0, value);
	}

	public void SetLifePoint(float value)
	{
		LifePoint = value;
        ManagerList.UIManager.SetMeterValue(1, value);
	}

	public void SetTouchPoint(float value)
	{
		TouchPoint = value;
		Debug.Log("tp : " + TouchPoint);
        ManagerList.UIManager.SetMeterValue(2, value);
        // The cast truncates, so 12.9 is sent as 12.
        ManagerList.RalvaliaGateway.SendTouchPoint((int)value);
	}

	/// <summary>
	/// Unlike SetTouchPoint, this tells the gateway only when sendInfo is true.
	/// </summary>
	public void AddTouchPoint(float value, bool sendInfo)
	{
		TouchPoint += value;
        ManagerList.UIManager.SetMeterValue(2, TouchPoint);
        if (sendInfo)
            ManagerList.RalvaliaGateway.SendTouchPoint((int)TouchPoint);
	}
	#endregion
}
