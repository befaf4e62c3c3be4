// The start: stands in for Unity loading the scene on the headset and running it frame by frame.
// It builds the scene (Scene.cs), runs its first frame, then takes one command a line from standard
// input: send NAME[#K] METHOD [ARG], key KEY, wait SECONDS, show. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		// LoadScene clears any earlier roots, resources and routines before Scene.Build runs. The
		// first Frame then gives every live behaviour its Start and first Update before any
		// command is read.
		Engine.LoadScene(Scene.Build);
		Engine.Frame();
		string line;
		// Quit is checked before each read, so once a frame calls Application.Quit, no further
		// line is taken even if input remains.
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			// At most four words: the fourth keeps the rest of the line, so 'send menu Open a b'
			// passes 'a b' as one argument.
			var words = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			try
			{
				Run(words);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("cannot run '" + line + "': " + e.Message);
			}
		}
		Console.WriteLine(Engine.quit ? "Application.Quit: the run ends" : "end of input: the run ends");
	}

	static void Run(string[] words)
	{
		switch (words.FirstOrDefault())
		{
			case null:
				return;
			case "send":
				Send(words[1], words[2], words.Length > 3 ? words[3] : null);
				return;
			case "key":
				// The key is held for exactly one frame, so Input.GetKey sees it in that frame
				// only. Names match ignoring case, so 'key escape' works.
				var key = Enum.Parse<KeyCode>(words[1], true);
				Engine.heldKeys.Add(key);
				Engine.Frame();
				Engine.heldKeys.Remove(key);
				return;
			case "wait":
				// At 60 frames a second, 'wait 0.5' runs 30 frames and 'wait 0.01' rounds 0.6 up
				// to 1.
				var frames = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 60);
				for (int i = 0; i < frames && !Engine.quit; i++) Engine.Frame();
				return;
			case "show":
				foreach (var root in Engine.Roots().Where(g => g.activeInHierarchy)) Show(root, 0);
				return;
			default:
				throw new ArgumentException("unknown command; use send, key, wait or show");
		}
	}

	/// <summary>GameObject.SendMessage on the K-th active object called NAME, the argument parsed to the method's type.</summary>
	static void Send(string target, string method, string arg)
	{
		// K counts from zero among active objects of that name in scene order, so NAME#1 is the
		// second match.
		var parts = target.Split('#');
		var index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
		var receiver = Engine.Scene().Where(g => g.name == parts[0]).ElementAtOrDefault(index)
			?? throw new ArgumentException("no active object " + target);
		// The argument's type comes from the first component that has the method. SendMessage then
		// gives that one value to each component that has it.
		var parameter = receiver.GetComponents<MonoBehaviour>().Select(b => Engine.Message(b.GetType(), method))
			.FirstOrDefault(m => m != null)?.GetParameters().FirstOrDefault();
		// A string[] parameter gets the whole argument as one element. Other types are converted
		// with the invariant culture, and a method without parameters gets null.
		object value = null;
		if (parameter != null && parameter.ParameterType == typeof(string[]))
			value = arg == null ? new string[0] : new[] { arg };
		else if (parameter != null)
			value = Convert.ChangeType(arg, parameter.ParameterType, CultureInfo.InvariantCulture);
		receiver.SendMessage(method, value);
	}

	static void Show(GameObject g, int depth)
	{
		var line = new StringBuilder(new string(' ', depth * 2) + g.name + " " + g.transform.position);
		var text = g.GetComponent<TextMesh>()?.text ?? g.GetComponent<Text>()?.text;
		if (text != null) line.Append(" text=\"" + text + "\"");
		// Tracks the materials printed for this object, so one reached through both the Renderer
		// and a behaviour field appears once.
		var shown = new List<Material>();
		Describe(line, "material", g.GetComponent<Renderer>()?.material, shown);
		// Walks the fields declared on each class from the behaviour's own type up to
		// MonoBehaviour, private ones included.
		foreach (var b in g.GetComponents<MonoBehaviour>())
			for (var t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.FieldType == typeof(Material)) Describe(line, f.Name, (Material)f.GetValue(b), shown);
		var drawn = g.GetComponent<Camera>()?.targetTexture?.drawnWith;
		if (drawn != null) line.Append(" blit=" + drawn.name);
		Console.WriteLine(line);
		foreach (Transform child in g.transform)
			if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1);
	}

	static void Describe(StringBuilder line, string label, Material m, List<Material> shown)
	{
		if (m == null || shown.Contains(m)) return;
		shown.Add(m);
		// Floats print with up to four decimals, so 0.123456 shows as 0.1235.
		var values = m.values.Select(v => v.Key + "=" + (v.Value is float f ? f.ToString("0.####", CultureInfo.InvariantCulture) : v.Value));
		line.Append(" " + label + "{" + string.Join("; ", values) + "}");
	}
}
