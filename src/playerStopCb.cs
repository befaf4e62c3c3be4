/*
 * A menu action that stops the shared player and restores the idle screen texture.
 */
using UnityEngine;

public class playerStopCb : MenuCallback {

	public override void ReceiveMenuCallback (params string[] info){
		VedioPreviewUtil.stopPlayer();
	}
}
