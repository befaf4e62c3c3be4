/*
 * Acts as an arrow control for the video picker. A selection event steps one icon, and while it
 * stays selected it fills its material and scrolls the icons continuously each frame. isPreQuad
 * chooses the direction.
 */
using UnityEngine;

public class VedioSel :SelIcon{
	public bool isPreQuad;
	
	
	protected override void  onEventCall (){
		if (isPreQuad) {
			VedioPreviewUtil.preIconMove();			
		}else{
			VedioPreviewUtil.nextIconMove();
		}
	}
	
	private void Update(){
		if (isSelected) {			
			GetComponent<Renderer>().material.SetFloat("_PercentageFilled",1);
			if(isPreQuad){
				VedioPreviewUtil.moveRight(Time.deltaTime);
			}else{
				VedioPreviewUtil.moveLeft(Time.deltaTime);
			}
			
		} else {
			GetComponent<Renderer>().material.SetFloat("_PercentageFilled",0);
		}
	}
}
