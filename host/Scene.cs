// The scene that Unity would load, built in code (engine scenes are not written): the objects and
// prefab assets that the scripts look up by name, with blank placeholders for the missing art.
using UnityEngine;
using UnityEngine.UI;
using VROne;

public static class Scene
{
	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var g = new GameObject(name);
		// Parenting first and then setting localPosition makes x, y and z relative to the parent,
		// because Transform.parent leaves localPosition unchanged.
		if (parent) g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static T Bar<T>(string name, Transform parent, float y) where T : MonoBehaviour, new()
	{
		var bar = Make(name, parent, 0, y, 0);
		bar.AddComponent<Renderer>();
		// The behaviour is returned so the caller can set its flags. Any Awake has already run
		// inside AddComponent with the fields' initial values, while Start in the first frame sees
		// the flags.
		return bar.AddComponent<T>();
	}

	/// <summary>Registers the assets, then builds the scene.</summary>
	public static void Build()
	{
		var mainScreen = new Texture2D(1, 1) { name = "main_screen" };
		// Registered under its own name so that Resources.Load hands out the very texture that
		// screenplane's material shows.
		Engine.resources["main_screen"] = mainScreen;

		// Asset takes the prefab out of the scene before its parts are added. Its behaviours
		// therefore neither Awake nor Start until an Instantiate copy enters the scene.
		var icon = Engine.Asset(Make("VedioIcon", null, -3.9f, -3, 12));
		var picture = Make("pvIcon", icon.transform);
		picture.transform.localScale = new Vector3(3, 2, 1);
		picture.AddComponent<Renderer>();
		picture.AddComponent<VedioIcon>();
		Make("pvTex", icon.transform, 0, -1.5f, 0).AddComponent<TextMesh>();
		Engine.resources["VedioIcon"] = icon;

		var arrows = Engine.Asset(Make("VedioSel", null, 0, -3, 12));
		foreach (var pre in new[] { true, false })
		{
			var arrow = Make(pre ? "preQuad" : "nextQuad", arrows.transform, pre ? -6.5f : 6.5f, 0, 0);
			arrow.AddComponent<Renderer>();
			arrow.AddComponent<VedioSel>().isPreQuad = pre;
		}
		Engine.resources["VedioSel"] = arrows;

		var countdown = Engine.Asset(Make("Recenter"));
		// The Recenter's text field points at the prefab's own TextMesh, and Instantiate repoints
		// it at the copy's TextMesh.
		countdown.AddComponent<VROne.Recenter>().text = countdown.AddComponent<TextMesh>();

		var screen = Make("screenplane", null, 0, 0, 20);
		screen.transform.localScale = new Vector3(16, 9, 1);
		screen.AddComponent<Renderer>().material.mainTexture = mainScreen;
		screen.AddComponent<Test>();
		var theater = Make("home_theater");
		theater.AddComponent<Renderer>();
		theater.AddComponent<RectLightEffect>().screen = screen;

		var vr = Make("vr");
		vr.AddComponent<BelvorixSDK>();
		var head = Make("vrHead", vr.transform);
		head.AddComponent<VrHeadTracking>();
		// Eyes sit 0.032 on either side of vrHead. Each eye and the monitor carry a Camera, so
		// every frame sends their behaviours OnPreCull and OnRenderImage.
		var left = Make("LeftEye", head.transform, -0.032f, 0, 0);
		left.AddComponent<Camera>();
		var leftLens = left.AddComponent<CDistortionLeft>();
		leftLens.isLeft = true;
		leftLens.tmaterial = new Material { name = "LeftEye lens" };
		var right = Make("RightEye", head.transform, 0.032f, 0, 0);
		right.AddComponent<Camera>();
		right.AddComponent<CDistortion>().tmaterial = new Material { name = "RightEye lens" };
		var monitor = Make("monitor");
		monitor.AddComponent<Camera>();
		monitor.AddComponent<Distortion>().mat = new Material { name = "monitor lens" };
		var fpsText = Make("fps", null, 0, 6, 12);
		fpsText.AddComponent<Text>();
		fpsText.AddComponent<fps>();

		Make("menu", null, -3, 5, 12).AddComponent<testCallback>();
		Make("play", null, -1, 5, 12).AddComponent<playerCallBack>();
		Make("stop", null, 1, 5, 12).AddComponent<playerStopCb>();
		var recenter = Make("recenter", null, 3, 5, 12).AddComponent<RecenterCb>();
		recenter.headRef = head;
		recenter.recenterPrefa = countdown;
		Bar<VolumeBar>("volume", null, -6);
		Bar<VedioProcessBar>("progress", null, -7);

		var panel = Make("distortion", null, 14, 0, 12);
		panel.AddComponent<DistorCtrlManager>();
		var readouts = Make("valueTxt", panel.transform, 2, 0, 0);
		// One readout per name, stacked downward from GK1V at y 0 to EyeWidth at y -7.
		var names = new[] { "GK1V", "GK2V", "ROK1V", "ROK2V", "BOK1V", "BOK2V", "EyeHeight", "EyeWidth" };
		for (int i = 0; i < names.Length; i++)
			Make(names[i], readouts.transform, 0, -i, 0).AddComponent<TextMesh>();
		Bar<VolumeBar>("k1Bar", panel.transform, 0).isVedio = false;
		Bar<VedioProcessBar>("k2Bar", panel.transform, -1).isVideo = false;
		// i picks the name and flags: 0 gives rk1Bar (isR, isKL), 1 gives rk2Bar (isR), 2 gives
		// bk1Bar (isB, isKL) and 3 gives bk2Bar (isB), at y -2 to -5.
		for (int i = 0; i < 4; i++)
		{
			var fringe = Bar<VolumeBar>((i < 2 ? "rk" : "bk") + (i % 2 + 1) + "Bar", panel.transform, -2 - i);
			fringe.isR = i < 2;
			fringe.isB = i >= 2;
			fringe.isKL = i % 2 == 0;
			fringe.isVedio = false;
		}
		foreach (var width in new[] { true, false })
		{
			// eyeHeightBar takes y -6 and eyeWidthBar y -7, level with the EyeHeight and EyeWidth
			// readouts.
			var eye = Bar<VolumeBar>(width ? "eyeWidthBar" : "eyeHeightBar", panel.transform, width ? -7 : -6);
			eye.isEye = true;
			eye.isWidth = width;
			eye.isVedio = false;
		}
	}
}
