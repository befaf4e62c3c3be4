// Stand-in for the Unity engine (UnityEngine), which can't be had here: its maths, input, time,
// rendering and resource types, with only the members that src/ and host/ call. Not Unity; nothing
// is drawn, Graphics.Blit only records which material drew into its destination.
using System;
using System.Collections.Generic;
using System.Globalization;
using StbImageSharp;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public override string ToString() { return Mathf.Text(x, y, z); }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y) : this(x, y, 0, 0) { }
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Vector4 operator /(Vector4 a, float d) { return new Vector4(a.x / d, a.y / d, a.z / d, a.w / d); }
		public override string ToString() { return Mathf.Text(x, y, z, w); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }

		/// <summary>Rotation by z, then x, then y degrees.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			double h = Math.PI / 360;
			double cx = Math.Cos(x * h), sx = Math.Sin(x * h), cy = Math.Cos(y * h), sy = Math.Sin(y * h), cz = Math.Cos(z * h), sz = Math.Sin(z * h);
			return new Quaternion
			{
				x = (float)(cy * sx * cz + sy * cx * sz),
				y = (float)(sy * cx * cz - cy * sx * sz),
				z = (float)(cy * cx * sz - sy * sx * cz),
				w = (float)(cy * cx * cz + sy * sx * sz)
			};
		}

		public override string ToString() { return Mathf.Text(x, y, z, w); }
	}

	public struct Matrix4x4
	{
		/// <summary>
		/// A Matrix4x4 not made through zero has no array and throws on indexing, whereas Unity's
		/// default matrix is all zeros.
		/// </summary>
		float[] m;
		public static Matrix4x4 zero { get { return new Matrix4x4 { m = new float[16] }; } }
		public float this[int row, int column] { get { return m[row + column * 4]; } set { m[row + column * 4] = value; } }
	}

	public static class Mathf
	{
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }

		internal static string Text(params float[] v)
		{
			return "(" + string.Join(", ", Array.ConvertAll(v, f => f.ToString("0.####", CultureInfo.InvariantCulture))) + ")";
		}
	}

	public static class Time
	{
		/// <summary>
		/// A fixed frame time, whereas Unity measures each frame's real duration.
		/// </summary>
		public static readonly float deltaTime = 1f / 60;
	}

	/// <summary>
	/// Only two keys, with Unity's numbers, so parsing any other key name fails.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return Engine.heldKeys.Contains(key); }
	}

	public static class Application
	{
		public static void Quit() { Engine.quit = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("ERROR " + message); }
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored, so AddComponent here adds nothing else, whereas Unity also adds the
		/// required component.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.resources.TryGetValue(path, out var o) ? o : null; }
	}

	/// <summary>Keeps its values by name; mainTexture is _MainTex.</summary>
	public class Material : Object
	{
		public readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Texture mainTexture
		{
			get { return values.TryGetValue("_MainTex", out var t) ? (Texture)t : null; }
			set { values["_MainTex"] = value; }
		}

		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public void SetVector(string name, Vector4 value) { values[name] = value; }

		internal Material Copy()
		{
			var copy = new Material { name = name };
			foreach (var v in values) copy.values[v.Key] = v.Value;
			return copy;
		}
	}

	public class Shader : Object { }

	public class Texture : Object
	{
		static int lastId;
		readonly int id = ++lastId;
		public int width, height;

		public int GetNativeTextureID() { return id; }
		public override string ToString() { return (name ?? "texture") + "#" + id + " " + width + "x" + height; }
	}

	public enum TextureFormat { RGBA32 = 4, RGB565 = 7 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Decodes PNG or JPEG bytes and takes the image's size; false for bytes it can't read.</summary>
		public bool LoadImage(byte[] data)
		{
			try
			{
				var image = ImageResult.FromMemory(data);
				width = image.Width;
				height = image.Height;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>The material that last drew into this texture; null after a plain copy.</summary>
		public Material drawnWith;
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { dest.drawnWith = null; }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { dest.drawnWith = mat; }
	}

	public class Renderer : Component
	{
		/// <summary>
		/// A plain field, whereas Unity's material getter gives each renderer its own copy on first
		/// use.
		/// </summary>
		public Material material = new Material();
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		/// <summary>What the camera sees, handed to OnRenderImage as its source.</summary>
		internal readonly RenderTexture image = new RenderTexture();
	}

	public class TextMesh : Component
	{
		public string text;
	}

	namespace UI
	{
		public class Text : Component
		{
			public string text;
		}
	}

	namespace VR
	{
		/// <summary>Empty: only here so that the scripts' using UnityEngine.VR resolves.</summary>
		public static class VRSettings { }
	}
}
