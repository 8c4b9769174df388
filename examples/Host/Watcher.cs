// What the host prints: scenes loaded, the menu and popup the UI manager shows, the load screen coming in
// and going out, where the menu camera stands, the gameplay state, the sound and music settings, the language
// and its font, the quality and atlases chosen and the main-menu atlas' texture (loaded or freed); and, for
// `show`, what an object and its children show on screen.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Watcher
{
	readonly Dictionary<string, string> last = new Dictionary<string, string>();
	int scenes;

	public IEnumerable<string> Changes()
	{
		for (; scenes < EngineLoop.LoadedScenes.Count; scenes++) yield return "scene loaded: " + EngineLoop.LoadedScenes[scenes];
		UIManager ui = UIManager.Instance;
		if (ui)
		{
			foreach (string change in Check("menu", Field<string>(ui, "activeMenu", "menuID"))) yield return change;
			foreach (string change in Check("popup", Field<string>(ui, "activePopup", "popupID"))) yield return change;
			foreach (string change in Check("UI", ui.camerasEnabled ? "unblocked" : "blocked")) yield return change;
		}
		GameObject loadScreen = GameObject.Find("UI/LoadScreen");
		if (loadScreen) foreach (string change in Check("load screen", loadScreen.GetComponent<Animator>().GetBool("active") ? "in" : "out")) yield return change;
		QualityManager quality = QualityManager.Instance;
		if (quality)
		{
			foreach (string change in Check("quality", quality.currentResolution + " (" + quality.quality + "), atlases " + string.Join(", ", quality.atlases.Select(a => a.referenceAtlas.replacement?.name)))) yield return change;
			UIAtlas mainMenu = quality.atlases.FirstOrDefault(a => a.name == "MainMenu")?.referenceAtlas;
			if (mainMenu) foreach (string change in Check("main-menu atlas texture", mainMenu.spriteMaterial.mainTexture ? "loaded " + mainMenu.spriteMaterial.mainTexture.name : "freed")) yield return change;
		}
		GameManager game = GameManager.Instance;
		if (game) foreach (string change in Check("settings", "sound " + (game.gameAudio ? "on" : "off") + ", music " + (game.gameMusic ? "on" : "off"))) yield return change;
		GameObject fonts = GameObject.Find("FontSwitcher");
		if (fonts) foreach (string change in Check("language", Language.CurrentLanguage() + ", font " + fonts.GetComponent<FontSwitcher>().referenceFontAtlas.replacement?.name)) yield return change;
		GameObject background = GameObject.Find("_BackgroundManager");
		if (background) foreach (string change in Check("menu camera at", background.GetComponent<BackgroundManager>().activePositionName)) yield return change;
		GameObject gameplay = GameObject.Find("_GameplayManager");
		if (gameplay) foreach (string change in Check("gameplay", gameplay.GetComponent<GameplayManager>().GetState().ToString())) yield return change;
	}

	IEnumerable<string> Check(string what, string now)
	{
		if (string.IsNullOrEmpty(now)) now = "none";
		if (last.TryGetValue(what, out string before) && before == now) yield break;
		last[what] = now;
		yield return what + ": " + now;
	}

	/// <summary>The public member of the object that o keeps in its private field (null when there is none).</summary>
	public static T Field<T>(object o, string field, string member) where T : class
	{
		object value = o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		return value?.GetType().GetField(member).GetValue(value) as T;
	}

	/// <summary>The named active object and its active children, one a line: path, position (rotation z and
	/// scale where not default) and what each part shows.</summary>
	public static IEnumerable<string> Show(string name)
	{
		GameObject target = GameObject.Find(name);
		if (target == null) return new[] { "show: no active object " + name };
		return Lines(target.transform, name);
	}

	static IEnumerable<string> Lines(Transform t, string path)
	{
		string line = path + " " + At(t.position);
		float angle = t.eulerAngles.z;
		if (Mathf.Abs(Mathf.DeltaAngle(angle, 0)) > 0.01f) line += " rotation z " + angle.ToString("0.#");
		if (t.lossyScale != Vector3.one) line += " scale " + At(t.lossyScale);
		foreach (Component part in t.GetComponents<Component>())
		{
			string shows = Shows(part);
			if (shows != null) line += "; " + shows + (part is Behaviour b && !b.enabled || part is Renderer r && !r.enabled ? " (off)" : "");
		}
		yield return line;
		foreach (Transform child in t)
			if (child.gameObject.activeSelf)
				foreach (string childLine in Lines(child, path + "/" + child.name)) yield return childLine;
	}

	static string Shows(Component part)
	{
		switch (part)
		{
			case UILabel label: return "label \"" + label.text + "\"";
			case UISprite sprite: return ("sprite " + sprite.spriteName).TrimEnd() + (sprite.type == UISprite.Type.Filled && sprite.fillAmount < 1f ? " fill " + sprite.fillAmount.ToString("0.##") : "");
			case UITexture texture: return "texture " + texture.mainTexture?.name;
			case SpriteRenderer renderer when renderer.sprite != null: return "sprite " + renderer.sprite.name + Materials(renderer);
			case Renderer renderer: return "renderer" + Materials(renderer);
			case Animator animator: return "animator " + (animator.CurrentState() ?? "no state") + (animator.BoolsOn().Any() ? " [" + string.Join(", ", animator.BoolsOn()) + "]" : "")
				+ Group(animator.Floats().Select(f => f.Key + " " + Value(f.Value))) + Group(animator.LayerWeights().Select(w => "layer " + w.Key + " weight " + Value(w.Value)));
			case UIPanel panel: return "panel alpha " + Value(panel.alpha);
			case Animation animation when animation.isPlaying: return "animation " + string.Join(", ", animation.Cast<AnimationState>().Where(a => a.enabled).Select(a => a.name + " speed " + Value(a.speed)));
			default: return null;
		}
	}

	// the values the code set on the renderer's materials, a material each
	static string Materials(Renderer renderer) => string.Concat(renderer.sharedMaterials.Where(m => m != null).Select(m => Group(m.Values().Select(v => v.Key + " " + Value(v.Value)))));

	// named values in brackets, nothing where there are none
	static string Group(IEnumerable<string> values) => values.Any() ? " (" + string.Join(", ", values) + ")" : "";

	static string Value(object value) => value switch
	{
		float f => ((float)System.Math.Round(f, 2) + 0f).ToString("0.##"),
		Vector2 v => At(v),
		Object o => o ? o.name : "none",
		null => "none",
		_ => value.ToString(),
	};

	static string At(Vector3 v) => "(" + v.x.ToString("0.##") + ", " + v.y.ToString("0.##") + (v.z != 0 ? ", " + v.z.ToString("0.##") : "") + ")";
}
