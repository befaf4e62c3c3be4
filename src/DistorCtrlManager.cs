/*
 * Finds eight TextMesh labels under the child "valueTxt" in Start and keeps them in static fields,
 * so the static setters can write numbers into them from anywhere. rk values are shown negated.
 */
using UnityEngine;

public class DistorCtrlManager : MonoBehaviour {

    static Transform valueTxt;
    static GameObject k1txt;
    static GameObject k2txt;
    static GameObject rk1txt;
    static GameObject rk2txt;
    static GameObject bk1txt;
    static GameObject bk2txt;
    static GameObject eyeHeight;
    static GameObject eyeWidth;


	// Use this for initialization
	void Start () {

        // Each instance's Start reassigns these statics. If valueTxt is missing, the labels stay
        // null and every setter throws. If a named label under it is missing, Start itself throws.
        valueTxt = gameObject.transform.FindChild("valueTxt");

        if (valueTxt != null)
        {
            k1txt = valueTxt.FindChild("GK1V").gameObject;
            k2txt = valueTxt.FindChild("GK2V").gameObject;

            rk1txt = valueTxt.FindChild("ROK1V").gameObject;
            rk2txt = valueTxt.FindChild("ROK2V").gameObject;

            bk1txt = valueTxt.FindChild("BOK1V").gameObject;
            bk2txt = valueTxt.FindChild("BOK2V").gameObject;

            eyeHeight = valueTxt.FindChild("EyeHeight").gameObject;
            eyeWidth = valueTxt.FindChild("EyeWidth").gameObject;

        }
	}
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Calling a setter before any Start has run throws a NullReferenceException, because the label
    /// fields are still null.
    /// </summary>
    public static void setk1(float value)
    {
        k1txt.GetComponent<TextMesh>().text = value + "";
    }

    public static void setk2(float value)
    {
        k2txt.GetComponent<TextMesh>().text = value + "";
    }

    public static void setrk1(float value)
    {
        // Shows the negation of the passed value.
        rk1txt.GetComponent<TextMesh>().text = (-value) + "";
    }

    public static void setrk2(float value)
    {
        rk2txt.GetComponent<TextMesh>().text = (-value) + "";
    }

    public static void setbk1(float value)
    {
        bk1txt.GetComponent<TextMesh>().text = value + "";
    }

    public static void setbk2(float value)
    {
        bk2txt.GetComponent<TextMesh>().text = value + "";
    }

    public static void setEyeHight(float value)
    {
        eyeHeight.GetComponent<TextMesh>().text =  value + "";
    }

    public static void setEyeWidth(float value)
    {
        eyeWidth.GetComponent<TextMesh>().text = value + "";
    }
}
