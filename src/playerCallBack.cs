/*
 * A menu action that toggles the shared player between play and pause.
 */
using UnityEngine;

public class playerCallBack :MenuCallback {

	public override void ReceiveMenuCallback (params string[] info){
		VedioPreviewUtil.startPlayer();
	}
}
