/*
 * Mirrors the screen object's current main texture into this renderer's "_LightTex" slot whenever
 * it changes, and eases the material's "ambientValue" float between 1 and 0 over lightSwitchTime
 * seconds. setLightUp and setLightOff only set the requested state; updateLight does the ramping
 * each frame and stops once the value clamps and both flags agree.
 */
using UnityEngine;

public class RectLightEffect : MonoBehaviour {
	public GameObject screen;
	private Texture lightTex;
	public float lightSwitchTime = 1.5f;
	/// <summary>
	/// isAmbientOn is the state already reached and isAmbientSettingOn is the requested one; the
	/// ramp runs only while they differ.
	/// </summary>
	private bool isAmbientOn = true;
	private bool isAmbientSettingOn = true;
	private float ambientValue = 1;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		updateTex ();
		updateLight ();

	}

	private void updateTex(){
		if (screen != null && lightTex != screen.GetComponent<Renderer>().material.mainTexture) {
			lightTex=screen.GetComponent<Renderer>().material.mainTexture;
			GetComponent<Renderer>().material.SetTexture("_LightTex",lightTex);
		}
	}

	private void updateLight(){
		if (isAmbientOn != isAmbientSettingOn) {
			// When the lighting is on and is asked to go off, dir is -1 and the value falls. With
			// lightSwitchTime 1.5, a full ramp from 1 to 0 takes 1.5 seconds.
			float dir = isAmbientOn ? -1 : 1; 
			ambientValue += dir * Time.deltaTime / lightSwitchTime;
			if(ambientValue > 1){
				ambientValue = 1;
				isAmbientOn = isAmbientSettingOn;
			}
			if(ambientValue < 0){
				ambientValue = 0;
				isAmbientOn = isAmbientSettingOn;
			}
			
			GetComponent<Renderer>().material.SetFloat("ambientValue",ambientValue);
		}
	}

	public void setLightUp(){
			isAmbientSettingOn = true;
	}
	public void setLightOff(){
			isAmbientSettingOn = false;

		
	}


}
