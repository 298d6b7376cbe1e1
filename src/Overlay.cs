using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fade overlay. A blackout removes the Animator so the full black color is held, and FreeBlackout
/// (or the next flash or blackout) adds the Animator back.
/// </summary>
public class Overlay : MonoBehaviour {
        private Image overlayImage;
        private Animator overlayAnimator;

        private bool useBlackout;

        private void Awake() {
                overlayImage = GetComponent<Image>();
                overlayAnimator = GetComponent<Animator>();
        }
        // Use this for initialization
        void Start () {
        
        }
    
        // Update is called once per frame
        void Update () {
        
        }

        public void FlashOverlay() {
                addAnimator();
                gameObject.SetActive(true);
                Color c = GetComponent<Image>().color;
                overlayImage.color = new Color(c.r, c.g, c.b, 0.1f);
                overlayAnimator.Play("SceneStart");
        }

        public void BlackoutOverlay() {
                Debug.Log("blackout");
                addAnimator();
                gameObject.SetActive(true);
                Color c = overlayImage.color;
                overlayImage.color = new Color(c.r, c.g, c.b, 0.1f);
                overlayAnimator.Play("Blackout");
                useBlackout = true;
        }

        /// <summary>
        /// Called when the blackout animation ends. Removing the Animator stops it from overwriting
        /// the solid black.
        /// </summary>
        public void OnBlackedOut() {
                Debug.Log("on end");
                removeAnimator();
                // Destroy takes effect at the end of the frame, so the color set here still holds
                // once the Animator is gone.
                overlayImage.color = new Color(0f, 0f, 0f, 1f);
        }

        /// <summary>
        /// The controller is loaded from Resources/Animations/Overlay, so that asset must stay at
        /// that path.
        /// </summary>
        public void FreeBlackout() {
                addAnimator();
                useBlackout = false;
                overlayAnimator.Play("FreeBlackout");
        }

        /// <summary>
        /// Called when a fade finishes; it hides the overlay.
        /// </summary>
        public void OnOverlayFinished() {
                gameObject.SetActive(false);
        }

        public void SetActive(bool active) {
                gameObject.SetActive(active);
        }

        /// <summary>
        /// Adds the Animator only when a blackout has removed it.
        /// </summary>
        private void addAnimator() {
                if (overlayAnimator != null) return;
                overlayAnimator = gameObject.AddComponent<Animator>();
                overlayAnimator.runtimeAnimatorController = Resources.Load("Animations/Overlay", typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
        }

        private void removeAnimator() {
                Destroy(overlayAnimator);
        }
}
