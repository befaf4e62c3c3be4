/*
 * Keeps a static handle to the child "vrHead", set by the first instance that starts, so other
 * code can read or move it; Escape quits the application.
 */
using UnityEngine;

public class BelvorixSDK : MonoBehaviour
{
    protected static GameObject head;

	// Use this for initialization
	void Start ()
	{
        if (head == null)
            head = this.transform.FindChild("vrHead").gameObject;
    }
	
	// Update is called once per frame
	void Update () 
	{
	    if(Input.GetKey(KeyCode.Escape))
            Application.Quit();
    }

    public static GameObject getHead()
    {
        return head;
    }

    public static void setHeadPos(Vector3 pPos)
    {
        if(head)  head.transform.position = pPos ;
    }

}
