// Stand-in for the Unity engine (UnityEngine.dll), written for this project: cameras and their
// perspective projection, sphere linecasts, time, input, screen, application settings and logging.
// Settings come from the environment: UNITY_DATA_PATH, UNITY_PERSISTENT_DATA_PATH, UNITY_PLATFORM.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		/// <summary>
		/// orthographicSize is stored but none of the projections below reads it, so every
		/// conversion here is perspective; Unity projects orthographic cameras with it.
		/// </summary>
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>()
					.FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
			}
		}

		public static Camera mainCamera { get { return main; } }

		float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		float Aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			return new Vector3(0.5f + local.x / (z * TanHalf * Aspect) / 2, 0.5f + local.y / (z * TanHalf) / 2, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = WorldToViewportPoint(position);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float vx = (position.x / Screen.width - rect.x) / rect.width;
			float vy = (position.y / Screen.height - rect.y) / rect.height;
			var local = new Vector3((vx - 0.5f) * 2 * position.z * TanHalf * Aspect, (vy - 0.5f) * 2 * position.z * TanHalf, position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			var far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1));
			return new Ray(transform.position, far - transform.position);
		}
	}

	public class Collider : Component { }
	public class MeshCollider : Collider { }

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>Hits active sphere colliders along the segment, nearest first.</summary>
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			var segment = end - start;
			float length = segment.magnitude;
			var direction = segment.normalized;
			bool hit = false;
			// Only SphereCollider is tested, so MeshCollider and other colliders are never hit,
			// unlike Unity, which tests every collider kind.
			foreach (SphereCollider sphere in Object.FindObjectsOfType(typeof(SphereCollider)))
			{
				var scale = sphere.transform.localScale;
				float radius = sphere.radius * Math.Max(scale.x, Math.Max(scale.y, scale.z));
				var toCenter = sphere.transform.position - start;
				float along = Vector3.Dot(toCenter, direction);
				float squared = Vector3.Dot(toCenter, toCenter) - along * along;
				if (squared > radius * radius) continue;
				// A start inside the sphere clamps to distance 0 and counts as a hit; Unity's
				// linecast does not report a collider it starts inside.
				float distance = Math.Max(0, along - (float)Math.Sqrt(radius * radius - squared));
				if (distance > length || along < -radius) continue;
				if (!hit || distance < hitInfo.distance)
				{
					hit = true;
					hitInfo = new RaycastHit { collider = sphere, distance = distance, point = start + direction * distance };
				}
			}
			return hit;
		}
	}

	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		/// <summary>
		/// A fixed, settable 1/60 that timeScale does not change, unlike Unity, where deltaTime is
		/// the measured frame time scaled by timeScale.
		/// </summary>
		public static float deltaTime = 1f / 60f;
		public static float timeScale = 1f;
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void Advance()
		{
			time += deltaTime;
			frameCount++;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode { None, LeftShift, RightShift, LeftControl, RightControl, Mouse0, Mouse1 }

	/// <summary>Input state is set by the host (player commands, tests) between frames.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> previous = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; set; }
		public static List<Touch> touches = new List<Touch>();
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static float GetAxis(string axisName)
		{
			float value;
			// An axis never set gives 0 here; Unity throws for an axis name that is not set up.
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) keys.Add(key); else keys.Remove(key);
		}

		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		internal static void BeginFrame()
		{
			down.Clear();
			foreach (var key in keys) if (!previous.Contains(key)) down.Add(key);
			previous.Clear();
			previous.UnionWith(keys);
		}

		internal static void ResetAll()
		{
			keys.Clear(); previous.Clear(); down.Clear(); axes.Clear(); touches.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string Setting(string name, string fallback)
		{
			var value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		public static RuntimePlatform platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Setting("UNITY_PLATFORM", "Android"));
		public static string dataPath = Path.GetFullPath(Setting("UNITY_DATA_PATH", "Assets"));
		static string persistent = Path.GetFullPath(Setting("UNITY_PERSISTENT_DATA_PATH", "persistent"));
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName { get; internal set; }

		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(persistent); return persistent; }
			// Unity's persistentDataPath has no setter.
			set { persistent = Path.GetFullPath(value); }
		}

		/// <summary>At the end of the frame every scene object is destroyed and the scene's builder runs.</summary>
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[log] " + message); }
		public static void LogWarning(object message) { Console.WriteLine("[warn] " + message); }
		public static void LogError(object message) { Console.WriteLine("[error] " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("[error] " + exception); }
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
