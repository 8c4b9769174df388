// Stand-in for UnityEngine.Resources, TextAsset, SceneManager and the attributes the scripts carry.
// Resources.Load answers the assets the host registered, then the data files under Resources/
// (as TextAssets); missing art (a texture) comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text, byte[] bytes) { this.text = text; this.bytes = bytes; }
		public string text { get; }
		public byte[] bytes { get; }
	}

	public static class Resources
	{
		/// <summary>Not Unity API: the folder the data files are read from (Resources/ beside the build output).</summary>
		public static string folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Texture2D> placeholders = new Dictionary<string, Texture2D>();

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			Object asset = EngineLoop.FindAsset(path);
			if (asset != null && type.IsInstanceOfType(asset)) return asset;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string ext in new[] { "", ".txt", ".json", ".bytes", ".xml", ".csv" })
				{
					string file = Path.Combine(folder, path + ext);
					if (File.Exists(file)) return new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				}
			}
			// A Texture, a Texture2D, or a plain Object whose path contains "Sprite" (&& binds
			// before ||) never comes back null here: a missing one gets a blank 4x4 texture,
			// reused per path until Reset. Unity's Resources.Load returns null when it finds no
			// asset.
			if (type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Object) && path.Contains("Sprite"))
			{
				if (!placeholders.TryGetValue(path, out Texture2D blank))
					placeholders[path] = blank = new Texture2D(4, 4) { name = Path.GetFileName(path) };
				return blank;
			}
			return null;
		}
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
		/// <summary>
		/// Does nothing here; Unity's UnloadAsset frees the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		internal static void Reset() => placeholders.Clear();
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		public float progress => isDone ? 1f : 0f;
		public bool allowSceneActivation { get; set; } = true;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// These attributes keep none of their arguments; Unity's store them, as in
	/// TooltipAttribute.tooltip and RangeAttribute.min and max.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int l) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	/// <summary>AddComponent adds the required components first, as Unity does.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type t) { types = new[] { t }; }
		public RequireComponent(Type t, Type u) { types = new[] { t, u }; }
		public Type[] types { get; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	/// <summary>Marks an editor command; the host calls the method by reflection.</summary>
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { menuItem = itemName; }
		public string menuItem { get; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool isLoaded => name != null;
	}

	public static class SceneManager
	{
		static readonly List<string> buildOrder = new List<string>();
		static readonly List<Scene> loaded = new List<Scene>();
		static Scene active;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => active;
		public static int sceneCount => loaded.Count;

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!EngineLoop.HasScene(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			EngineLoop.QueueSceneLoad(sceneName, mode == LoadSceneMode.Additive);
		}

		/// <summary>
		/// Indices follow the order in which names are first seen here, not the build settings as
		/// in Unity.
		/// </summary>
		internal static int BuildIndex(string name)
		{
			if (!buildOrder.Contains(name)) buildOrder.Add(name);
			return buildOrder.IndexOf(name);
		}

		internal static void Loaded(string name, bool additive)
		{
			var scene = new Scene { name = name, buildIndex = BuildIndex(name) };
			if (!additive) { loaded.Clear(); active = scene; }
			loaded.Add(scene);
			sceneLoaded?.Invoke(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
		}

		internal static void Reset() { loaded.Clear(); buildOrder.Clear(); active = default; sceneLoaded = null; }
	}
}
