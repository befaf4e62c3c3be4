using UnityEngine;
using UnityEngine.UI;

public class fps : MonoBehaviour {
	private int fpsc;
	private float timeSpan;
	private Text txt;
	// Use this for initialization
	void Start () {
		txt=GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		fpsc++;
		timeSpan+=Time.deltaTime;
		// Shows frames counted in the last second or so; the leftover time past one second is
		// dropped.
		if (timeSpan >= 1.0f) {
			timeSpan=0;
			txt.text="fps: "+fpsc;
			fpsc=0;
			timeSpan=0;
		}
	}
}
