using ArabicSupport;
using UnityEngine;

public class SetArabicTextExample : MonoBehaviour {
	public string text;

	// Use this for initialization
	void Start () {
	
		// Shows raw and fixed text together. Passing false, false turns off tashkeel and Hindu
		// numerals.
		gameObject.GetComponent<GUIText> ().text = "This sentence (wrong display):\n" + text + "\n\nWill appear correctly as:\n" + ArabicFixer.Fix (text, false, false);

	}

	// Update is called once per frame
	void Update () {
	
	}
}
