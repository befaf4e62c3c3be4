/*
 * Holds static state for a scrolling video picker and for the shared player. Titles, paths and
 * thumbnail bytes come from a Java helper over JNI, which initPVUtil sets up lazily; every query
 * method calls it first. initPreviewOnPlane builds one icon per title a single time, spaced 1.3
 * thumbnail widths apart. curIndex is the first of up to max_icon_num visible icons. preIconMove
 * and nextIconMove shift all icons by one spacing, while moveLeft and moveRight scroll them
 * continuously between startPosx and endPosx. fadeIn and fadeOut toggle the visible window and the
 * cinema lighting, and the player methods forward to curPlayer.
 */
using UnityEngine;

public class VedioPreviewUtil{
	protected static AndroidJavaObject playerActivityContext;
	protected static AndroidJavaClass previewUtil;
	public static GameObject preQuad;
	public static GameObject nextQuad;
	protected static GameObject[] vedioIcons;
	protected static GameObject vedioSel;
	protected static int max_icon_num=3;
	protected static int curIndex;
	protected static bool isOnShow;
	protected static VedioPlayer curPlayer;
	protected  static float startPosx;
	protected  static float endPosx;
	protected static int MAX_TITLE_LEN=13;
	protected static int moveSpeed=3;
	protected static GameObject cinemaRef;
	protected static GameObject screenRef;
	
	/// <summary>
	/// The activity and the Java class are fetched only on the first call, while the "home_theater"
	/// lookup is retried on every call until it is found.
	/// </summary>
	protected static void initPVUtil(){
		
		if (previewUtil == null) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			playerActivityContext=jc.GetStatic<AndroidJavaObject>("currentActivity");
			previewUtil=new AndroidJavaClass("demo.mediatex.TexVedioPreview");
		}
		if (cinemaRef == null) {
			cinemaRef=GameObject.Find("home_theater");
		}
	}
	
	public static GameObject[] initPreviewOnPlane(GameObject plane,VedioPlayer player){
		
		// Later calls return the cached icons, so the player and titles from the first call stay
		// in use.
		if (vedioIcons!=null) {
			return vedioIcons;		
		}
		curPlayer=player;
		// Relies on initPVUtil having already run, as Test does through queryVedioInfo, so that
		// playerActivityContext holds the activity.
		player.initContext(playerActivityContext);
		vedioSel=(GameObject)GameObject.Instantiate(Resources.Load("VedioSel") as GameObject);

		vedioSel.SetActive(false);
		
		string[] titles= getVedioTitles();
		
		Debug.Log("on showPreviewOnPlane"+titles.Length);
		
		vedioIcons=new GameObject[titles.Length];
		
		int count=0;
		foreach (string title in titles) {

			Debug.Log("title----------------------: "+title);
			vedioIcons[count]=(GameObject)GameObject.Instantiate(Resources.Load("VedioIcon") as GameObject);
			vedioIcons[count].SetActive(false);
			GameObject tvPicRef=vedioIcons[count].transform.FindChild("pvIcon").gameObject;
			GameObject tvTitleRef=vedioIcons[count].transform.FindChild("pvTex").gameObject;
			
			// Icon n moves right by n times 1.3 of its thumbnail's world width; with a width of 2,
			// icon 2 sits 5.2 units to the right.
			vedioIcons[count].transform.Translate(count*tvPicRef.transform.lossyScale.x*1.3f,0,0);
			try{
				tvPicRef.GetComponent<VedioIcon>().setVedio(getVedioPathByTitle(title),player);
				
				int width=getPVWidthByTitle(title);
				int height=getPVHeightByTitle(title);
				Texture2D tex=new Texture2D(width,height);
				tex.LoadImage(getPVBytesByTitle(title));
				tvPicRef.GetComponent<Renderer>().material.mainTexture=tex;
				
			}catch(System.Exception e){
				Debug.LogError("load image error on vedio path: "+getVedioPathByTitle(title));
				e.GetBaseException();
			}
			
			string showTitle=title;
			// With MAX_TITLE_LEN at 13, a 20-character title shows its first 13 characters
			// followed by "...".
			if(showTitle.Length>MAX_TITLE_LEN){
				showTitle=showTitle.Substring(0,MAX_TITLE_LEN)+"...";
			}
			tvTitleRef.GetComponent<TextMesh>().text=showTitle;
			count++;	
		}		
		// curIndex is still 0 on the first build, so the first max_icon_num icons are shown.
		fadeIn();
		// startPosx and endPosx mark the visible window: first icon and at most the third; an empty
		// list has no window.
		if (vedioIcons.Length == 0) {
			return vedioIcons;
		}
		startPosx=vedioIcons[0].transform.position.x;
		// With 5 icons, end is min(2, 4) = 2; with 2 icons, end is 1, and the window is narrower.
		int end=System.Math.Min(max_icon_num-1,vedioIcons.Length-1);
		endPosx=vedioIcons[end].transform.position.x;
		return vedioIcons;
	}

	public static void fadeOut(){
		if (vedioIcons == null) {
			return;		
		}
		// Only the window from curIndex up to curIndex + max_icon_num - 1 is hidden; the icons
		// outside it are already inactive.
		for (int i=curIndex; i<vedioIcons.Length; i++) {
			if(i-curIndex == max_icon_num) break;
			if(vedioIcons[i]==null) {continue;}
			vedioIcons[i].SetActive(false);
		}
		if (vedioSel != null) {
						vedioSel.SetActive (false);
				}
		isOnShow=false;
		// The lights go off only while a video is playing, and this call needs curPlayer to be
		// set.
		if (isPlaying () && cinemaRef) {
			cinemaRef.GetComponent<RectLightEffect>().setLightOff();				
		}

	}
	
	public static void fadeIn(){
		if (vedioIcons == null) {
			return;		
		}
		for (int i=curIndex; i<vedioIcons.Length; i++) {
			if(i-curIndex == max_icon_num) break;
			if(vedioIcons[i]==null) {continue;}
			vedioIcons[i].SetActive(true);

		}
		if (vedioSel != null) {
						Debug.LogError ("vedioSel.SetActive(true)");
						vedioSel.SetActive (true);
				}
		isOnShow=true;
		if (cinemaRef) {
			cinemaRef.GetComponent<RectLightEffect>().setLightUp();
		}
	}
	
	public static void preIconMove(){
		if (vedioIcons == null) {
			return;		
		}
		if (!isOnShow) {
			return;		
		}

		curIndex=curIndex-1;
		// At index 0 the index stays at 0 and nothing moves.
		if (curIndex < 0) {
			curIndex=0;		
			return;
		}
		vedioIcons [curIndex].SetActive (true);
		// The icon that drops off the right end of the window is hidden.
		if (vedioIcons.Length > curIndex + max_icon_num ) {
			vedioIcons[curIndex+max_icon_num].SetActive(false);
		}
		// Every icon shifts right by one spacing, so the newly shown icon lands in the first slot.
		for(int i=0;i<vedioIcons.Length;i++){
			if(vedioIcons[i] == null)continue;
			
			GameObject temp=vedioIcons[i];
			temp.transform.Translate(temp.transform.FindChild("pvIcon").gameObject.transform.lossyScale.x*1.3f,0,0);
		}
		
	}

	
	public static void nextIconMove(){
		if (vedioIcons == null) {
			return;		
		}
		if (!isOnShow) {
			return;		
		}
		curIndex=curIndex+1;
		// With 5 icons, curIndex can reach 2 at most; a step from 2 to 3 gives 6 > 5, so the index
		// is put back and nothing moves.
		if (curIndex+max_icon_num > vedioIcons.Length ) {
			curIndex=curIndex-1;	
			return;
		}
		if(vedioIcons[curIndex-1]!=null){
			vedioIcons[curIndex-1].SetActive(false);
						
		}
		if(vedioIcons.Length>curIndex+max_icon_num-1 && vedioIcons[curIndex-1] != null){
			vedioIcons[curIndex+max_icon_num-1].SetActive(true);	
		}
		for(int i=0;i<vedioIcons.Length;i++){
			if(vedioIcons[i] == null)continue;
			
			GameObject temp=vedioIcons[i];
			temp.transform.Translate(-temp.transform.FindChild("pvIcon").gameObject.transform.lossyScale.x*1.3f,0,0);
		}
	}

	/// <summary>
	/// Scrolls left continuously until the last icon reaches endPosx; icons passing startPosx are
	/// hidden, and curIndex becomes the icon after the last of them.
	/// </summary>
	public static void moveLeft(float timeSpan){
		if (vedioIcons.Length == 0 || vedioIcons [vedioIcons.Length - 1].transform.position.x <= endPosx) {
						return;
				}
		Debug.Log ("moveLeft");
		for (int i=0; i<vedioIcons.Length; i++) {
						if(vedioIcons[i] == null)continue;
						GameObject temp=vedioIcons[i];
			// The distance per frame is the thumbnail width times moveSpeed times timeSpan; a
			// width of 1 at speed 3 over a 0.02 s frame moves 0.06 units.
			temp.transform.Translate(-temp.transform.FindChild("pvIcon").gameObject.transform.lossyScale.x*moveSpeed*timeSpan,0,0);

						if(temp.transform.position.x < startPosx){
							curIndex=i+1;
							vedioIcons[i].SetActive(false);
						}else if(temp.transform.position.x<= endPosx){
							vedioIcons[i].SetActive(true);
						}
		}
	}
	
	public static void moveRight(float timeSpan){
		// Scrolling stops once the first icon is back at or to the right of startPosx.
		if (vedioIcons.Length == 0 || vedioIcons [0].transform.position.x >= startPosx) {
						return;
				}
		Debug.Log ("moveRight");
		// The loop runs from last to first, so curIndex ends on the lowest index still inside the
		// window.
		for (int i=vedioIcons.Length-1; i>=0; i--) {
			if(vedioIcons[i] == null)continue;
						GameObject temp=vedioIcons[i];
						temp.transform.Translate(temp.transform.FindChild("pvIcon").gameObject.transform.lossyScale.x*moveSpeed*timeSpan,0,0);
						
						if(temp.transform.position.x > endPosx){
							vedioIcons[i].SetActive(false);
						}else if(temp.transform.position.x >=startPosx){
							curIndex=i;
							vedioIcons[i].SetActive(true);
						}
	
				}
	}
	
	public static byte[] getPVBytesByTitle(string title){
		initPVUtil();
		return previewUtil.CallStatic<byte[]>("getTexByteByTitle",title);
	}
	
	public static int getPVWidthByTitle(string title){
		initPVUtil();
		return previewUtil.CallStatic<int>("getTexWidthBytTitle",title);
	}
	public	static int getPVHeightByTitle(string title){
		initPVUtil();
		return previewUtil.CallStatic<int>("getTexHeightByTitle",title);
	}
	
	public static void queryVedioInfo(){
		initPVUtil();
		Debug.LogError ("on queryVedioInfo");
		previewUtil.CallStatic("queryVedioInfo",playerActivityContext);
	}
	
	public static string[] getVedioTitles(){
		initPVUtil();
		return previewUtil.CallStatic<string[]>("getVedioTitles");
	}
	
	public int getVedioCount(){
		initPVUtil();
		return previewUtil.CallStatic<int>("getVedioCount");
	}
	public static string getVedioPathByTitle(string title){
		initPVUtil();
		return previewUtil.CallStatic<string>("getVedioPathByTitle",title);
	}
	
	public static bool isVedioIconOnShow(){
		return isOnShow;
	}
	
	/// <summary>
	/// Toggles between play and pause and returns the new state; it returns false when there is no
	/// player.
	/// </summary>
	public static bool startPlayer(){
		if (curPlayer != null) {
						if (!curPlayer.isPlaying ()){
								curPlayer.play ();
						}else{
								curPlayer.pause();
						}
						return curPlayer.isPlaying();
		}
		return false;
	}

	public static void seekTo(float percentage){
		if (curPlayer != null) {
				curPlayer.seekTo(percentage);
		}
	}
	public static int getCurDuration(){
		if (curPlayer != null) {
			return curPlayer.getDuration();
		}
		return 0;
	}

	/// <summary>
	/// Requires curPlayer to be set. After stopping, "screenplane" is found once and cached, and
	/// its texture is reset to the "main_screen" resource.
	/// </summary>
	public static void stopPlayer(){
		curPlayer.stop();
		if (screenRef == null) {
			screenRef=GameObject.Find("screenplane");
		}
		if (screenRef != null) {
			Debug.Log ("screenRef");
			screenRef.GetComponent<Renderer>().material.mainTexture= Resources.Load("main_screen") as Texture;
		}
	}
	
	public static void setVolum(float percent){
		curPlayer.setVolume(percent);
	}
	
	public static bool isPlaying(){
		return curPlayer.isPlaying ();
	}
	
}
