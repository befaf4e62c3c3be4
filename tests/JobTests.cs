/*
 * Runs the built host as its own dotnet process for each job, with EXTERNAL_STORAGE pointing at a
 * new temporary folder of video copies. It feeds the host newline-separated commands on standard
 * input and checks the text it prints. Folder builds the folder, and RuleTests reuses it. Run
 * starts the host, closes its input so the run ends, and fails the test on a nonzero exit code or
 * any "Exception" on standard error. Lines, Texts and Shows cut the printed output into object
 * lines, quoted text values and per-show blocks for the facts to assert on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Each job as a user runs it: the built host, commands on standard input, what it prints.</summary>
public class JobTests
{
	/// <summary>
	/// Five titles fill a three-icon window with two left to scroll to.
	/// StartListsTheVideosAsARowOfThumbnails expects the first title to read as its first 13
	/// characters plus "...".
	/// </summary>
	static readonly string[] Five = { "A very long holiday video title", "Beach", "City", "Dunes", "Evening" };
	/// <summary>
	/// Picks the second icon by gaze, then waits 1.6 seconds so the choice has taken effect before
	/// the next command runs; the tests then expect Beach.mp4 on the screen.
	/// </summary>
	const string Pick = "send pvIcon#1 setToSelectedStatu\nwait 1.6";

	/// <summary>A new folder of copies of the shipped video, one for each title.</summary>
	public static string Folder(params string[] titles)
	{
		// Each call gets a new, unique folder, so runs never share files; Folder() with no titles
		// gives an empty folder.
		var folder = Directory.CreateTempSubdirectory("videos").FullName;
		foreach (var title in titles)
			File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "Desert.mp4"), Path.Combine(folder, title + ".mp4"));
		return folder;
	}

	static string Run(string folder, params string[] commands)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true
		};
		// The host takes its video folder from this variable.
		start.Environment["EXTERNAL_STORAGE"] = folder;
		using (var host = Process.Start(start))
		{
			// Standard error is drained in the background while standard output is read, so
			// neither pipe can fill and block the host.
			var errors = host.StandardError.ReadToEndAsync();
			host.StandardInput.Write(string.Join("\n", commands) + "\n");
			// Closing input is what ends the run once the last command is done.
			host.StandardInput.Close();
			var output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			Assert.Equal(0, host.ExitCode);
			Assert.DoesNotContain("Exception", errors.Result);
			return output;
		}
	}

	static string[] Lines(string output, string name)
	{
		// Keeps trimmed lines that start with the name and a space, so "pvIcon" never matches a
		// line for "pvIconX".
		return output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(name + " ")).ToArray();
	}

	static string[] Texts(string output, string name)
	{
		// The greedy group runs to the last quote on the line; a line with no text="..." yields
		// "", as the empty ROK2V and BOK1V readouts expect.
		return Lines(output, name).Select(l => Regex.Match(l, "text=\"(.*)\"").Groups[1].Value).ToArray();
	}

	static string[] Shows(string output)
	{
		// The first piece is the output before any show, so it is skipped; each remaining piece is
		// one show's dump, starting after its screenplane name.
		return output.Split("\nscreenplane ").Skip(1).ToArray();
	}

	[Fact]
	public void StartListsTheVideosAsARowOfThumbnails()
	{
		var output = Run(Folder(Five), "wait 0.1", "show");
		Assert.Equal(new[] { "A very long h...", "Beach", "City" }, Texts(output, "pvTex"));
		Assert.All(Lines(output, "pvIcon"), l => Assert.Matches(@"_MainTex=texture#\d+ 32x32", l));
		// A line such as "VedioIcon(Clone) (-3.9, 0, 3)" splits on '(' and ',' into "VedioIcon",
		// "Clone) ", "-3.9", …, so index 2 is the x position.
		var x = Lines(output, "VedioIcon(Clone)").Select(l => float.Parse(l.Split('(', ',')[2])).ToArray();
		Assert.Equal(new[] { -3.9, 0, 3.9 }, x.Select(v => Math.Round(v, 3)));
		Assert.Single(Lines(output, "preQuad"));
		Assert.Single(Lines(output, "nextQuad"));
		// An empty folder must survive gazing at both arrows and show no titles.
		output = Run(Folder(), "send nextQuad setToSelectedStatu", "wait 0.1", "send preQuad setToSelectedStatu", "wait 0.1", "show");
		Assert.Empty(Lines(output, "pvTex"));
	}

	[Fact]
	public void GazingAtAnIconPlaysItsVideoOnTheScreen()
	{
		var output = Run(Folder(Five), Pick, "show", "send play ReceiveMenuCallback");
		// The texture number bound at load is captured so the play line and the screen's _MainTex
		// can be checked against the same texture.
		var bound = Regex.Match(output, @"TexMedia: initVedioQuat (\d+) -> Beach.mp4 32x32").Groups[1].Value;
		Assert.Matches(@"TexMedia: play -> Beach.mp4 .*playing, texture " + bound, output);
		Assert.Contains("_MainTex=texture#" + bound + " 32x32", Lines(output, "screenplane")[0]);
		Assert.Empty(Lines(output, "pvIcon"));
		var frames = int.Parse(Regex.Match(output, @"TexMedia: puase -> .*, (\d+) frames").Groups[1].Value);
		Assert.InRange(frames, 3, 6);
	}

	[Fact]
	public void MenuTogglesTheRowAndDimsTheRoomWhileAVideoPlays()
	{
		// The first menu hides the row. After a pick, a menu call shows the row and another hides
		// it again. The three shows then expect: no icons and no dimming; no icons with
		// ambientValue 0; three icons with ambientValue 1.
		var output = Run(Folder(Five), "send menu ReceiveMenuCallback", "show", "send menu ReceiveMenuCallback", Pick,
			"send menu ReceiveMenuCallback", "wait 1.6", "send menu ReceiveMenuCallback", "wait 1.6", "show",
			"send menu ReceiveMenuCallback", "wait 1.6", "show");
		var shows = Shows(output);
		Assert.Empty(Lines(shows[0], "pvIcon"));
		Assert.DoesNotContain("ambientValue", shows[0]);
		Assert.Empty(Lines(shows[1], "pvIcon"));
		Assert.Contains("ambientValue=0}", shows[1]);
		Assert.Equal(3, Lines(shows[2], "pvIcon").Length);
		Assert.Contains("ambientValue=1}", shows[2]);
	}

	[Fact]
	public void PlayTogglesPause()
	{
		var output = Run(Folder(Five), Pick, "send play ReceiveMenuCallback", "send play ReceiveMenuCallback");
		Assert.Matches(@"TexMedia: puase -> Beach.mp4 .*paused.*\nTexMedia: play -> Beach.mp4 .*playing", output);
	}

	[Fact]
	public void StopFreesTheTextureShowsTheIdleImageAndPlayReloads()
	{
		var output = Run(Folder(Five), Pick, "send stop ReceiveMenuCallback", "show", "send play ReceiveMenuCallback", "show");
		var bound = Regex.Match(output, @"initVedioQuat (\d+)").Groups[1].Value;
		Assert.Matches(@"TexMedia: stop -> .*stopped.*\nTexMedia: deleteTexture " + bound + " -> .*texture none", output);
		var screens = Lines(output, "screenplane");
		Assert.Contains("_MainTex=main_screen", screens[0]);
		Assert.Equal(2, Regex.Matches(output, "TexMedia: initMedia .*Beach.mp4").Count);
		Assert.Matches(@"_MainTex=texture#\d+ 32x32", screens[1]);
	}

	[Fact]
	public void GazingAtTheNextArrowScrollsTheRowSmoothly()
	{
		var output = Run(Folder(Five), "send nextQuad setToSelectedStatu", "wait 0.5", "send nextQuad setToUnSelecteStatu", "show");
		Assert.Equal(new[] { "City", "Dunes" }, Texts(output, "pvTex"));
	}

	[Fact]
	public void SeekBarSeeksOnExit()
	{
		var output = Run(Folder(Five), Pick, "send progress setPercentage 0.5", "show", "send progress onExit");
		// Only the output before the first show is searched, proving setPercentage alone does not
		// seek.
		Assert.DoesNotContain("seekTo", output.Substring(0, output.IndexOf("\nscreenplane ")));
		// Half of the 1000 ms video gives 500 ms.
		Assert.Contains("TexMedia: seekTo 0.5 -> Beach.mp4 32x32, 500 ms of 1000", output);
	}

	[Fact]
	public void VolumeBarSetsTheVolume()
	{
		var output = Run(Folder(Five), "send volume setPercentage 0.4", "wait 0.1");
		Assert.Matches(@"TexMedia: setVolume 0.4 -> .*volume 0.4,", output);
	}

	[Fact]
	public void LensPanelBarsSetTheCoefficientsEyePositionAndReadouts()
	{
		var output = Run(Folder(Five), "send k1Bar setPercentage 0.3", "send k2Bar setPercentage 1.5", "send rk1Bar setPercentage 0.5",
			"send bk2Bar setPercentage 1", "send eyeHeightBar setPercentage 0.5", "send eyeWidthBar setPercentage 0.25", "wait 0.1", "show");
		// The k2Bar setting of 1.5 is expected to read back as 1, and ROK2V and BOK1V are expected
		// to show no text.
		Assert.Equal(new[] { "0.3", "1", "-0.025", "", "", "0.05", "4", "1" },
			new[] { "GK1V", "GK2V", "ROK1V", "ROK2V", "BOK1V", "BOK2V", "EyeHeight", "EyeWidth" }.Select(n => Texts(output, n)[0]));
		Assert.Contains("_Distortion=(0.3, 1, 0, 0); _DistortionROffset=(-0.025, -0, 0, 0); _DistortionBoffset=(0.0112, 0.05, 0, 0)", Lines(output, "RightEye")[0]);
		Assert.StartsWith("vrHead (0, 0, 1)", Lines(output, "vrHead")[0]);
	}

	[Fact]
	public void RecenterCountsDownResetsTheViewAndGoes()
	{
		var output = Run(Folder(Five), "send recenter ReceiveMenuCallback", "wait 0.1", "show", "wait 1", "show", "wait 2", "show");
		var shows = Shows(output);
		// The countdown is expected to read 3 at 0.1 s and 2 at 1.1 s, and to be gone by 3.1 s.
		Assert.Equal("Recenter (0, 0, 12) text=\"3\"", Lines(shows[0], "Recenter").Single());
		Assert.Equal(new[] { "2" }, Texts(shows[1], "Recenter"));
		Assert.Contains("VrHeadTracking: view reset", output);
		Assert.Empty(Lines(shows[2], "Recenter"));
	}

	[Fact]
	public void BackKeyQuits()
	{
		var output = Run(Folder(Five), "key Escape", "show");
		// EndsWith proves nothing is printed after quitting, so the following show never runs.
		Assert.EndsWith("Application.Quit: the run ends\n", output);
		Assert.Empty(Shows(output));
	}

	[Fact]
	public void FpsReadoutCountsTheFramesOfASecond()
	{
		var output = Run(Folder(Five), "wait 1.1", "show");
		// After 1.1 seconds, either 60 or 61 is accepted as the count.
		Assert.Matches("^fps: 6[01]$", Texts(output, "fps").Single());
	}

	[Fact]
	public void RoomLightFollowsTheScreensTexture()
	{
		var output = Run(Folder(Five), "show", Pick, "show");
		var shows = Shows(output);
		Assert.Contains("_LightTex=main_screen#", Lines(shows[0], "home_theater")[0]);
		var screen = Regex.Match(shows[1], @"_MainTex=(texture#\d+)").Groups[1].Value;
		Assert.Contains("_LightTex=" + screen + " 32x32", Lines(shows[1], "home_theater")[0]);
	}

	[Fact]
	public void AFileThatIsNotAVideoKeepsItsTitleAndTheProgramGoesOn()
	{
		var folder = Folder("Dunes");
		// Broken.mp4 sorts before Dunes, so the Dunes icon is the second pvIcon and must still
		// receive a texture.
		File.WriteAllText(Path.Combine(folder, "Broken.mp4"), "not a video");
		var output = Run(folder, "wait 0.1", "show");
		Assert.Equal(new[] { "Broken", "Dunes" }, Texts(output, "pvTex"));
		Assert.Contains("_MainTex=texture#", Lines(output, "pvIcon")[1]);
		Assert.EndsWith("end of input: the run ends\n", output);
	}
}
