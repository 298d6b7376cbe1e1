/*
 * Drives the character's spoken output. Text is queued with AddSpeech, and every 0.1 s Update asks
 * the AITalk gateway to synthesize audio for the first entry still lacking it, then starts the
 * head entry when nothing is speaking. Synthesized bytes arrive through SetSpeechData, which
 * attaches them to the first entry without audio. OnSpeakFinished removes the head, resets the
 * behavior state, opens the follow-up UI for that entry's type and notifies registered
 * ISpeechListeners. With the user's Voice setting at 0, text is shown without synthesis or audio.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class SoundManager : MonoBehaviour {
        private SpeechQueue SQueue;
        private AITalkGateway AITalk;
        private AITalkVoicePlayer Player;

        public bool IsSpeaking { get; set; }
        private string CurrentUtterance = String.Empty;

        private GameObject HitomiSpeaker;
        private AudioSource audioSource;
        private AudioClip recVoiceClip;
        
        private byte[] CurrentSpeechSound;

        private float UpdateInterval = 0.1f;
        private float TimeElapsed;

        private List<ISpeechListener> speechListenerList = new List<ISpeechListener>();

        public AudioClip LaughterVoice;
        
        // Use this for initialization
        private void Awake() {
                // The first instance registers itself in DontDestroyManager. A later object with
                // the same name destroys itself and returns before it can replace
                // ManagerList.SoundManager.
                if (DontDestroyManager.IsExist(gameObject.name)) {
                        Debug.Log("is exist sound");
                        Destroy(gameObject);
                        return;
                }
                DontDestroyOnLoad (gameObject);
                DontDestroyManager.AddDontDestroyObject(gameObject);

                ManagerList.SoundManager = this;
                IsSpeaking = false;
        }

        /// <summary>
        /// AITalkGateway and AITalkVoicePlayer must sit on this same GameObject, and a
        /// HitomiSpeaker object with an AudioSource must exist in the scene when Start runs.
        /// </summary>
        void Start () {
                SQueue = new SpeechQueue ();
                AITalk = this.GetComponent<AITalkGateway> ();
                Player = this.GetComponent<AITalkVoicePlayer> ();

                HitomiSpeaker = GameObject.Find ("HitomiSpeaker");
                audioSource = GameObject.Find("HitomiSpeaker").GetComponent<AudioSource> ();

                if (ManagerList.UserManager.BGM == 1) {
                        BGMManager.Instance.Play(BGMManager.Type.Main);
                }

                SetSpeechRecognitionPlugin();
        }
        
        /// <summary>
        /// Runs the two speech steps at most once per 0.1 s instead of every frame; at 60 fps that
        /// is about every sixth frame. Time beyond the interval is dropped when TimeElapsed resets
        /// to 0.
        /// </summary>
        void Update() {
                TimeElapsed += Time.deltaTime;
                if (TimeElapsed >= UpdateInterval) {
                        synthesizeSpeech();
                        generateSpeech();
                        TimeElapsed = 0;
                }
        }

        
        /// <summary>
        /// Waits the clip's length in seconds, then runs the action.
        /// </summary>
        IEnumerator waitForSound(AudioClip clip,System.Action action){
                yield return new WaitForSeconds(clip.length);
                action();
        }
        
        public void StopSound() {
                audioSource.Stop();
        }

        public int GetSQueueCount() {
                return SQueue.Count();
        }

        public string GetCurrentSpeechType() {
                return SQueue.GetContentType();
        }       
        
        public void AddSpeechListener(ISpeechListener listener) {
                speechListenerList.Add(listener);
        }

        //Speech recognition
        private void SetSpeechRecognitionPlugin() {
        }

        //called when button pushed
        public void StartSpeechRecognition() {
        }

        public void StopSpeechRecognition() {
        }

        //Called by othe plugin
        public void RecognitionDone(string result) {
                ManagerList.UIManager.EndAndroidSpeechRecognition(result);
        }

        /// <summary>
        /// Swaps in a fresh AudioSource with default settings; later StopSound calls act on the new
        /// one.
        /// </summary>
        public void ResetAudio() {
                Destroy(audioSource);
                audioSource = HitomiSpeaker.AddComponent<AudioSource>();
        }


        /// <summary>
        /// Records 4 s from the first microphone at 44100 Hz without looping, and waitAndReplay
        /// plays it back after those same 4 s. At least one device must exist, or indexing
        /// Microphone.devices[0] throws.
        /// </summary>
        public void RecVoice() {
                recVoiceClip = Microphone.Start(Microphone.devices[0], false, 4, 44100);
                StartCoroutine(waitAndReplay());
        }


        private IEnumerator waitAndReplay() {
                yield return new WaitForSeconds(4);
                audioSource.PlayOneShot(recVoiceClip);
        }

        /// <summary>
        /// Requires a prior RecVoice. It reads 44100 samples, which is one second at the recording
        /// rate, and logs each one before replaying the clip.
        /// </summary>
        public void PlayVoice() {
                float[] samples = new float[44100];
                recVoiceClip.GetData(samples, 0);
                foreach(float f in samples) {
                        Debug.Log(f);
                }
                audioSource.PlayOneShot(recVoiceClip);
        }

        
        //Add a new speech to queue
        public void AddSpeech(string content, string type) {
                // Uses -1 for all four tuning values, the same values the Speech constructor sets.
                AddSpeech(content, type, -1f, -1f, -1f, -1f);
        }

        /// <summary>
        /// Empty text is neither logged nor queued. Other text enters the dialog log under the
        /// bot's default name before it is queued, so the log shows it before it is spoken.
        /// </summary>
        public void AddSpeech(string content, string type, float pitch, float range, float rate, float volume) {
                if (content.Length == 0) {
                        return;
                }
                ManagerList.DialogManager.AddSpeechLog(ManagerList.UserManager.GetBotDefaultName(), content);
                SQueue.Add(content, type, pitch, range, rate, volume);
        }

        public void Say() {
        }
        
        //Synthesize speech and put to voice
        void synthesizeSpeech() {
                // Nothing is synthesized when voice is off, when the queue is empty, or while the
                // gateway reports IsAsking.
                if (ManagerList.UserManager.Voice == 0) {
                        return;
                }
                
                if (SQueue.IsEmpty()) {
                        return;
                }
                
                if (AITalk.IsAsking) {
                        return;
                }
                
                // Picks the first queued entry without audio, not necessarily the head. Because
                // SetSpeechData fills that same first voiceless entry, synthesized audio must come
                // back in request order. The preset types override tuning: "HighVoice" sends pitch
                // 2 and leaves the rest at -1, while other types send the entry's own values.
                SpeechQueue.Speech item = SQueue.GetNoVoiceSpeech();
                if (item != null) {
                        switch (item.Type) {
                        case "HighVoice":
                                AITalk.TextToSpeach(item.Content, 2f, -1, -1, -1);
                                break;
                        case "LowVoice":
                                AITalk.TextToSpeach(item.Content, 0.5f, -1, -1, -1);
                                break;
                        case "FastVoice":
                                AITalk.TextToSpeach(item.Content, -1, -1, 4f, -1);
                                break;
                        case "IntonedVoice":
                                AITalk.TextToSpeach(item.Content, 1.2f, 1.5f, -1, -1);
                                break;
                        default:
                                AITalk.TextToSpeach(item.Content, item.Pitch, item.Range, item.Rate, item.Volume);
                                break;
                        }
                }
        }


        //Generate hitomi speech
        void generateSpeech() {
                // Starts the head entry only when nothing is speaking and no utterance is being
                // displayed.
                if (SQueue.IsEmpty()) {
                        return;
                }
                
                if (IsSpeaking) {
                        return;
                }
                
                if (ManagerList.UIManager.IsHitomiUtteranceDisplaying) {
                        return;
                }
                
                SpeechQueue.Speech speech = SQueue.GetSpeech();
                // With voice off, the text is shown and IsSpeaking is set without any audio. The
                // entry stays at the head until OnSpeakFinished removes it.
                if (ManagerList.UserManager.Voice == 0) {
                        IsSpeaking = true;
                        CurrentUtterance = speech.Content;
                        CurrentSpeechSound = speech.SpeechVoice;

                        // Slipping keeps its own behavior; in any other state, Speaking is set
                        // while the character speaks.
                        if (!ManagerList.BehaviorManager.CheckCurrentState(BehaviorManager.Slipping)) {
                                ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Speaking;
                        }

                        ManagerList.UIManager.SetHitomiUtterance(speech.Content);
                        return;
                }
                
                // With voice on, the head waits here until its audio has been attached, so a later
                // entry whose audio arrived first can't overtake it.
                if (speech.SpeechVoice == null) {
                        return;
                }
                
                IsSpeaking = true;
                CurrentUtterance = speech.Content;
                CurrentSpeechSound = speech.SpeechVoice;
                if (!ManagerList.BehaviorManager.CheckCurrentState(BehaviorManager.Slipping)) {
                        ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Speaking;	
                }
                
                Player.PlaySound(speech.SpeechVoice);
                ManagerList.UIManager.SetHitomiUtterance(speech.Content);
        }

        /// <summary>
        /// Stops playback, and only in the Main scene also stops the utterance display. IsSpeaking
        /// and the queue are left unchanged.
        /// </summary>
        public void StopSpeak() {
                if (!IsSpeaking) return;
                
                Player.StopSpeak();
                
                if (ManagerList.SceneTransManager.GetActiveScene() == SceneTransManager.SceneName.Main) {
                        ManagerList.UIManager.StopHitomiUtteranceDisplay(CurrentUtterance);
                }           
        }
        
        public void ClearSpeechQueue() {
                SQueue.Clear();
        }
        
        
        //Called when speech is finished
        public void OnSpeakFinished() {
                // IsSpeaking clears 0.05 s later, so generateSpeech can't start the next entry
                // during that gap.
                StartCoroutine(waitForSpeechInterval());
                // The type is read before Delete because it belongs to the entry that just
                // finished.
                string speechType = SQueue.GetContentType();
                
                SQueue.Delete();
                ManagerList.BehaviorManager.CurrentBehavior = BehaviorManager.Nothing;
                ManagerList.BehaviorManager.IsBehaviorRunning = false;

                // Outside the Main scene this early return skips both the follow-up UI and the
                // listener notification.
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Main") {
                        return;
                }

                switch(speechType) {
                case "Question":
                        ManagerList.UIManager.DisplayAnswerForm(String.Empty);
                        break;
                case "TouchPanel":
                        ManagerList.PopupManager.PopupChoicePanel();
                        break;
                default:
                        // Switches to the recognizer only when no local scenario is running,
                        // nothing else is queued and the user chose speech input.
                        if (!ManagerList.LocalScenarioManager.IsRunning() && SQueue.Count() == 0 && ManagerList.UserManager.InputType == UserManager.SPEECH_INPUT) {
                                ManagerList.UIManager.SetRecognizerMode();
                        }
                        break;
                }
                
                listenerProcess();
        }
                
        IEnumerator waitForSpeechInterval() {
                yield return new WaitForSeconds(0.05f);
                IsSpeaking = false;
        }

        /// <summary>
        /// Listeners are notified in the order they registered.
        /// </summary>
        private void listenerProcess() {
                foreach(ISpeechListener l in speechListenerList) {
                        l.OnSpeechFinished();
                }
        }
        

        //Return if speech synthesis is doing or not
        public bool HasSpeechActivity() {
                // Also true during the 0.05 s after a finish, because IsSpeaking is cleared late.
                if (IsSpeaking || SQueue.Count() > 0) {
                        return true;
                }
                return false;
        }
        
        public void SetSpeechData(byte[] data) {
                SQueue.SetVoice(data);
        }

        /// <summary>
        /// Replays the audio of the last entry that started. With voice off, that entry may have no
        /// audio, and then nothing plays.
        /// </summary>
        public void ReplaySpeechData() {
                if (CurrentSpeechSound == null) {
                        return;
                }
                Player.PlaySound(CurrentSpeechSound);
        }       
}
