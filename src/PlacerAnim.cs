/*
 * Animates four child meshes that slide from 2.5 times their start offset in to their parent's
 * origin while their vertex colours fade between two targets. SetFrame sets positions from an
 * externally driven factor; Update only advances the colour fade and disables itself when done.
 * Show fades in at speed 4; Stop sets a colour and after 0.6 seconds calls Hide, which fades alpha
 * to zero at speed 2 and so deactivates the object.
 */
using UnityEngine;

public class PlacerAnim : MonoBehaviour {
	Transform[] children;
	Vector3[] pos0, pos1;
	Color targetColor0, targetColor1;
	Color hideColor;
	Mesh[] meshes;
	Color[] colors;
	float speed;
	float factor;

	// Use this for initialization
	void Start () {
		children = new Transform[4];
		pos0 = new Vector3[children.Length];
		pos1 = new Vector3[children.Length];
		meshes = new Mesh[children.Length];

		for(int i=0;i<children.Length;i++) {
			children[i] = transform.GetChild(i);
			meshes[i] = children[i].GetComponent<MeshFilter>().mesh;
			pos0[i] = children[i].localPosition * 2.5f;
			pos1[i] = Vector3.zero;
		}
		// One colour array, sized from the first mesh, is written to every mesh, so the meshes
		// must share a vertex count.
		colors = new Color[meshes[0].vertexCount];
		enabled = false;
	}
	
	public void SetFrame(float factor) {
		gameObject.SetActive(true);
		for(int i=0; i<children.Length; i++) {
			children[i].localPosition = Vector3.Lerp( pos0[i], pos1[i], factor );
		}
	}
	
	public void Show(Color c0, Color c1) {
		gameObject.SetActive(true);
		SetFrame(0.0f);
		speed = 4.0f;
		targetColor0 = c0;
		targetColor1 = c1;
		SetMeshColor(targetColor0);
		factor = 0.0f;
		enabled = true;
	}

	public void Stop(Color c) {
		SetMeshColor (c);
		StartCoroutine ("StopCor");
	}

	System.Collections.IEnumerator StopCor(){
		yield return new WaitForSeconds (0.6f);
		Hide();
	}
	
	public void Hide() {
		speed = 2.0f;
		targetColor0 = GetMeshColor();
		hideColor = targetColor0;
		hideColor.a = 0.0f;
		targetColor1 = hideColor;
		factor = 0.0f;
		enabled = true;
	}

	public void HideImmediately() {
		factor = 1;
		SetMeshColor(targetColor1);
		enabled = false;
	}

	void OnDisable(){
		HideImmediately ();
	}
	
	void Update() {
		factor += Time.deltaTime * speed;
		if(factor < 1.0f) {
			// Using factor * 0.75 means the colour gets at most 75% of the way before the final
			// snap; at speed 4 after 0.1 s, factor 0.4 gives 0.3.
			SetMeshColor(Color.Lerp (targetColor0, targetColor1, factor * 0.75f));
		} else {
			SetMeshColor(targetColor1);
			enabled = false;
		}
	}

	void SetMeshColor(Color color){

		// Read before hard mode zeroes alpha, so only a requested alpha of zero deactivates the
		// object.
		bool invisible = color.a == 0;

		if (GameManager.Instance.useHardMode) {
			color.a = 0;
		}
		for(int i=0;i<colors.Length;i++) {
			colors[i] = color;
		}
		for(int j=0; j<meshes.Length; j++) {
			meshes[j].colors = colors;
			if (invisible) {
				gameObject.SetActive (false);
			}

		}
	}

	Color GetMeshColor() {
		return (colors[0]);
	}
}
