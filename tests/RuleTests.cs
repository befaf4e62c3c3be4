using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on, run in this process one at a time (the scripts' state is static).</summary>
public class RuleTests
{
	static readonly FieldInfo Icons = typeof(VedioPreviewUtil).GetField("vedioIcons", BindingFlags.NonPublic | BindingFlags.Static);

	/// <summary>A fresh scene over a folder of that many videos, after its first frame; returns the row.</summary>
	static GameObject[] StartScene(int videos)
	{
		Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", JobTests.Folder(Enumerable.Range(1, videos).Select(i => "Video " + i).ToArray()));
		Icons.SetValue(null, null);
		typeof(VedioPreviewUtil).GetField("curIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		Engine.LoadScene(Scene.Build);
		Engine.Frame();
		return (GameObject[])Icons.GetValue(null);
	}

	/// <summary>A camera with the lens effect T (CDistortion or CDistortionLeft); returns its material.</summary>
	static Material Eye<T>(bool isLeft) where T : MonoBehaviour, new()
	{
		var eye = new GameObject("eye");
		eye.AddComponent<Camera>();
		dynamic lens = eye.AddComponent<T>();
		lens.isLeft = isLeft;
		lens.tmaterial = new Material();
		return lens.tmaterial;
	}

	static Vector4 Value(Material material, string name)
	{
		return (Vector4)material.values[name];
	}

	[Fact]
	public void EyeLensesComputeTheirProjectionOnceAndSendTheCoefficientsEachFrame()
	{
		Engine.LoadScene(() => { });
		Material left = Eye<CDistortion>(true), right = Eye<CDistortion>(false), leftOwn = Eye<CDistortionLeft>(true);
		Engine.Frame();
		foreach (var (material, x) in new[] { (left, -0.4106), (right, -0.5894), (leftOwn, -0.4106) })
		{
			var projection = Value(material, "_Projection");
			Assert.Equal(new[] { 0.5377, 0.4674, x, -0.5 }, new double[] { projection.x, projection.y, projection.z, projection.w }.Select(v => Math.Round(v, 4)));
		}
		var k1 = CDistortion.k1;
		CDistortion.setKValue(0.2f, true);
		Engine.Frame();
		CDistortion.setKValue(k1, true);
		Assert.Equal(0.2f, Value(left, "_Distortion").x);
		Assert.Equal(CDistortion.k2, Value(left, "_Distortion").y);
		Assert.Equal(-0.4106, Math.Round(Value(left, "_Projection").z, 4));
		Assert.Equal(CDistortionLeft.k1, Value(leftOwn, "_Distortion").x);
		Assert.Same(left, Engine.Roots().First().GetComponent<Camera>().targetTexture.drawnWith);
	}

	[Fact]
	public void RowShowsExactlyTheIconsInsideItsWindowAfterEachStepAndScroll()
	{
		var icons = StartScene(5);
		float start = icons[0].transform.position.x, end = icons[2].transform.position.x;
		void Check()
		{
			foreach (var icon in icons)
			{
				var x = icon.transform.position.x;
				Assert.Equal(x >= start - 0.001f && x <= end + 0.001f, icon.activeSelf);
			}
		}
		VedioPreviewUtil.nextIconMove();
		Check();
		VedioPreviewUtil.nextIconMove();
		Check();
		Assert.True(icons[4].activeSelf);
		VedioPreviewUtil.nextIconMove();
		Check();
		VedioPreviewUtil.preIconMove();
		Check();
		VedioPreviewUtil.preIconMove();
		Check();
		// One icon spacing (1.3 widths at 3 widths a second) a call: scrolled to the row's end, three show.
		for (int i = 0; i < 3; i++) VedioPreviewUtil.moveLeft(1.3f / 3);
		Assert.Equal(3, icons.Count(icon => icon.activeSelf));
		Check();
		VedioPreviewUtil.fadeOut();
		Assert.All(icons, icon => Assert.False(icon.activeSelf));
	}

	[Fact]
	public void CurrentDurationIsThatOfThePlayingVideo()
	{
		var icons = StartScene(1);
		icons[0].transform.FindChild("pvIcon").gameObject.SendMessage("setToSelectedStatu");
		for (int i = 0; i < 100; i++) Engine.Frame();
		Assert.Equal(1000, VedioPreviewUtil.getCurDuration());
	}
}
