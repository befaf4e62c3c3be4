using UnityEngine;

public class RecenterCb :MenuCallback {
	public GameObject headRef;
	public GameObject recenterPrefa;
	public override void ReceiveMenuCallback (params string[] info){
		if (headRef != null) {
			Debug.Log("headRef");
			// Skips spawning while a child named "Recenter" exists; the instance is given that name.
			if(headRef.transform.FindChild ("Recenter")==null){
				Debug.Log ("Recenter != null");
				GameObject rc=GameObject.Instantiate(recenterPrefa) as GameObject;
				rc.name="Recenter";
				Debug.Log ("rc");
				rc.transform.parent=headRef.transform;
				// Placed 12 units in front of the head so the countdown follows the view.
				rc.transform.localPosition=new Vector3(0,0,12);
				rc.transform.localRotation=Quaternion.identity;		
			}		
		}
	}
}
