/*
 * Fades a set of UI elements out and back in, and switches their raycast hits off and on.
 * StartFading turns off raycasts on the elements and buttons, then tweens a material's "_Color"
 * alpha from 1 to 0 over one second. RestoreValues sets the alpha straight back to 1 and lets the
 * buttons take raycasts again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeAlpha : MonoBehaviour {
	public GameObject[] elementsArray;
	public GameObject[] buttonsArray;
	// Use this for initialization
	void Start () {
		Debug.Log ("FADE ALPHA " + elementsArray.Length);
		// Text elements stop catching clicks from the first frame, so only buttons can block
		// input.
		for (int i=0; i<elementsArray.Length; i++) {
			if (elementsArray [i].GetComponent<Text> () != null) {
				elementsArray [i].GetComponent<Text> ().raycastTarget = false;
			}
		}
	}

	public void StartFading() {
		Material mat = null;
		// mat is overwritten on each pass, so the tween drives the material of the last element
		// that has a Text or Image.
		for (int i=0; i<elementsArray.Length; i++) {
			if (elementsArray [i].GetComponent<Text> () != null) {
				mat = elementsArray [i].GetComponent<Text> ().material;
				elementsArray [i].GetComponent<Text> ().raycastTarget = false;
			} else if (elementsArray [i].GetComponent<Image> () != null) {
				mat = elementsArray [i].GetComponent<Image> ().material;
				elementsArray [i].GetComponent<Image> ().raycastTarget = false;
			} 
		}
		for (int j=0; j<buttonsArray.Length; j++) {
			buttonsArray [j].GetComponent<Image> ().raycastTarget = false;
		}
		string colorToChange = "_Color";

		// The tween's name "fadeAlpha" lets iTween refer to it later, and each update writes the
		// new alpha into the shared material.
		iTween.ValueTo (gameObject, iTween.Hash ("name", "fadeAlpha",
			"from", 1f,
			"to", 0f,
			"time", 1f,
			"onupdatetarget", gameObject,
			"onupdate", (System.Action<object>)((newVal) => {
			Color tempR = mat.color;
			tempR.a = (float)newVal;
			mat.SetColor(colorToChange, tempR);
			return;
			}),
			"easetype", iTween.EaseType.easeOutQuint));
	}
	public void RestoreValues() {
		Material mat = null;
		// Alpha is reset on every element's material at once, with no tween.
		for (int i=0; i<elementsArray.Length; i++) {
			if (elementsArray [i].GetComponent<Text> () != null) {
				mat = elementsArray [i].GetComponent<Text> ().material;
			} else if (elementsArray [i].GetComponent<Image> () != null) {
				mat = elementsArray [i].GetComponent<Image> ().material;
			} 
			string colorToChange = "_Color";
			Color tempR = mat.color;
			tempR.a = 1f;
			mat.SetColor(colorToChange, tempR);
		}
		for (int j=0; j<buttonsArray.Length; j++) {
			buttonsArray [j].GetComponent<Image> ().raycastTarget = true;
		}

	}
}
