// Stand-in for the Unity engine (not Unity's code): objects, game objects, components and transforms.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get => objectName; set => objectName = value; }

		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : (object)a == b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Does nothing here; Unity keeps the object alive when a new scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object o)
		{
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		bool on = true;
		internal List<Component> components = new List<Component>();

		public Transform transform { get; }
		public Animation animation => GetComponent<Animation>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();

		public GameObject(string name)
		{
			this.name = name;
			transform = Attach(new Transform());
			Engine.objects.Add(this);
		}

		public bool active
		{
			get => on;
			set
			{
				on = value;
				foreach (var c in components.ToArray())
				{
					if (c is Behaviour b)
					{
						Engine.Refresh(b);
					}
				}
			}
		}

		// all the flags first, then Awake/OnEnable, as Unity does
		public void SetActiveRecursively(bool state)
		{
			var all = new List<GameObject>();
			Collect(all);
			all.ForEach(g => g.on = state);
			all.ForEach(g => { if (g.on == state) g.active = state; });
		}

		void Collect(List<GameObject> all)
		{
			all.Add(this);
			foreach (var t in transform.children)
			{
				t.gameObject.Collect(all);
			}
		}

		T Attach<T>(T c) where T : Component
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = Attach(new T());
			if (c is Behaviour b)
			{
				Engine.Refresh(b);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (var c in components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		void Collect<T>(List<T> list) where T : Component
		{
			// Checks only this object's own flag, so an active child under an inactive parent is
			// still collected; Unity skips everything not active in the hierarchy.
			if (on)
			{
				foreach (var c in components)
				{
					if (c is T t)
					{
						list.Add(t);
					}
				}
			}
			foreach (var child in transform.children)
			{
				child.gameObject.Collect(list);
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var c in components.ToArray())
			{
				var m = c is Behaviour ? Engine.FindMethod(c.GetType(), methodName) : null;
				if (m != null)
				{
					received = true;
					Engine.Run(c, m, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string path)
		{
			foreach (var g in Engine.objects)
			{
				if (g.on)
				{
					string p = g.name;
					for (var t = g.transform.parent; t != null; t = t.parent)
					{
						p = t.name + "/" + p;
					}
					if (p == path || p.EndsWith("/" + path))
					{
						return g;
					}
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject?.transform;
		public Animation animation => GetComponent<Animation>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();

		public override string name { get => gameObject?.name; set => gameObject.name = value; }

		public T GetComponent<T>() where T : Component => gameObject?.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() where T : Component => gameObject?.GetComponentsInChildren<T>();
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		bool on = true;
		internal bool awoken, live, started;

		public bool enabled
		{
			get => on;
			set
			{
				on = value;
				Engine.Refresh(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Coroutines here belong to no object, so they keep running after its game object is
		/// deactivated or destroyed; Unity stops them then.
		/// </summary>
		public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Engine.StartCoroutine(routine);
		public void Invoke(string methodName, float time) => Engine.invokes.Add((Engine.now + time, this, methodName));
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parentTransform;
			// Keeps localPosition, so the world position moves with the new parent; Unity adjusts
			// the local values to keep the world position.
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				parentTransform?.children.Add(this);
			}
		}

		public Vector3 position
		{
			// Sums local positions up the chain, ignoring localScale; Unity also applies each
			// parent's scale and rotation.
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform FindChild(string name) => Find(name);

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}
	}
}
