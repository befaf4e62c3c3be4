// Stand-in for the headset's head tracking (VROne.VrHeadTracking), a device that can't be had here:
// nothing is tracked; ResetView turns its object back to no rotation.
using System;
using UnityEngine;

namespace VROne
{
	public class VrHeadTracking : MonoBehaviour
	{
		public static VrHeadTracking instance;

		void Awake()
		{
			instance = this;
		}

		public void ResetView()
		{
			transform.localRotation = Quaternion.identity;
			Console.WriteLine("VrHeadTracking: view reset to no rotation");
		}
	}
}
