// Stand-in for the Unity engine (UnityEngine), which can't be had here: the scene, its objects and
// components, and the frame loop, with only the members that src/ and host/ call. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		internal Object Clone() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original)
		{
			// Anything but a GameObject is copied field by field alone, whereas Unity, given a
			// component, also clones its whole GameObject.
			if (!(original is GameObject go))
			{
				var clone = original.Clone();
				clone.name += "(Clone)";
				return clone;
			}
			var map = new Dictionary<object, object>();
			var copy = go.Copy(map);
			copy.name += "(Clone)";
			// References inside the copy are pointed at the copy's own parts.
			foreach (Component c in map.Values.OfType<Component>())
				for (var t = c.GetType(); t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (f.FieldType.IsClass && f.GetValue(c) is object v && map.TryGetValue(v, out var own))
							f.SetValue(c, own);
			Engine.roots.Add(copy);
			Engine.Wake(copy);
			return copy;
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) { Engine.doomed.Add(obj); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine)
		{
			var r = new Engine.Routine { owner = this, steps = routine };
			Engine.routines.Add(r);
			Engine.Step(r);
		}
	}

	public class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }

		public GameObject(string name) : this(name, true) { }

		GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			if (inScene) Engine.roots.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && (transform.parent ? transform.parent.gameObject.activeInHierarchy : Engine.roots.Contains(this)); }
		}

		public static GameObject Find(string name) { return Engine.Scene().FirstOrDefault(g => g.name == name); }

		public void SetActive(bool value)
		{
			activeSelf = value;
			Engine.Wake(this);
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			Engine.Wake(this);
			return c;
		}

		/// <summary>Calls the method on every MonoBehaviour of this object that has it.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			var found = false;
			foreach (var b in GetComponents<MonoBehaviour>()) found |= Engine.Send(b, methodName, value);
			if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal GameObject Copy(Dictionary<object, object> map)
		{
			var copy = new GameObject(name, false) { activeSelf = activeSelf };
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Transform child in transform)
				child.gameObject.Copy(map).transform.parent = copy.transform;
			foreach (var c in components.Skip(1))
			{
				var own = (Component)c.Clone();
				own.gameObject = copy;
				if (own is MonoBehaviour b) b.awoken = b.started = false;
				// Each Renderer's material is its own.
				if (own is Renderer r && r.material != null) r.material = r.material.Copy();
				map[c] = own;
				copy.components.Add(own);
			}
			return copy;
		}

		internal void Remove(Component c) { components.Remove(c); }
	}

	public class Transform : Component, IEnumerable
	{
		readonly List<Transform> children = new List<Transform>();
		Transform parentRef;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return parentRef; }
			set
			{
				if (parentRef) parentRef.children.Remove(this);
				else Engine.roots.Remove(gameObject);
				// Only the parent link changes and localPosition is kept, so the world position
				// moves with the new parent. Unity's parent setter keeps the world position
				// instead.
				parentRef = value;
				if (value) value.children.Add(this);
				else Engine.roots.Add(gameObject);
				Engine.Wake(gameObject);
			}
		}

		/// <summary>The parent's position plus localPosition scaled by the parent's lossyScale; rotation is ignored.</summary>
		public Vector3 position
		{
			get { return parentRef ? parentRef.position + Vector3.Scale(localPosition, parentRef.lossyScale) : localPosition; }
			set
			{
				if (!parentRef) { localPosition = value; return; }
				var s = parentRef.lossyScale;
				var d = value - parentRef.position;
				localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}

		public Vector3 lossyScale { get { return parentRef ? Vector3.Scale(parentRef.lossyScale, localScale) : localScale; } }

		public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }

		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	/// <summary>Runs the scene the way the engine does; the host drives it.</summary>
	public static class Engine
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public double resumeAt;
		}

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static double time;

		/// <summary>Assets that Resources.Load hands out by name.</summary>
		public static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
		public static bool quit;

		/// <summary>Drops the scene and the assets, then builds the next scene.</summary>
		public static void LoadScene(Action build)
		{
			foreach (var g in roots.ToList()) Kill(g);
			resources.Clear();
			routines.Clear();
			doomed.Clear();
			quit = false;
			build();
		}

		/// <summary>Takes a root object out of the scene, as a prefab asset.</summary>
		public static GameObject Asset(GameObject prefab)
		{
			roots.Remove(prefab);
			return prefab;
		}

		public static IEnumerable<GameObject> Roots() { return roots.ToList(); }

		/// <summary>Every active object, in scene order.</summary>
		public static IEnumerable<GameObject> Scene()
		{
			var order = new List<GameObject>();
			void Walk(GameObject g)
			{
				if (!g.activeInHierarchy) return;
				order.Add(g);
				foreach (Transform c in g.transform) Walk(c.gameObject);
			}
			foreach (var g in roots.ToList()) Walk(g);
			return order;
		}

		/// <summary>The message method by name, private ones too, from the class up through its bases.</summary>
		public static MethodInfo Message(Type type, string name)
		{
			if (!messages.TryGetValue((type, name), out var m))
			{
				for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				messages[(type, name)] = m;
			}
			return m;
		}

		/// <summary>Calls the message if the behaviour has it, with the arguments only where it takes them; an exception is logged.</summary>
		internal static bool Send(MonoBehaviour b, string name, params object[] args)
		{
			var m = Message(b.GetType(), name);
			if (m == null) return false;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogError(b.GetType().Name + "." + m.Name + ": " + e.InnerException); }
			return true;
		}

		static bool Live(MonoBehaviour b) { return b.enabled && b.gameObject.activeInHierarchy; }

		internal static void Wake(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (var b in g.GetComponents<MonoBehaviour>())
				if (!b.awoken)
				{
					b.awoken = true;
					Send(b, "Awake");
				}
			foreach (Transform c in g.transform) Wake(c.gameObject);
		}

		internal static void Step(Routine r)
		{
			try
			{
				if (r.steps.MoveNext())
				{
					r.resumeAt = time + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
					return;
				}
			}
			catch (Exception e) { Debug.LogError(r.owner.GetType().Name + " coroutine: " + e); }
			routines.Remove(r);
		}

		/// <summary>One frame: Start, Update, coroutines, then each camera's OnPreCull and OnRenderImage, then Destroy.</summary>
		public static void Frame()
		{
			// Time advances a fixed 1/60 s per frame. The engine itself sends only Awake, Start,
			// Update, OnPreCull and OnRenderImage, never the OnEnable, OnDisable or OnDestroy that
			// Unity sends.
			time += Time.deltaTime;
			var all = Scene().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
			foreach (var b in all)
				if (!b.started && Live(b))
				{
					b.started = true;
					Send(b, "Start");
				}
			foreach (var b in all)
				if (b.started && Live(b)) Send(b, "Update");
			// A routine ends here only when its owner is destroyed or its steps run out, whereas
			// Unity also stops an object's coroutines when that object is deactivated.
			foreach (var r in routines.ToList())
				if (r.owner.destroyed) routines.Remove(r);
				else if (time >= r.resumeAt - 1e-6) Step(r);
			foreach (var cam in Scene().SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToList())
			{
				var effects = cam.gameObject.GetComponents<MonoBehaviour>().Where(Live).ToList();
				foreach (var b in effects) Send(b, "OnPreCull");
				// A camera without a target gets a new RenderTexture and keeps it, so
				// targetTexture is non-null after the first frame, whereas in Unity null means the
				// screen.
				if (cam.targetTexture == null) cam.targetTexture = new RenderTexture();
				foreach (var b in effects) Send(b, "OnRenderImage", cam.image, cam.targetTexture);
			}
			// Destroyed objects are removed after the cameras' calls, whereas Unity removes them
			// after the Update loop and before rendering.
			foreach (var o in doomed.ToList()) Kill(o);
			doomed.Clear();
		}

		static void Kill(Object o)
		{
			o.destroyed = true;
			if (o is Component c) c.gameObject.Remove(c);
			if (!(o is GameObject g)) return;
			foreach (Transform child in g.transform) Kill(child.gameObject);
			foreach (var part in g.GetComponents<Component>()) part.destroyed = true;
			if (g.transform.parent) g.transform.parent = null;
			roots.Remove(g);
		}
	}
}
