/*
 * Drives a progress bar through the shader float "_PercentageFilled", which Update pushes only
 * after setPercentage flags a change. In video mode, onExit seeks the shared player to the stored
 * percentage. Otherwise, setPercentage clamps the value to 0..1 and applies it as a distortion k2
 * value.
 */
using UnityEngine;

public class VedioProcessBar : MonoBehaviour {
	public bool  isVideo=true;
	protected float percentage;
	protected bool percentageNeedChange;
	private Material mat;
	protected float standardTransparency = 0.2f;
	protected float filledTransparency = 0.3f;
	
	protected float selectedTime;
	protected float SELECTE_TIME_SPAN=1;
	protected bool isOnSelecte;
	protected float lastPercetage=-1000;
	protected float selectDalta=0.2f;


	void Start () {
		mat = GetComponent<Renderer>().material;
		mat.SetFloat("_Transparency", standardTransparency);
		mat.SetFloat("_FilledTransparency", standardTransparency + filledTransparency);
		mat.SetFloat("_PercentageFilled", percentage);	
	}

	
	void Update () {
		if (percentageNeedChange) {
			mat.SetFloat("_PercentageFilled", percentage);
			percentageNeedChange=false;
			
		}
	}
	
	public void setPercentage(float percent){		
		percentage=percent;
		if (!isVideo) {
						// A value of 1.4 becomes 1 and -0.2 becomes 0; the stored percentage
						// itself stays unclamped.
						float v=Mathf.Min(Mathf.Max (percent,0.0f),1.0f);
						DistorCtrlManager.setk2(v);
						CDistortion.setKValue(v,false);
				}
		percentageNeedChange=true;
	}
	
	public float getPercentage(){
		return percentage;
	}

	protected void onEventCall(){
		if (isVideo) {
			VedioPreviewUtil.seekTo(percentage);	
		}
	}
	
	public void onExit(){
		onEventCall();
	}
}
