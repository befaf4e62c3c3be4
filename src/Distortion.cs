/*
 * Blits the camera image through mat only when a material is assigned.
 */
using UnityEngine;



public class Distortion : MonoBehaviour {
    public Material mat=null;
	// Use this for initialization
	void Start () {
	
	}

 
	void OnRenderImage(RenderTexture source, RenderTexture dest)
	{
		if (mat != null)
		{
			Graphics.Blit(source, dest,  mat );
		}
	}


}
