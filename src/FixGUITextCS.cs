using UnityEngine;

using ArabicSupport;

public class FixGUITextCS : MonoBehaviour {
	public string text;
	
	public bool tashkeel = true;  
	public bool hinduNumbers = true; 
	
	// Use this for initialization
	void Start () {
	
		// Needs a GUIText on this object. Conversion happens only at Start.
		gameObject.GetComponent<GUIText> ().text = ArabicFixer.Fix (text, tashkeel, hinduNumbers);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
