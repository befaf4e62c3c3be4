/*
 * Shows a countdown of 3, 2, 1 in the text mesh, spread evenly over countDownTime seconds, then
 * resets the head-tracking view and destroys its own object.
 */
using UnityEngine;
using System.Collections;

namespace VROne
{
	public class Recenter : MonoBehaviour 
	{
		public TextMesh text;
		public float countDownTime = 3;
		void Start()
		{
			StartCoroutine(DoCountDown());
		}
		
		private IEnumerator DoCountDown()
		{
			int i = 3;
			while(i > 0)
			{
				text.text = i.ToString();
				yield return new WaitForSeconds(countDownTime / 3f);
				-- i;
			}
			VrHeadTracking.instance.ResetView();
			Destroy(gameObject);
		}
	}
}
