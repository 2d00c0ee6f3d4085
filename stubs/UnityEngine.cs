// Stand-in for the Unity engine: the part of its old API that the game's scripts touch, so that
// they build and run outside the engine. Not Unity: scenes are built in code, an inactive object
// stands for a prefab asset (its copy comes out active, as a prefab's would), and Engine.Step is
// the engine's fixed step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Only a null reference tests false here; in Unity a destroyed object also tests false.
		/// </summary>
		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}

		// Copies a GameObject with its children and their components; public fields that point at
		// parts of the original point at the matching parts of the copy.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = ((GameObject)original).Copy(copies, null);
			foreach (KeyValuePair<Object, Object> pair in copies)
			{
				// Only public fields are copied; Unity also copies private fields marked
				// SerializeField.
				foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					object value = field.GetValue(pair.Key);
					Object reference = value as Object;
					field.SetValue(pair.Value, reference != null && copies.ContainsKey(reference) ? copies[reference] : value);
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.Broadcast("OnEnable");
			return copy;
		}

		public static void Destroy(Object obj)
		{
			// Only a GameObject can be destroyed here, and at once; Unity also destroys components
			// and waits for the end of the frame.
			GameObject gameObject = (GameObject)obj;
			if (gameObject.activeInHierarchy)
				gameObject.Broadcast("OnDisable");
			gameObject.Remove();
			gameObject.transform.parent = null;
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			activeSelf = true;
			transform = new Transform();
			Attach(transform);
			scene.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			// Only OnEnable is called; Unity also calls Awake on the new component.
			if (activeInHierarchy && component is MonoBehaviour)
				(component as MonoBehaviour).Call("OnEnable");
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			// Inactive children are included; Unity's call without an includeInactive argument
			// leaves them out.
			return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			activeSelf = value;
			if (wasActive != activeInHierarchy)
				Broadcast(value ? "OnEnable" : "OnDisable");
		}

		public void SendMessage(string methodName)
		{
			// A message that no behaviour handles is ignored; Unity logs an error by default.
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
				behaviour.Call(methodName);
		}

		public static GameObject Find(string name)
		{
			return scene.FirstOrDefault(obj => obj.activeInHierarchy && obj.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return scene.FirstOrDefault(obj => obj.activeInHierarchy && obj.tag == tag);
		}

		void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
		}

		// Sends the message to this object and to each child that is active in its own right.
		internal void Broadcast(string methodName)
		{
			SendMessage(methodName);
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelf)
					child.gameObject.Broadcast(methodName);
		}

		internal void Remove()
		{
			SendMessage("OnDestroy");
			scene.Remove(this);
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Remove();
		}

		internal GameObject Copy(Dictionary<Object, Object> copies, Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.activeSelf = parent == null || activeSelf;
			copy.transform.parent = parent;
			copies[this] = copy;
			copies[transform] = copy.transform;
			foreach (Component component in components.Skip(1))
			{
				Component clone = (Component)Activator.CreateInstance(component.GetType());
				copy.Attach(clone);
				copies[component] = clone;
			}
			foreach (Transform child in transform.children)
				child.gameObject.Copy(copies, copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal void Call(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null)
				method.Invoke(this, null);
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 position
		{
			// Parent rotation and scale are ignored: the world position is the parent's plus the
			// local offset, unlike Unity.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				position = world;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
		}
	}

	// Mass 1: a velocity change and an impulse both add straight to the velocity, when the body
	// next moves.
	public class Rigidbody : Component
	{
		Vector3 forces;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public RigidbodyConstraints constraints;
		public bool useGravity = true;
		public bool isKinematic;
		public float drag;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			forces += force;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			// The position is ignored, so no spin results, unlike Unity.
			forces += force;
		}

		/// <summary>
		/// Constraints and isKinematic are not read, so a kinematic body is still moved here,
		/// unlike Unity.
		/// </summary>
		internal void Move()
		{
			velocity += forces;
			forces = Vector3.zero;
			if (useGravity)
				velocity.y -= 9.81f * Time.deltaTime;
			velocity = velocity * Math.Max(0f, 1f - drag * Time.deltaTime);
			transform.position += velocity * Time.deltaTime;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Animation : Component
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public AnimationState this[string name]
		{
			get
			{
				// Any name gets a state here; Unity gives null for a clip that the Animation
				// lacks.
				if (!states.ContainsKey(name))
					states[name] = new AnimationState();
				return states[name];
			}
		}

		public void CrossFade(string animation, float fadeLength)
		{
			playing = animation;
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			playing = animation;
		}

		public bool IsPlaying(string name)
		{
			return playing == name;
		}
	}

	public class AnimationState
	{
		public float speed = 1f;
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission;
	}

	public class AudioSource : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			// isPlaying stays true from then on; in Unity it goes false when the clip ends.
			isPlaying = true;
		}
	}

	public class Texture2D : Object
	{
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		internal static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float half = angle * (float)Math.PI / 360f;
			float length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			float scale = (float)Math.Sin(half) / length;
			return new Quaternion(axis.x * scale, axis.y * scale, axis.z * scale, (float)Math.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			                      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			                      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			                      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
	}

	public struct RaycastHit
	{
	}

	public enum ForceMode { Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum Space { World = 0, Self = 1 }
	public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Math.Max(0f, Math.Min(1f, t));
		}

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Always 0.02; in Unity this fixed value holds only inside FixedUpdate, and elsewhere it
		/// is the last frame's length.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static string loadedLevelName;

		public static void LoadLevel(string name)
		{
			// Only the name is recorded; nothing is loaded and no object is destroyed.
			loadedLevelName = name;
		}
	}

	// The engine's fixed step: Start once on each active behaviour not yet started, then
	// FixedUpdate on each active behaviour, then each active body moves.
	public static class Engine
	{
		public static void Step()
		{
			foreach (MonoBehaviour behaviour in ActiveComponents<MonoBehaviour>())
			{
				if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.started = true;
					behaviour.Call("Start");
				}
			}
			foreach (MonoBehaviour behaviour in ActiveComponents<MonoBehaviour>())
				if (behaviour.gameObject.activeInHierarchy)
					behaviour.Call("FixedUpdate");
			foreach (Rigidbody body in ActiveComponents<Rigidbody>())
				body.Move();
		}

		// Destroys every object, as loading another level does.
		public static void Clear()
		{
			foreach (GameObject obj in GameObject.scene.Where(obj => obj.transform.parent == null).ToArray())
				Object.Destroy(obj);
		}

		static T[] ActiveComponents<T>()
		{
			return GameObject.scene.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<T>()).ToArray();
		}
	}
}
