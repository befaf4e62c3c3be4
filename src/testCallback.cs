using UnityEngine;

public class testCallback : MenuCallback {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	/// <summary>
	/// Toggles the thumbnail menu; hiding it while playing dims the room.
	/// </summary>
	public override void ReceiveMenuCallback (params string[] info){
		Debug.Log("on ReceiveMenuCallback");
		if(!VedioPreviewUtil.isVedioIconOnShow()){
			VedioPreviewUtil.fadeIn();
		}else{
			VedioPreviewUtil.fadeOut();
		}
	}
}
public enum MenuState {Hidden,Show,ShowSecondState}
