using UnityEngine;

public class ItemView : MonoBehaviour {

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Hides the item view at the end of the return animation by scaling it to zero.
    /// </summary>
    public void BackAnimationEnd() {
        this.gameObject.transform.localScale = new Vector3(0f,0f,0f);
    }
}
