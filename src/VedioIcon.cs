/*
 * Starts a video after an icon has been selected for a dwell time, filling the icon's shader while
 * the time runs. setVedio supplies the path and player. Update then counts time while the flag is
 * set and calls onEventCall after the span. Unlike SelIcon, it clears its own selection after
 * firing, so it fires once until it is selected again.
 */
using UnityEngine;
using UnityEngine.VR;

public class VedioIcon : MonoBehaviour {
    protected bool isSelected = false;
    protected bool curSelectStatu = false;
    protected string vedioPath;
    protected VedioPlayer vedioPlayer;
    protected float selectedTime  = 0.0f;
    protected float standardTransparency = 0.0f;
    protected float filledTransparency = 0.3f;
    protected float percentage = 0.0f;
    /// <summary>
    /// Static, so every instance shares one 1.5 second span.
    /// </summary>
    protected static float SELECT_TIME_SPAN = 1.5f;
	void Start()
	{
		GetComponent<Renderer>().material.SetFloat ("_Transparency", standardTransparency);
		GetComponent<Renderer>().material.SetFloat ("_FilledTransparency", standardTransparency + filledTransparency);
		GetComponent<Renderer>().material.SetFloat ("_PercentageFilled", percentage);
	}
    void Update () { 
        if (isSelected)
        {
            if(!curSelectStatu)
            {
                curSelectStatu = true;
                selectedTime = 0.0f;
            }
            else
            {
                Debug.LogError("on vedioIcon Timeer path:"+vedioPath);
                selectedTime += Time.deltaTime;
				percentage = selectedTime / SELECT_TIME_SPAN;
                if (selectedTime > SELECT_TIME_SPAN)
                {
                    onEventCall();
                    curSelectStatu = false;
					// Clearing the flag here stops repeated firing while the selection stays.
					isSelected = false;
					percentage = 0.0f;
                }
                transform.GetComponent<Renderer>().material.SetFloat("_PercentageFilled", percentage);
            }
        }
        else
        {
            curSelectStatu = false;
            transform.GetComponent<Renderer>().material.SetFloat("_PercentageFilled", 0f);
        }
    }

    public void setToSelectedStatu()
    {
        Debug.LogError("setToSelectedStatu");
        isSelected = true;
    }

    public void setToUnSelecteStatu()
    {
        Debug.LogError("setToUnSelecteStatu");
        isSelected = false;
    }

    public void setVedio(string path, VedioPlayer player)
    {
        vedioPath = path;
        vedioPlayer = player;
    }

    protected void onEventCall()
    {
		// Without a player set through setVedio, firing does nothing.
		if (vedioPlayer == null)
		{
			return;
		}
		vedioPlayer.initVedioDataSource(vedioPath);
		vedioPlayer.play ();
		VedioPreviewUtil.fadeOut();
    }

    /// <summary>
    /// Loads encoded image bytes into the material's main texture, which must already be a
    /// Texture2D or the cast throws.
    /// </summary>
    public void setPreview(byte[] imageBytes)
    {
        ((Texture2D)gameObject.GetComponent<Renderer>().material.mainTexture).LoadImage(imageBytes);
    }
}
