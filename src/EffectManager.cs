/*
 * Emits touch particles. While the primary button or a touch is held, one tap particle is emitted
 * at the pointer every frame in a random palette colour. Holding longer than longTouchThr seconds
 * fires one 30-particle firework per press. Awake registers the instance in ManagerList so other
 * code can call EmitParticleAtRandomPlace.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager :MonoBehaviour {

	public GameObject particle;

	[SerializeField]
	public ParticleSystem tapEffect;

	[SerializeField]
	public ParticleSystem fireWork;

	Vector3 clickPosition;

	float touchStartTime;

	float longTouchThr = 2.0f;

	bool fireWorked;

	List<Color> colors = new List<Color>();

	void Awake() {
		ManagerList.EffectManager = this;
	}

	void Start() {
		colors.Add(new Color(1f, 0.6f, 0.8f));
		colors.Add(new Color(1f, 0.2f, 0.8f));
		colors.Add(new Color(0.2f, 0.6f, 1f));
	}

	void Update() {
		if (Input.GetMouseButtonDown(0)) {
			clickPosition = Input.mousePosition;
			// ScreenToWorldPoint reads z as the distance from the camera, so particles land 10
			// units in front of it.
			clickPosition.z = 10;
			EmitParticle(Camera.main.ScreenToWorldPoint(clickPosition), 1);
			touchStartTime = Time.realtimeSinceStartup;
			fireWorked = false;
		}
		// GetMouseButton is also true on the press frame, so that frame emits two particles.
		if (Input.GetMouseButton(0)) {
			clickPosition = Input.mousePosition;
			clickPosition.z = 10;
			EmitParticle(Camera.main.ScreenToWorldPoint(clickPosition), 1);
			if (Time.realtimeSinceStartup - touchStartTime > longTouchThr && !fireWorked) {
				EmitFireWork(Camera.main.ScreenToWorldPoint(clickPosition));
				fireWorked = true;
			}
		}
	}

	void EmitParticle(Vector3 position, int count = 1) {
		tapEffect.transform.position = position;
		// Random.Range with int bounds excludes the upper bound, giving an index from 0 to 2 here.
		tapEffect.startColor = colors[Random.Range(0, colors.Count)];
		tapEffect.Emit(count);
	}

	void EmitFireWork(Vector3 position) {
		fireWork.transform.position = position;
		fireWork.startColor = colors[Random.Range(0, colors.Count)];
		fireWork.Emit(30);
	}

	public void EmitParticleAtRandomPlace() {
		Debug.Log ("EmitPartcleAtRandomPlace");
		Vector3 position = new Vector3();
		// These world coordinates are used directly, with no screen conversion.
		position.x = Random.Range(-2.0f, 2.0f);
		position.y = Random.Range(-5f, 5f);
		position.z = 10;
		EmitParticle(position, 10);
	}

}
