/*
 * Drives a fill bar whose setPercentage routes the value by flag in priority order: isR, isB,
 * isEye, then !isVedio. R and B set distortion coefficients, with isKL choosing the k1 or k2
 * targets; eye mode sets head position offsets. The fill is drawn in Update, which also applies
 * the value as player volume whenever isVedio is set.
 */
using UnityEngine;

public class VolumeBar : MonoBehaviour {
	public bool  isR;
	public bool  isB;
	public bool isVedio=true;
	public bool isEye;
	public bool isWidth;
	public bool isKL=true;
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
			// Volume depends on isVedio alone, even when isR, isB or isEye has also routed the
			// value.
			if(isVedio){
				VedioPreviewUtil.setVolum(percentage);
			}
			
			percentageNeedChange=false;			
	
		}
	}
	
	public void setPercentage(float percent){	
		percentage=percent;
		percentageNeedChange=true;
		if(isR){
			// R and B scale by 0.05 before clamping, so 1 gives 0.05 and anything from 20 up caps
			// at 1.
			float v=Mathf.Min(Mathf.Max (percent*(0.05f),0.0f),1.0f);
			CDistortion.setROKValue(v,isKL);
			if(isKL){
			DistorCtrlManager.setrk1(v);
			}else{
				DistorCtrlManager.setrk2(v);
			}
		}else if(isB){
			float v=Mathf.Min(Mathf.Max (percent*(0.05f),0.0f),1.0f);
			CDistortion.setBOKValue(v,isKL);
			if(isKL){
			DistorCtrlManager.setbk1(v);
				}else{
				DistorCtrlManager.setbk2(v);
				}
		}else if(isEye){
			float v=Mathf.Min(Mathf.Max (percent,0.0f),1.0f);
			// Width mode maps 0..1 to 0..4 along z and height mode maps it to 0..8 along y; at 0.5
			// these give 2 and 4.
			if(isWidth){				
				BelvorixSDK.setHeadPos(new Vector3(0,0,4*v));
				DistorCtrlManager.setEyeWidth(4*v);
			}else{
				BelvorixSDK.setHeadPos(new Vector3(0,8*v,0));
				DistorCtrlManager.setEyeHight(8*v);
			}
		}else if(!isVedio){
			float v=Mathf.Min(Mathf.Max (percent,0.0f),1.0f);
			DistorCtrlManager.setk1(v);
			CDistortion.setKValue(v,true);
		}
	}
	
	public float getPercentage(){
		return percentage;
	}
	
	public void onExit(){
		onEventCall();
	}
	
	protected void onEventCall(){
		if (isVedio) {
			VedioPreviewUtil.setVolum(percentage);	
		}
	}
}
