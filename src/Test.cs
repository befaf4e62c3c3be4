/*
 * At start, builds a VedioPlayer on this object's material, asks the preview utility to query the
 * video list and lay out the icons, then asks the player each frame to refresh its video texture.
 */
using UnityEngine;

public class Test : MonoBehaviour {
	private static bool inited=false;
	private static string pathOne="/mnt/sdcard/360ue012_overunder.mp4";
	private static string pathTwo="/mnt/sdcard/360ue012_overunder.mp4";
	private static string curPath=pathOne;
	private static VedioPlayer player;
	private float times;
	private bool isToPlay;

	void Start () {

		player =new  VedioPlayer (GetComponent<Renderer>().material);
		VedioPreviewUtil.queryVedioInfo();
		VedioPreviewUtil.initPreviewOnPlane (gameObject,player);
		inited = true;

	}
	
	void Update () {
		if (player != null) {
			player.updateVedioImage();
			
		}
	}
}
