/*
 * Fills the skill panel with buttons, three per row, for either the normal or the rare skill names
 * that LocalScenarioManager returns. SetSkills must run first, because it fetches the scenario
 * manager and builds the normal list. The two tab handlers then rebuild the rows from scratch and
 * scroll back to the top. Normal skills and owned rare skills run their scenario when clicked,
 * while an unowned rare skill starts a diamond purchase through the popup manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkillListManager : MonoBehaviour 
{
	[SerializeField]
	GameObject _baseListContent;		// ボタンをまとめているリスト

	[SerializeField]
	GameObject _baseNode;

	Text _itemName;
	GameObject _itemsRow;

	DiamondManager _diamond;

	private LocalScenarioManager scnManager;
	private string[] skills;

	[SerializeField]
	private GameObject normalButton;
	[SerializeField]
	private GameObject rareButton;

	/// <summary>
	/// The diamond cost checked and shown for every unowned rare skill.
	/// </summary>
	private int rareSkillPrice = 5;

	/// <summary>
	/// Set only when the player has enough diamonds, just before the purchase confirmation opens.
	/// </summary>
	public string selectedSkillName;

	private ScrollRect scroll;

	void Awake()
	{
		ManagerList.SkillListManager = this;

		scroll = gameObject.transform.FindChild("itemList").GetComponent<ScrollRect>();

		// Loads the owned skills before any rare list is built, since CreateRareSkillList asks
		// UserSkillList.HasSkill for each name.
		UserSkillList.LoadUserSkillList();
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void SetSkills()
	{
		scnManager = LocalScenarioManager.GetInstance();

		onNormalSkillClicked();
	}

	void CreateSkillList()
	{
		removeNode();
		GameObject tmpNode = null;
		int column = 0;

		foreach (string skillName in skills)
		{
			// Every third skill opens a new row cloned from _baseNode with all its buttons hidden.
			// For example, four skills give one full row and a second row that shows only its
			// first slot.
			int posId = column % 3;

			if (posId == 0)
			{
				tmpNode = SetBase (_baseListContent, _baseNode);
				HideAllButtonInRow (tmpNode);
			}

			// ボタン配列から順番に選んで、列に作っていく
			var b = getItemButtonInRow (posId, tmpNode);

			b.gameObject.SetActive (true);
			// Normal skills always show without the overlay.
			b.transform.FindChild ("overlay").gameObject.SetActive (false);
			// 各ボタンのテキストをスキル名に変更
			b.transform.FindChild ("itemName").GetComponent<Text> ().text = skillName;

			// ボタンが反応したときのコールバックを設定
			column++;
			b.onClick.AddListener(() => launchSkill(skillName));
		}
	}

	void CreateRareSkillList()
	{
		Debug.Log ("SkillListManager.CreateRareSkillList()");

		removeNode();
		GameObject tmpNode = null;
		int column = 0;
		
		foreach (string skillName in skills)
		{
			Debug.Log (skillName);
			int posId = column % 3;
			
			if (posId == 0)
			{
				tmpNode = SetBase (_baseListContent, _baseNode);
				HideAllButtonInRow (tmpNode);
			}
			
			// ボタン配列から順番に選んで、列に作っていく
			var b = getItemButtonInRow (posId, tmpNode);
			
			b.gameObject.SetActive (true);
			// 各ボタンのテキストをスキル名に変更
			b.transform.FindChild ("itemName").GetComponent<Text> ().text = skillName;
			// 取得済みのスキルは表示を変え、クリックされたらレアスキルを実行する
			if (UserSkillList.HasSkill(skillName))
			{
				b.transform.FindChild ("overlay").gameObject.SetActive (false);
				b.onClick.AddListener(() => launchSkill(skillName));
			}
			// 未取得のスキルは表示を変え、クリックされたら取得フロー
			else
			{
				// Unowned skills keep the overlay the prefab has, and clicking them starts a
				// purchase instead of the skill.
				b.onClick.AddListener(() => buySkill(skillName));
			}
			
			column++;
		}
	}

	private void launchSkill(string skillName)
	{
		ManagerList.PopupManager.CloseSkillPanel();
		scnManager.Execute(skillName, false, true);
	}

	private void buySkill(string skillName)
	{
		_diamond = DiamondManager.Instance;

		// Too few diamonds opens the prompt to buy diamonds. Enough diamonds opens the skill
		// purchase confirmation.
		if(!_diamond.CheckDiamondNumForBuy (rareSkillPrice))
		{
			ManagerList.PopupManager.PopupDiamondConfirm (rareSkillPrice, null, AlertTextList.BuyDiamond);
		}
		else
		{
			selectedSkillName = skillName;
			ManagerList.PopupManager.PopupDiamondConfirm (rareSkillPrice, null, AlertTextList.BuySkill);
		}
	}


	/** What will you want ? **/
	/*********************************************/

	// order は左から
	Button getItemButtonInRow(int order, GameObject _row)
	{
		// Slot order differs from the button names: position 0 uses itemButton2, position 1 uses
		// itemButton3, and position 2 uses itemButton1.
		switch (order) 
		{
		case 0:
			return _row.transform.FindChild ("itemButton2").GetComponent<Button> ();
		case 1:
			return _row.transform.FindChild ("itemButton3").GetComponent<Button> ();
		case 2:
			return _row.transform.FindChild ("itemButton1").GetComponent<Button> ();
		default:
			return null;
		}
    }

	void HideAllButtonInRow(GameObject _row)
	{
		_row.transform.FindChild ("itemButton1").gameObject.SetActive (false);
		_row.transform.FindChild ("itemButton2").gameObject.SetActive (false);
		_row.transform.FindChild ("itemButton3").gameObject.SetActive (false);
	}

	public Transform SetChild(GameObject parent		/* Content node */,
	                   GameObject child			/* sampleChild */, string name = null)
	{
		GameObject obj = Instantiate(child);
		obj.transform.SetParent(parent.transform);
		obj.transform.localPosition = new Vector3(0, 0, 0);
		obj.transform.localScale = new Vector3(1, 1, 1);
		obj.name = name != null ? name : child.name;
		
		return obj.transform;
	}

	public GameObject SetBase(GameObject parent		/* Content node */,
	                   GameObject child			/* sampleChild */,
	                   string name = null)		/* Optional */
	{
		GameObject obj = Instantiate(child);
		obj.transform.SetParent(parent.transform);
		obj.transform.localPosition = new Vector3(0, 0, 0);
		obj.transform.localScale = new Vector3(1, 1, 1);
		obj.name = name != null ? name : child.name;
		
		return obj;
	}

	void removeNode()
	{
		foreach (Transform node in _baseListContent.transform)
		{
			// Destroy takes effect at the end of the frame, so the old rows still exist while the
			// new ones are added in the same call.
			Destroy(node.gameObject);
		}
	}
	/*********************************************/
	public void onNormalSkillClicked()
	{
		// The selected tab's label turns light blue and the other tab's label turns black.
		normalButton.GetComponentInChildren<Text> ().color = new Color (0.4f,0.8f,1f);
		rareButton.GetComponentInChildren<Text> ().color = new Color (0.0f,0.0f,0.0f);

		skills = scnManager.GetSkillList(LocalScenarioManager.SkillType.ShortSkillNormal, LocalScenarioManager.SkillType.SkillNormal);
		CreateSkillList();

		SetScrollTop ();
	}

	public void onRareSkillClicked()
	{
		rareButton.GetComponentInChildren<Text> ().color = new Color (0.4f,0.8f,1f);
		normalButton.GetComponentInChildren<Text> ().color = new Color (0.0f,0.0f,0.0f);

		skills = scnManager.GetSkillList(LocalScenarioManager.SkillType.ShortSkillRare, LocalScenarioManager.SkillType.SkillRare);
		CreateRareSkillList();

		SetScrollTop ();
	}

	public IEnumerator waitAndMove()
	{
		// After 0.2 s the rows destroyed in the earlier frame are gone before the list is moved. A
		// vertical normalized position of 1 is the top of a ScrollRect.
		yield return new WaitForSeconds (0.2f);
		scroll.verticalNormalizedPosition = 1;
	}

	public void SetScrollTop()
	{
		scroll = gameObject.transform.FindChild("itemList").GetComponent<ScrollRect>();

		StartCoroutine (waitAndMove ());
	}
}
