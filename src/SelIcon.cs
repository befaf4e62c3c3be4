/*
 * Fills an icon's shader over a dwell time while the icon is marked selected, then runs a subclass
 * action. Other code sets the flag through the two status setters, and Update advances the timer
 * and writes the fill fraction each frame. Firing clears only the timer state, so an icon held
 * selected fires again after every further span.
 */
using UnityEngine;

public abstract class SelIcon : MonoBehaviour {

    protected bool isSelected = false;
    protected bool curSelectStatu = false;
    public float selectedTime = 0.0f;
    protected float standardTransparency = 0.0f;
    protected float filledTransparency = 0.3f;
    public float SELECT_TIME_SPAN = 1.0f;
    protected float percentage = 0.0f;

	void Start()
	{
		GetComponent<Renderer>().material.SetFloat ("_Transparency", standardTransparency);
		GetComponent<Renderer>().material.SetFloat ("_FilledTransparency", standardTransparency + filledTransparency);
		GetComponent<Renderer>().material.SetFloat ("_PercentageFilled", percentage);
	}
    // Update is called once per frame
    void Update () {
        if (isSelected)
        {
            // The first selected frame only restarts the timer, so filling begins on the next
            // frame.
            if(!curSelectStatu)
            {
                curSelectStatu = true;
                selectedTime = 0.0f;
            }
            else
            {
                selectedTime += Time.deltaTime;
				percentage = selectedTime / SELECT_TIME_SPAN;
                // With a span of 1.0 and 0.02 second frames, the action fires once the total
                // passes 1.0, about fifty frames in.
                if (selectedTime > SELECT_TIME_SPAN)
                {
					onEventCall();
                    curSelectStatu = false;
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

	protected abstract void onEventCall ();

    public void setToSelectedStatu()
    {
        isSelected = true;
    }

    public void setToUnSelecteStatu()
    {
        isSelected = false;
    }

    public void setSelectTime(float selTime)
    {
        SELECT_TIME_SPAN = selTime;
    }
}
