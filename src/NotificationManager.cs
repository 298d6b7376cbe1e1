/*
 * Collects notifications parsed from JSON into a list and shows the newest one in a panel when the
 * notification button is clicked. Processing that shown notification saves its id in PlayerPrefs
 * under a general or a personal key, removes it from the list and credits its diamonds.
 * latestNotification and pulledNotificationIndex carry the shown entry from the click to the
 * processing step, so onNotificationButtonClicked must run before ProcessNotificationContent.
 * After every change, the button count is refreshed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NotificationManager : MonoBehaviour {
        private List<Notification> Notifications = new List<Notification>();
        private Notification latestNotification;
        private int pulledNotificationIndex;

        private GameObject NotificationButton;
        private Text NotificationCount;
        private Text NotificationButtonText;
        private Text NotificationContent;
        private bool sayDone = false;

        private string prefKey = "notification_key";
        private string prefKeyPersonal = "personal_notification_key";

        private void Awake() {
                NotificationButton = GameObject.Find("NotificationButton");
                NotificationCount = GameObject.Find("notificationCount").GetComponent<Text>();
                NotificationButtonText = GameObject.Find("notificationButtonText").GetComponent<Text>();
                NotificationContent = GameObject.Find("notificationContent").GetComponent<Text>();
                // Registers this instance so other managers reach it through
                // ManagerList.NotificationManager.
                ManagerList.NotificationManager = this;
        }
        // Use this for initialization
        void Start () {
        
        }
    
        // Update is called once per frame
        void Update () {
        
        }

        /// <summary>
        /// Expects a JSON object holding a "notification" array whose items carry id, content, type
        /// and diamond, and diamond must parse as an int or int.Parse throws. Items are appended,
        /// so repeated calls accumulate, and isPersonal tags every item from this call. For
        /// example, {"notification":[{"id":"7","content":"hi","type":"diamond","diamond":5}]} adds
        /// one entry worth 5 diamonds.
        /// </summary>
        public void ParseResult(string jsonString, bool isPersonal) {
                IDictionary dic = (IDictionary)MiniJSON.Json.Deserialize(jsonString);
                IList section = (IList)dic["notification"];
                if (section != null) {
                        foreach (IDictionary item in section) {
                                Notifications.Add(new Notification(
                                        item["id"].ToString(),
                                        item["content"].ToString(),
                                        item["type"].ToString(),
                                        int.Parse(item["diamond"].ToString()), isPersonal));
                        }                       
                }

                if (Notifications.Count != 0 && !sayDone) {
                }
                // Runs even when no array was found, so the count label always reflects the
                // current list.
                SetNotificationButton();
        }

        /// <summary>
        /// Reads the newest entry, the last one appended, without removing it, and records its
        /// index so ProcessNotificationContent removes that same entry later. Returns null when the
        /// list is empty.
        /// </summary>
        private Notification PullNotification() {
                if (Notifications.Count == 0) {
                        return null;
                }
                
                int index = Notifications.Count - 1;
                Notification notification = Notifications[index];
                pulledNotificationIndex = index;
                return notification;
        }

        /// <summary>
        /// The action buttons are shown only while notifications are pending, but the count label
        /// is set in every case, so it reads 0 after the last one is processed.
        /// </summary>
        public void SetNotificationButton() {
                if (Notifications.Count != 0) {
                        StartCoroutine(ManagerList.UIManager.ShowActionButtons());
                }
                NotificationCount.text = Notifications.Count.ToString();
        }

        /// <summary>
        /// latestNotification is set even when it is null, so a following
        /// ProcessNotificationContent returns at once for the no-news case.
        /// </summary>
        public void onNotificationButtonClicked() {
                Notification noti = PullNotification();
                latestNotification = noti;
                if (noti != null) {
                        NotificationContent.text = noti.content;
                        // Only the "diamond" type gets the first label; every other type and the
                        // empty case share the second.
                        if (noti.type == "diamond") {
                                NotificationButtonText.text = "受け取る";
                        }else {
                                NotificationButtonText.text = "閉じる";
                        }
                }else {
                        NotificationContent.text = "新しいお知らせはありません";
                        NotificationButtonText.text = "閉じる";
                }       
                ManagerList.PopupManager.PopupNotificationPanel();
        }

        /// <summary>
        /// Must follow onNotificationButtonClicked, which fills latestNotification and
        /// pulledNotificationIndex. The id goes to the personal or the general key according to the
        /// flag set in ParseResult.
        /// </summary>
        public void ProcessNotificationContent() {
                if (latestNotification == null) return;
                
                if (latestNotification.isPersonal) {
                        SaveLatestPersonalNotificationId();
                }else {
                        SaveLatestNotificationId();
                }
                // Entries that ParseResult appends between the click and this call go to the end,
                // so they don't shift the index captured at pull time.
                Notifications.RemoveAt(pulledNotificationIndex);
                if (latestNotification.type == "diamond") {
                        DiamondManager m = DiamondManager.Instance;
                        // Credits the notification's diamond count as DiamondManager.FreeCoin.
                        m.Increment(latestNotification.diamond, DiamondManager.FreeCoin, true, true);
                }
                SetNotificationButton();
        }

        /// <summary>
        /// Overwrites the stored id with the shown notification's id, and PlayerPrefs.Save writes
        /// it to disk immediately.
        /// </summary>
        public void SaveLatestNotificationId() {
                if (latestNotification == null) return;
                PlayerPrefs.SetString(prefKey, latestNotification.id);
                PlayerPrefs.Save();
        }

        public void SaveLatestPersonalNotificationId() {
                if (latestNotification == null) return;
                PlayerPrefs.SetString(prefKeyPersonal, latestNotification.id);
                PlayerPrefs.Save();
        }
        
        /// <summary>
        /// Returns "0" when no general id has been saved yet; the personal getter below does the
        /// same for its own key.
        /// </summary>
        public string GetLatestNotificationId() {
                return PlayerPrefs.GetString(prefKey, "0");     
        }
        
        public string GetLatestPersonalNotificationId() {
                return PlayerPrefs.GetString(prefKeyPersonal, "0");     
        }



        /// <summary>
        /// Plain data holder filled in ParseResult; type is compared against "diamond" to decide
        /// whether diamonds are credited.
        /// </summary>
        private class Notification {
                public string id;
                public string content;
                public string type;
                public int diamond;
                public bool isPersonal;

                public Notification(string id, string content, string type, int diamond, bool isPersonal) {
                        this.id = id;
                        this.content = content;
                        this.type = type;
                        this.diamond = diamond;
                        this.isPersonal = isPersonal;
                }
        }

}
