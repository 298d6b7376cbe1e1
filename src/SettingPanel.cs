/*
 * Shows the settings list: one row each for the BGM, SE and Voice toggles, built from UserManager
 * values, then one row per scenario entry parsed from server JSON. Rows are clones of a template
 * whose text is set before each clone. Tapping a toggle row flips the stored value and the row's
 * label; tapping a scenario row reloads the Main scene and runs that scenario afterwards.
 * ParseJsonResultForPersonality must run before InitializeSettingList for scenario rows to appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _itemListContent;
    
    [SerializeField]
    private GameObject _itemNode;
    
    private Text _itemName;

	private const string UserName = "名前 : ";
	
	private const string BGM = "BGM : ";

	private const string SE= "SE : ";

	private const string Voice = "Voice : ";

	private const string Return = "戻る";
	
	ScrollRect scroll;
	
	private List<string> SettingList = new List<string>();

    public Dictionary<string, string> ScenarioPersonalitySettings = new Dictionary<string, string>();

    /// <summary>
    /// UserManager stores each setting as 0 or 1, which is used as the index here: 0 gives "OFF"
    /// and 1 gives "ON".
    /// </summary>
    private string[] onOff = new string[]{ "OFF", "ON" };

    public void Awake() {
		ManagerList.SettingPanel = this;
	}
	
	public void InitializeSettingList()
	{
		// Clearing first lets this run again without repeating labels.
		SettingList.Clear();
		_itemName = _itemNode.transform.FindChild("SettingText").GetComponent<Text>();
		
        // ユーザーの設定から反映
		SettingList.Add(BGM + onOff[ManagerList.UserManager.BGM]);
		SettingList.Add(SE + onOff[ManagerList.UserManager.SE]);
		SettingList.Add(Voice + onOff[ManagerList.UserManager.Voice]);
		createItemList();
	}
	
	void Start()
	{
	}
	
	public System.Collections.IEnumerator waitAndMove() 
	{
		yield return new WaitForSeconds(0.2f);
		scroll.verticalNormalizedPosition = 1;
	}
 
	public void SetScrollTop() 
	{
		scroll = gameObject.transform.FindChild("ItemList").GetComponent<ScrollRect>();
		StartCoroutine(waitAndMove());
	}
	
	private void clearChildren()
	{
		foreach (Transform n in _itemListContent.transform) {
			// Destroy takes effect at the end of the frame, so the old rows still exist while the
			// new ones are added.
			Destroy(n.gameObject);
		}
	}
	
	private void createItemList()
	{
		clearChildren();
		foreach (string setting in SettingList)
		{
			_itemName.text = setting;
			GameObject item = SetChild(_itemListContent, _itemNode).gameObject;
			Button clickable = item.GetComponent<Button>();
			string nameText = setting;
			// Each row captures its label at build time, and that label picks the branch in
			// ItemSetting. The toggle direction comes from UserManager, not from the label.
			clickable.onClick.AddListener(() => ItemSetting(item,  nameText));
		}

        foreach (var dic in ScenarioPersonalitySettings)
        {
            // Scenario rows show the server text and pass their scenario key to the action.
            _itemName.text = dic.Value;

            var item = SetChild(_itemListContent, _itemNode).gameObject;
            var clickable = item.GetComponent<Button>();
            var scenarioName = dic.Key;
            clickable.onClick.AddListener(() => RunScenarioSettings(scenarioName));
        }
	}
	
	public Transform SetChild(GameObject parent, GameObject child, string name = null){
 
		GameObject c = Instantiate(child);
		c.transform.SetParent (parent.transform);
		Debug.Log(c.GetComponent<RectTransform>().sizeDelta);
		// Every clone is forced to 300 by 100, whatever the template's size.
		c.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
		c.transform.localPosition = new Vector3 (0, 0, 0);
		c.transform.localScale = new Vector3(1, 1, 1);
		c.name =  name != null ? name : child.name;
 
 		return c.transform;
	}

	private void ItemSetting(GameObject node, string name)
	{
		// Rows whose label starts with the name prefix do nothing.
		if (name.StartsWith(UserName)){}
		else if (name.StartsWith(BGM))
		{
			var x = node.transform.FindChild("SettingText").GetComponent<Text>();
			// Example: when BGM is 1, the row shows "BGM : OFF", 0 is saved and the music stops;
			// any other value turns it on and plays the Main BGM.
			if (ManagerList.UserManager.BGM == 1) // on←この状態からオフにするとき
			{
				x.text = BGM + onOff[0]; // off
				ManagerList.UserManager.SaveBGM(0);
				BGMManager.GetInstance().Stop();
			} else {
				x.text = BGM + onOff[1]; // on
				ManagerList.UserManager.SaveBGM(1); // on
				BGMManager.Instance.Play(BGMManager.Type.Main);
			}
			
		}
		else if (name.StartsWith(SE))
		{
			var x = node.transform.FindChild("SettingText").GetComponent<Text>();
			if (ManagerList.UserManager.SE == 1) {
				x.text = SE + onOff[0];
				ManagerList.UserManager.SaveSE(0);
			} else {
				x.text = SE + onOff[1];
				ManagerList.UserManager.SaveSE(1);
			}
		}
		else if (name.StartsWith(Voice))
		{
			var x = node.transform.FindChild("SettingText").GetComponent<Text>();
			if (ManagerList.UserManager.Voice == 1) {
				x.text = Voice + onOff[0];
				ManagerList.UserManager.SaveVoice(0);
			}
			else{
				x.text = Voice + onOff[1];
				ManagerList.UserManager.SaveVoice(1);
			}

		}
		else if (name.Equals(Return))
		{
			onBackButtonClicked();
		}
	}
	
	public void onBackButtonClicked()
	{
		ManagerList.PopupManager.CloseSetting();
	}

    private void RunScenarioSettings(string scenarioName)
    {
        // The scenario runs only after the Main scene has finished loading.
        ManagerList.SceneTransManager.MoveSceneAndReserveAction("Main", () => {
            ManagerList.RalvaliaGateway.RunScenario(scenarioName);
        });
    }

    public void ParseJsonResultForPersonality(string jsonString)
    {
        ScenarioPersonalitySettings.Clear();
        
        // Expects a JSON array of objects, each with "text" and "scenario".
        var json = (IList)Json.Deserialize(jsonString);
        int count = 0;
        foreach (IDictionary parameter in json) {
            // 先頭行はユーザ情報(氏名)
            if (count == 0) {
                // The first entry's text must contain a ':'. The part after the first ':' is saved
                // as the user name, e.g. "名前:X" saves "X". Only index 1 is used, so anything after
                // a second ':' is dropped.
                string[] params_arr = parameter["text"].ToString().Split(':');
                UpdateUserName(params_arr[1]);
                count++;
            }
            // The first entry is also added as a row. Dictionary.Add throws on a repeated scenario
            // key.
            ScenarioPersonalitySettings.Add(parameter["scenario"].ToString(), parameter["text"].ToString());
        }
    }

    private void UpdateUserName(string userName)
    {
        ManagerList.UserManager.SaveName(userName);
    }
}
