// Stand-in for the Unity engine (not the engine itself): objects, components, the hierarchy,
// Start() and coroutines, with only what the game's scripts call and a host needs to run a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// A copy of the object with its components and children; references inside the copy point
		// at the copy's own parts.
		public static GameObject Instantiate(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, map);
			foreach (Component c in map.Values.OfType<Component>())
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mine)) f.SetValue(c, mine);
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			map[original] = copy;
			RectTransform from = (RectTransform)original.transform, to = (RectTransform)copy.transform;
			map[from] = to;
			to.sizeDelta = from.sizeDelta;
			to.anchoredPosition = from.anchoredPosition;
			foreach (Component c in original.components.Skip(1))
			{
				Component mine = (Component)c.MemberwiseClone();
				mine.gameObject = copy;
				if (mine is MonoBehaviour b) b.started = false;
				copy.components.Add(mine);
				map[c] = mine;
			}
			foreach (Transform child in original.transform) Copy(child.gameObject, map).transform.SetParent(to, false);
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, while Unity gives an object made with new
			// GameObject a plain Transform.
			AddComponent<RectTransform>();
			Engine.objects.Add(this);
		}

		/// <summary>
		/// Only the flag changes: unlike Unity, no OnEnable or OnDisable runs and the object's
		/// coroutines keep running.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component, new()
		{
			// Unity calls Awake as a component is added; this stub never calls Awake, and Start
			// waits for Engine.Run.
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform parent;
		readonly List<Transform> children = new List<Transform>();

		/// <summary>
		/// worldPositionStays is ignored, since this stub keeps no positions to adjust.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (parent != null) parent.children.Remove(this);
			parent = p;
			if (p != null) p.children.Add(this);
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal object wait;
		internal float until;
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		// Runs the coroutine at once up to its first yield, as the engine does.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine };
			Engine.Step(c);
			return c;
		}
	}

	public class WaitForEndOfFrame { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// The engine's player loop, for a host: Start() once per behaviour, then frames until no
	// coroutine waits.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> waiting = new List<Coroutine>();
		const float frame = 1f / 60f;

		// Forgets the loaded scene, as loading another one does.
		public static void Clear()
		{
			objects.Clear();
			waiting.Clear();
		}

		public static void Run()
		{
			StartBehaviours();
			while (waiting.Count > 0)
			{
				Time.time += frame;
				List<Coroutine> ready = waiting.Where(c => c.wait is WWW w ? w.isDone : Time.time >= c.until).ToList();
				if (WWW.inFlight > 0) Thread.Sleep((int)(frame * 1000));
				foreach (Coroutine c in ready)
				{
					waiting.Remove(c);
					Step(c);
				}
				StartBehaviours();
			}
		}

		static void StartBehaviours()
		{
			foreach (MonoBehaviour b in objects.ToList().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => !b.started).ToList())
			{
				b.started = true;
				b.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
			}
		}

		internal static void Step(Coroutine c)
		{
			if (!c.routine.MoveNext()) return;
			c.wait = c.routine.Current;
			// Any yield but WaitForSeconds resumes next frame, WaitForEndOfFrame included; Unity
			// resumes that one at the same frame's end.
			c.until = Time.time + (c.wait is WaitForSeconds s ? s.seconds : frame / 2);
			waiting.Add(c);
		}
	}
}
