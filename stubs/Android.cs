// Stand-ins for the Android side that the scripts reach by Java class name: Unity's activity
// holder, the native video player (demo.mediatex.TexMedia) and the device's media store
// (demo.mediatex.TexVedioPreview). The phone can't be had here; no video is decoded.
using System;
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.QuickTime;
using StbImageWriteSharp;

namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		/// <summary>
		/// A plain object in this stub, whereas on a device this field holds the running Android
		/// Activity.
		/// </summary>
		public static readonly object currentActivity = new object();
	}
}

namespace demo.mediatex
{
	/// <summary>The native player: reads the video's header, binds a texture and counts its frames.</summary>
	public static class TexMedia
	{
		static object context;
		static string path;
		static string status = "idle";
		static int width, height, duration, position, frames;
		static int texture = -1;
		static float volume = 1;

		/// <summary>Width, height and duration in ms from the QuickTime track and movie headers.</summary>
		internal static (int width, int height, int duration) ReadHeader(string file)
		{
			using (var stream = File.OpenRead(file))
			{
				var headers = QuickTimeMetadataReader.ReadMetadata(stream);
				var track = headers.OfType<QuickTimeTrackHeaderDirectory>().FirstOrDefault(d => d.TryGetInt32(QuickTimeTrackHeaderDirectory.TagWidth, out var w) && w > 0);
				var movie = headers.OfType<QuickTimeMovieHeaderDirectory>().FirstOrDefault();
				if (track == null || movie == null) throw new IOException("not a video: " + file);
				var length = (TimeSpan)movie.GetObject(QuickTimeMovieHeaderDirectory.TagDuration);
				return (track.GetInt32(QuickTimeTrackHeaderDirectory.TagWidth), track.GetInt32(QuickTimeTrackHeaderDirectory.TagHeight), (int)length.TotalMilliseconds);
			}
		}

		static void Say(string call)
		{
			var video = path == null ? "no video" : FormattableString.Invariant($"{Path.GetFileName(path)} {width}x{height}, {position} ms of {duration}, {status}");
			Console.WriteLine(FormattableString.Invariant($"TexMedia: {call} -> {video}, texture {(texture < 0 ? "none" : texture.ToString())}, volume {volume}, {frames} frames, context {(context == null ? "none" : "set")}"));
		}

		static void NeedVideo()
		{
			if (path == null) throw new InvalidOperationException("no video opened");
		}

		public static void initContext(object activity)
		{
			context = activity;
			Say("initContext");
		}

		public static void initMedia(string file)
		{
			(width, height, duration) = ReadHeader(file);
			path = file;
			status = "opened";
			position = frames = 0;
			texture = -1;
			Say("initMedia " + file);
		}

		public static int getVedioWidth()
		{
			Say("getVedioWidth");
			return width;
		}

		public static int getVedioHeight()
		{
			Say("getVedioHeight");
			return height;
		}

		public static int getDuration()
		{
			Say("getDuration");
			return duration;
		}

		public static void initVedioQuat(int textureId)
		{
			texture = textureId;
			Say("initVedioQuat " + textureId);
		}

		public static void updateTex()
		{
			if (status == "playing" && texture >= 0) frames++;
		}

		public static void play()
		{
			NeedVideo();
			status = "playing";
			Say("play");
		}

		public static void puase()
		{
			NeedVideo();
			status = "paused";
			Say("puase");
		}

		public static void stop()
		{
			NeedVideo();
			status = "stopped";
			position = 0;
			Say("stop");
		}

		public static void seekTo(float fraction)
		{
			NeedVideo();
			position = (int)(fraction * duration);
			Say(FormattableString.Invariant($"seekTo {fraction}"));
		}

		public static void setVolume(float value)
		{
			volume = value;
			Say(FormattableString.Invariant($"setVolume {value}"));
		}

		public static void deleteTexture(int textureId)
		{
			if (texture == textureId) texture = -1;
			Say("deleteTexture " + textureId);
		}
	}

	/// <summary>The media store: the .mp4 files under the folder that EXTERNAL_STORAGE names.</summary>
	public static class TexVedioPreview
	{
		static string[] paths = new string[0];

		public static void queryVedioInfo(object context)
		{
			var folder = Environment.GetEnvironmentVariable("EXTERNAL_STORAGE");
			paths = folder == null || !System.IO.Directory.Exists(folder) ? new string[0]
				: System.IO.Directory.GetFiles(folder, "*.mp4", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal).ToArray();
		}

		public static string[] getVedioTitles() { return paths.Select(Path.GetFileNameWithoutExtension).ToArray(); }

		public static int getVedioCount() { return paths.Length; }

		public static string getVedioPathByTitle(string title) { return paths.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == title); }

		/// <summary>The thumbnail: no decoder is at hand, so a blank PNG of the video's own size.</summary>
		public static byte[] getTexByteByTitle(string title)
		{
			var (width, height, _) = TexMedia.ReadHeader(getVedioPathByTitle(title));
			using (var png = new MemoryStream())
			{
				new ImageWriter().WritePng(new byte[width * height * 4], width, height, ColorComponents.RedGreenBlueAlpha, png);
				return png.ToArray();
			}
		}

		public static int getTexWidthBytTitle(string title) { return TexMedia.ReadHeader(getVedioPathByTitle(title)).width; }

		public static int getTexHeightByTitle(string title) { return TexMedia.ReadHeader(getVedioPathByTitle(title)).height; }
	}
}
