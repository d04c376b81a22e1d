// Stand-in for the UnityEngine game engine, which does not run here: only the members that the
// scripts in src/ and the example call, each doing its plain job. Objects, transforms, a simple
// physics step (gravity, forces, yaw torque, a floor at y = 0) and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		/// <summary>
		/// Only a null reference is false here; Unity also treats a destroyed object as false.
		/// </summary>
		public static implicit operator bool(Object o) => o is not null;
		public override string ToString() => name;
	}

	public class GameObject : Object
	{
		// every live object, inactive ones included, in the order they were made
		public static List<GameObject> live = new List<GameObject>();
		public List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf = true;
		public GameObject(string name)
		{
			this.name = name;
			live.Add(this);
			transform = AddComponent<Transform>();
		}
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) { activeSelf = value; }
		public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this, name = name };
			components.Add(c);
			// Awake runs at once here, even on an inactive object; Unity waits until the object
			// becomes active.
			if (c is MonoBehaviour m)
				m.message("Awake");
			return c;
		}
		// calls the named method on every behaviour of this object that has it, private ones too
		public void SendMessage(string method, object arg = null)
		{
			// A method that no behaviour defines is skipped silently here; by default Unity
			// reports an error when a message has no receiver.
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
				m.message(method, arg);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal void message(string method, object arg = null)
		{
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				// the engine logs a script's exception and goes on with the frame
				Console.Error.WriteLine(e.InnerException);
			}
		}
	}

	public class Transform : Component
	{
		public Transform parent;
		public List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public void SetParent(Transform p)
		{
			// This keeps localPosition and leaves the old parent's children list unchanged;
			// Unity's one-argument SetParent keeps the world position and moves the child out of
			// its old parent.
			parent = p;
			p.children.Add(this);
		}
		public Transform GetChild(int i) => children[i];
		public Vector3 position
		{
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}
		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 localEulerAngles
		{
			get => localRotation.eulerAngles;
			set => localRotation = Quaternion.Euler(value);
		}
		public Vector3 up => rotation * new Vector3(0, 1, 0);
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public Vector3 TransformPoint(Vector3 p) => position + rotation * p;
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public override string ToString() => $"({x:0.###}, {y:0.###})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public override string ToString() => $"({x:0.###}, {y:0.###}, {z:0.###})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		static Quaternion axis(float deg, float ax, float ay, float az)
		{
			float h = deg * MathF.PI / 360, s = MathF.Sin(h);
			return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(h));
		}
		// the engine's order: about Z first, then X, then Y
		public static Quaternion Euler(Vector3 e) => axis(e.y, 0, 1, 0) * axis(e.x, 1, 0, 0) * axis(e.z, 0, 0, 1);
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
		public Vector3 eulerAngles
		{
			get
			{
				float sx = Math.Clamp(2 * (w * x - y * z), -1f, 1f);
				float ex = MathF.Asin(sx);
				float ey = MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
				float ez = MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
				return new Vector3(deg(ex), deg(ey), deg(ez));
			}
		}
		static float deg(float r) => (r * 180 / MathF.PI % 360 + 360) % 360;
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }
	public enum ForceMode { Force, Acceleration }

	public class Rigidbody : Component
	{
		public float mass = 1, drag, maxAngularVelocity = 7;
		public bool useGravity = true;
		public Vector3 velocity, angularVelocity;
		public RigidbodyConstraints constraints;
		Vector3 acceleration;
		float torque;
		public void AddForce(Vector3 f) => acceleration += f / mass;
		/// <summary>
		/// The position is ignored here, so no torque arises; Unity adds torque from the point's
		/// offset.
		/// </summary>
		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode) => acceleration += mode == ForceMode.Force ? f / mass : f;
		/// <summary>
		/// Only the y part is kept here, as yaw about the world up axis; Unity applies all three
		/// axes in local space.
		/// </summary>
		public void AddRelativeTorque(Vector3 t) => torque += t.y;
		// one step: gravity, the forces and the yaw torque of the step, drag, then the floor at y = 0
		public void step(float dt)
		{
			if (useGravity)
				acceleration.y -= 9.81f;
			velocity = (velocity + acceleration * dt) * Math.Max(0, 1 - drag * dt);
			angularVelocity.y = Math.Clamp(angularVelocity.y + torque / mass * dt, -maxAngularVelocity, maxAngularVelocity);
			acceleration = new Vector3(0, 0, 0);
			torque = 0;
			Vector3 p = transform.position + velocity * dt;
			if (p.y < 0)
			{
				p.y = 0;
				velocity.y = Math.Max(0, velocity.y);
			}
			transform.position = p;
			transform.rotation = Quaternion.Euler(new Vector3(0, angularVelocity.y * dt * 180 / MathF.PI, 0)) * transform.rotation;
		}
	}

	public struct JointMotor
	{
		public float targetVelocity, force;
		public bool freeSpin;
	}

	public class HingeJoint : Component
	{
		public JointMotor motor;
		public bool useMotor;
	}

	public class Collider : Component { }

	public class Collision
	{
		public Collider collider;
	}

	public static class Time
	{
		public static int frameCount;
		/// <summary>
		/// Fixed at 0.02 s everywhere here; in Unity, deltaTime inside Update is the real time of
		/// the frame.
		/// </summary>
		public static float deltaTime = 0.02f;
		public static float time => frameCount * deltaTime;
	}

	public static class Random
	{
		static System.Random r = new System.Random();
		public static float Range(float min, float max) => min + (float)r.NextDouble() * (max - min);
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying;
		public float pitch = 1;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Material
	{
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
		public void SetTextureOffset(string name, Vector2 v) { offsets[name] = v; }
		public void SetTextureScale(string name, Vector2 v) { scales[name] = v; }
		public Vector2 GetTextureOffset(string name) => offsets[name];
		public Vector2 GetTextureScale(string name) => scales[name];
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public int pixelWidth => (int)(1920 * rect.width);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public override string ToString() => $"RGBA({r:0.000}, {g:0.000}, {b:0.000}, {a:0.000})";
	}

	public struct Color32
	{
		public byte r, g, b, a;
	}

	public class Sprite : Object { }

	public static class QualitySettings
	{
		static int level = 5;
		public static int vSyncCount;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class Application
	{
		public static int targetFrameRate;
		// a per-user folder, made when missing
		public static string persistentDataPath = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "flightscreen")).FullName;
	}

	public static class Resources
	{
		public static T[] FindObjectsOfTypeAll<T>() where T : class => GameObject.live.SelectMany(g => g.components.OfType<T>()).ToArray();
	}

	// runs frames as the engine does: Start once, FixedUpdate, the physics step, Update, OnGUI
	public static class Engine
	{
		static List<T> active<T>() => GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
		static IEnumerable<MonoBehaviour> behaviours() => active<MonoBehaviour>().Where(m => m.enabled).ToList();
		public static void frame()
		{
			Time.frameCount++;
			foreach (MonoBehaviour m in behaviours().Where(m => !m.started))
			{
				m.started = true;
				m.message("Start");
			}
			// Exactly one FixedUpdate and one physics step run per frame here; Unity runs as many
			// as elapsed time calls for, possibly none or several.
			foreach (MonoBehaviour m in behaviours())
				m.message("FixedUpdate");
			foreach (Rigidbody r in active<Rigidbody>())
				r.step(Time.deltaTime);
			foreach (string s in new[] { "Update", "OnGUI" })
				foreach (MonoBehaviour m in behaviours())
					m.message(s);
			SceneManagement.SceneManager.loadpending();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		// the scenes' builders by name: they make the scene's objects in code
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Scene active;
		static string pending;
		public static Scene GetActiveScene() => active;
		public static void LoadScene(string name) { pending = name; }
		internal static void loadpending()
		{
			if (pending != null)
				load(pending);
		}
		// replaces the live objects by the named scene's; an unknown name gives an empty scene
		public static void load(string name)
		{
			pending = null;
			// Objects are dropped here without OnDisable or OnDestroy, which Unity sends when it
			// unloads a scene.
			GameObject.live.Clear();
			active.name = name;
			// An unknown name loads an empty scene here; Unity logs an error and keeps the current
			// scene.
			bool known = scenes.TryGetValue(name, out Action build);
			Console.WriteLine("loaded scene " + name + (known ? "" : ": no such scene, empty"));
			build?.Invoke();
		}
	}
}
