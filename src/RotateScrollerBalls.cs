/*
 * Spins the child that matches the scroller's target index and eases the previously selected child
 * back to a default orientation. A coroutine polls the index each frame and resets the spin speed
 * when it changes. Update rotates the selected child, which speeds up gradually, and can leave
 * child zero still.
 */
using UnityEngine;
using System.Collections;

public class RotateScrollerBalls : MonoBehaviour {

	public Vector3 rotationSpeed = new Vector3(4.0f, 2.5f, 0.66f);
	public float lerpRotationFactor = 1.0f;
    public Vector3 defaultRotation;
    public bool dontRotateFirst;
	
	Transform[] items;
	int selectedBall;
	int prevSelectedBall;
	Vector3 selectedRotationSpeed;
	Vector3 vZero;

    Quaternion ident;

	Scroller scroller;
	void Awake(){

		scroller = GetComponent<Scroller>();

		Transform t = transform;
		items = new Transform[t.childCount];
		for(int i=0; i<items.Length; i++){
			items[i] = t.GetChild(i);
		}

		selectedBall = 0;
		// -1 marks no earlier selection, so Update skips easing until the index first changes.
		prevSelectedBall = -1;
		vZero = Vector3.zero;
        ident = Quaternion.Euler(defaultRotation);
	}

	void HandleItemSelected(int index){
		if(index!=selectedBall){
			prevSelectedBall = selectedBall;
			selectedBall = index;
			// Zeroing the speed makes the newly selected ball spin up from rest.
			selectedRotationSpeed = vZero;
		}
	}

	void OnEnable(){
		// Stopping first keeps a re-enable from starting a second polling loop.
		StopCoroutine("UpdateTargetIndex");
		StartCoroutine("UpdateTargetIndex");
	}

	IEnumerator UpdateTargetIndex(){

		do{
			yield return null;

			// Ideally there would be an event when the view scrolling finishes,
			// but this is still cheaper than doing heavier processing on every frame.
			HandleItemSelected(scroller.GetSceneTargetIndex());

		}while( gameObject.activeSelf );
	}

	// Update is called once per frame
	void Update () {

        if (prevSelectedBall != -1) {
            if (!dontRotateFirst || prevSelectedBall != 0) {
                items[prevSelectedBall].localRotation = Quaternion.Lerp(items[prevSelectedBall].localRotation,
                        ident,
                        Time.deltaTime * lerpRotationFactor);
            }
		}

        if (!dontRotateFirst || selectedBall != 0) {
            items[selectedBall].Rotate(selectedRotationSpeed * Time.deltaTime, Space.Self);
            // Each frame closes the fraction deltaTime*lerpRotationFactor of the gap, e.g. 0.016
            // at 60 fps with factor 1.
            selectedRotationSpeed = Vector3.Lerp(selectedRotationSpeed, rotationSpeed, Time.deltaTime * lerpRotationFactor);
        }
		
	}
}
