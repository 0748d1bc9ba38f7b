using UnityEngine;

public class UnderwaterRay : MonoBehaviour {
	Transform trans;
	Vector3 startPos;
	Vector3 targetPos;
	Vector3 targetScale;
	float speed = 1;
	
	// Use this for initialization
	void Start () {
		this.trans = this.transform;
		this.startPos = this.trans.position;
		this.targetPos = this.startPos;
		this.targetScale = this.trans.localScale;

		// Subscribes at once if the timer exists; otherwise it waits one second before
		// subscribing.
		if (GameTimer.Instance != null) {
			Handle ();
		} else {
			this.Invoke("Handle", 1);
		}

	}
	
	void Handle () {
		GameTimer timer= GameTimer.Instance;
		timer.OnStep = (System.Action<int>)System.Delegate.Combine (timer.OnStep, new System.Action<int> (this.HandleStep));
	}
	
	void OnDestroy() {
		if (GameTimer.Instance != null) {
			GameTimer timer = GameTimer.Instance;
			// Removal works with a fresh delegate because delegates compare equal by target and
			// method.
			timer.OnStep = (System.Action<int>)System.Delegate.Remove(timer.OnStep, new System.Action<int> (this.HandleStep));
		}
	}

	void HandleStep(int stepNo) {
		// A new move is picked on steps 0, 4, 8 and so on.
		if ((stepNo % 4) == 0) {
			NextMove ();
		}
	}
	void NextMove () {
		speed = Random.Range (0.5f, 1.5f);
		// Only x wanders, within 1.5 units either side of the start; y and z keep their start
		// values.
		this.targetPos.x = Random.Range (this.startPos.x - 1.5f, this.startPos.x + 1.5f);
		this.targetScale = Random.Range (1.0f, 1.5f) * Vector3.one;
	}
	
	// Update is called once per frame
	void Update () {
		// The position moves at a steady rate of speed units per second until it reaches the
		// target.
		this.trans.position = Vector3.MoveTowards (this.trans.position, this.targetPos, Time.deltaTime * this.speed) ;
		// Lerp covers a deltaTime-times-speed fraction of the remaining gap each frame, so the
		// scale eases in and slows near its target.
		this.trans.localScale = Vector3.Lerp (this.trans.localScale, this.targetScale, Time.deltaTime * this.speed);
	}
}
