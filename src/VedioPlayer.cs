/*
 * Wraps a static Java media player reached through Android JNI, which renders video into a Unity
 * texture whose native id is passed to the Java side. The constructor hands the player the current
 * activity. initVedioDataSource loads a path, allocates a texture at the video's size and puts it
 * on the material. play, pause and seekTo act only while isInited is set, and after stop frees the
 * texture, play and seekTo first reload curPath. updateVedioImage has to be called every frame so
 * the Java side refreshes the texture.
 */
using UnityEngine;
public class VedioPlayer{
	protected Material mVedioMat;
	protected AndroidJavaClass nativePlayer;
	protected Texture2D nativeTexture;
	protected bool  isInited;
	protected bool  isStop;
	protected bool  isPlay;
	protected int  texWidth=1024;
	protected int texHeight=1024;
	protected string curPath;
	
	public VedioPlayer(Material vedioMat){
		this.mVedioMat=vedioMat;
		AndroidJavaClass javaplayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");      
		AndroidJavaObject jo=javaplayer.GetStatic<AndroidJavaObject>("currentActivity");       
		
		nativePlayer = new AndroidJavaClass ("demo.mediatex.TexMedia");
		nativePlayer.CallStatic("initContext",jo);
		isInited=true;
	}

	public void initVedioDataSource(string path){
		// isInited stays false during the reload, so updateVedioImage and the guarded calls skip
		// the player until the new texture id has been handed over.
		isInited=false;
		isPlay=false;
		nativePlayer.CallStatic ("initMedia",path);
		
		Debug.Log("initMedia");

		texWidth = nativePlayer.CallStatic<int>("getVedioWidth");
		texHeight = nativePlayer.CallStatic<int>("getVedioHeight");

		if (nativeTexture != null) {
						Object.Destroy (nativeTexture);
						nativeTexture = null;
				}
		Debug.Log ("deleteTexture");

		// texWidth and texHeight start at 1024 but have just been replaced by the video's own
		// size, so a 1920x1080 video gets a 1920x1080 RGB565 texture with no mipmaps.
		nativeTexture = new Texture2D(texWidth, texHeight, TextureFormat.RGB565, false);
		mVedioMat.mainTexture = nativeTexture;
		int id = nativeTexture.GetNativeTextureID();
		
		nativePlayer.CallStatic ("initVedioQuat",id);
		Debug.Log ("initVedioQuat");
		curPath=path;
		isStop=false;
		isInited=true;
	}
	
	public void play(){
		if (isInited) {
			// After stop, the texture is gone, so the last path is loaded again before playback
			// resumes.
			if(isStop && curPath !=null){
				initVedioDataSource(curPath);
				isStop=false;
			}

			nativePlayer.CallStatic ("play");
			isPlay=true;
		} else {
			Debug.LogError ("nativePlayer initError");
		}
	}
	
	public void pause(){
		if (isInited) {
			nativePlayer.CallStatic ("puase");
			isPlay=false;
		} else {
			Debug.LogError ("nativePlayer initError");
		}
	}

	public void  seekTo(float percent){
		if (isInited) {
			if(isStop && curPath !=null){
				initVedioDataSource(curPath);
				isStop=false;
			}
			nativePlayer.CallStatic ("seekTo",percent);
		} else {
			Debug.LogError ("nativePlayer initError");
		}
	}

	public void stop(){
		if (isInited) {
			nativePlayer.CallStatic ("stop");

			if (nativeTexture != null) {
				// The id is read from the material, which still holds the texture; the texture is
				// then destroyed, as a reload allocates a new one.
				nativePlayer.CallStatic ("deleteTexture",mVedioMat.mainTexture.GetNativeTextureID());
				Object.Destroy (nativeTexture);
				nativeTexture = null;
			}
			
			Debug.LogError ("deleteTexture");
			isPlay=false;
			isStop=true;
		} else {
			Debug.LogError ("nativePlayer initError");
		}
	}
	
	public void updateVedioImage(){
		if (!isInited)
						return;
		nativePlayer.CallStatic ("updateTex");
	}

	public string getPlayPath(){
		return curPath;
	}
	
	public bool isPlaying(){
		return isPlay;
	}

	public int getDuration(){
		if (nativePlayer != null) {
			return nativePlayer.CallStatic<int>("getDuration");
		}
		return 0;
	}

	public void setVolume(float percent){
		if (nativePlayer != null) {
			nativePlayer.CallStatic("setVolume",percent);
		}
	}

	public void initContext(AndroidJavaObject context){
		if (nativePlayer != null) {
			nativePlayer.CallStatic("initContext",context);
		}
	}
}
