// Stand-in for the Unity engine (UnityEngine.dll), written for this project: WWW, asset bundles,
// Resources, materials, renderers and the Android bridge. Unity's bundle format can't be read here,
// so an asset file is JSON text: {"mainAsset": "name", "assets": [ ... ]} (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public class Texture : Object { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader shader;
			// Any name gives a shader here, created and cached on the first request; Unity returns
			// null for a shader it can't find.
			if (!shaders.TryGetValue(name, out shader)) shaders[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Shader shader { get; set; }
		public Color color { get; set; }

		public Material(Shader shader) { this.shader = shader; color = new Color(1, 1, 1, 1); }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			CopyPropertiesFromMaterial(source);
		}

		public Texture GetTexture(string propertyName)
		{
			Texture texture;
			return textures.TryGetValue(propertyName, out texture) ? texture : null;
		}

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

		public void CopyPropertiesFromMaterial(Material source)
		{
			color = source.color;
			textures.Clear();
			foreach (var pair in source.textures) textures[pair.Key] = pair.Value;
		}
	}

	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always finished here, so loads happen within the call; in Unity such operations can take
		/// several frames.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundle : Object
	{
		Object[] assets;
		public Object mainAsset { get; private set; }

		internal static AssetBundle FromBytes(byte[] data)
		{
			try
			{
				using (var document = JsonDocument.Parse(data))
				{
					var bundle = new AssetBundle();
					var materials = new Dictionary<string, Material>();
					var list = new List<Object>();
					Engine.creatingAssets = true;
					var entries = document.RootElement.GetProperty("assets").EnumerateArray().ToList();
					foreach (var entry in entries.Where(e => Text(e, "type") == "Material"))
					{
						var c = Numbers(entry, "color", new float[] { 1, 1, 1, 1 });
						var material = new Material(Shader.Find(Text(entry, "shader") ?? "Diffuse")) { name = Text(entry, "name"), color = new Color(c[0], c[1], c[2], c[3]) };
						materials[material.name] = material;
						list.Add(material);
					}
					foreach (var entry in entries)
					{
						var type = Text(entry, "type");
						if (type == "Texture") list.Add(new Texture { name = Text(entry, "name") });
						else if (type == "GameObject") list.Add(Build(entry, null, materials));
					}
					bundle.assets = list.ToArray();
					var mainName = Text(document.RootElement, "mainAsset");
					bundle.mainAsset = list.FirstOrDefault(o => o.name == mainName);
					return bundle;
				}
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
			{
				return null;
			}
			finally
			{
				Engine.creatingAssets = false;
			}
		}

		static string Text(JsonElement element, string key)
		{
			JsonElement value;
			return element.TryGetProperty(key, out value) ? value.GetString() : null;
		}

		static float[] Numbers(JsonElement element, string key, float[] fallback)
		{
			JsonElement value;
			return element.TryGetProperty(key, out value) ? value.EnumerateArray().Select(v => v.GetSingle()).ToArray() : fallback;
		}

		static GameObject Build(JsonElement entry, Transform parent, Dictionary<string, Material> materials)
		{
			var go = new GameObject(Text(entry, "name"));
			go.tag = Text(entry, "tag") ?? "Untagged";
			go.transform.SetParentLocal(parent);
			var p = Numbers(entry, "position", new float[3]);
			var r = Numbers(entry, "rotation", new float[3]);
			go.transform.localPosition = new Vector3(p[0], p[1], p[2]);
			go.transform.localRotation = Quaternion.Euler(r[0], r[1], r[2]);
			var materialName = Text(entry, "material");
			if (materialName != null)
			{
				Material material;
				if (!materials.TryGetValue(materialName, out material)) material = new Material(Shader.Find("Diffuse")) { name = materialName };
				go.AddComponent<MeshRenderer>().sharedMaterial = material;
			}
			JsonElement children;
			if (entry.TryGetProperty("children", out children))
				foreach (var child in children.EnumerateArray()) Build(child, go.transform, materials);
			return go;
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest { assetBundle = FromBytes(binary) };
		}

		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? FromBytes(File.ReadAllBytes(path)) : null;
		}

		public Object[] LoadAll() { return assets.Where(a => a).ToArray(); }

		public Object[] LoadAll(Type type) { return LoadAll().Where(type.IsInstanceOfType).ToArray(); }

		public bool Contains(string name) { return LoadAll().Any(a => a.name == name); }

		public Object Load(string name) { return LoadAll().FirstOrDefault(a => a.name == name); }

		public Object Load(string name, Type type) { return LoadAll(type).FirstOrDefault(a => a.name == name); }

		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }

		/// <summary>With true, the objects loaded from the bundle are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var asset in LoadAll()) DestroyImmediate(asset, true);
			destroyed = true;
		}
	}

	public static class Resources
	{
		/// <summary>Reads Resources/&lt;path&gt;.asset under the data path; null when absent.</summary>
		public static Object Load(string path)
		{
			var file = Path.Combine(Application.dataPath, "Resources", path + ".asset");
			var bundle = File.Exists(file) ? AssetBundle.FromBytes(File.ReadAllBytes(file)) : null;
			return bundle == null ? null : bundle.mainAsset;
		}

		/// <summary>
		/// Frees nothing here, unlike Unity, which unloads assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	/// <summary>Loads file:// URLs and plain paths at once, http(s) URLs in the background.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<byte[]> download;
		readonly byte[] data;
		readonly string failure;
		AssetBundle bundle;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("http://") || url.StartsWith("https://"))
			{
				download = Fetch(url);
				return;
			}
			var path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
			try { data = File.ReadAllBytes(path); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { failure = "Couldn't open file " + path; }
		}

		static async Task<byte[]> Fetch(string url)
		{
			using (var response = await http.GetAsync(url))
			{
				if (!response.IsSuccessStatusCode)
					throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
				return await response.Content.ReadAsByteArrayAsync();
			}
		}

		/// <summary>
		/// The version is ignored and nothing is cached: each call reads or downloads afresh,
		/// whereas Unity keeps a versioned cache.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return download == null || download.IsCompleted; } }

		/// <summary>
		/// Only 0 or 1 here; Unity reports fractional progress while a download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }

		public string error
		{
			get
			{
				if (download == null || !download.IsCompleted) return failure;
				return download.IsFaulted ? download.Exception.InnerException.Message : null;
			}
		}

		public byte[] bytes
		{
			get
			{
				// An unfinished or failed request gives an empty array here, whereas Unity raises
				// an error when bytes are read before the download is done.
				if (!isDone || error != null) return new byte[0];
				return download == null ? data : download.Result;
			}
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && error == null) bundle = AssetBundle.FromBytes(bytes);
				return bundle;
			}
		}

		/// <summary>
		/// Does nothing here; Unity's Dispose stops a download in progress and frees the request.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>Calls the C# class whose full name is the Java class name, by reflection.</summary>
	public class AndroidJavaObject
	{
		readonly Type type;
		readonly object instance;

		internal AndroidJavaObject(Type type, object instance)
		{
			this.type = type;
			this.instance = instance;
		}

		object Invoke(bool isStatic, string methodName, object[] args)
		{
			// The first method with this name, static-ness and argument count is taken, whatever
			// its parameter types, unlike JNI, which matches the full signature.
			var method = type.GetMethods().FirstOrDefault(m => m.Name == methodName && m.IsStatic == isStatic && m.GetParameters().Length == args.Length);
			if (method == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
			var parameters = method.GetParameters();
			var converted = args.Select((a, i) => a == null || parameters[i].ParameterType.IsInstanceOfType(a) ? a : Convert.ChangeType(a, parameters[i].ParameterType)).ToArray();
			try { return method.Invoke(isStatic ? null : instance, converted); }
			catch (TargetInvocationException e) { throw new AndroidJavaException(e.InnerException.ToString()); }
		}

		static T Wrap<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : new AndroidJavaObject(value.GetType(), value));
			return (T)Convert.ChangeType(value, typeof(T));
		}

		public void Call(string methodName, params object[] args) { Invoke(false, methodName, args); }

		public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(false, methodName, args)); }

		public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(true, methodName, args)); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(FindType(className), null) { }

		static Type FindType(string className)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var type = assembly.GetType(className);
				if (type != null) return type;
			}
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}
	}
}
