// Solutions and medals: recorded solution files are level content. Scenes.RegisterSolution writes one with
// ES2Writer in the layout SolutionManager.LoadSolution reads (step count; per step type, objectID, position,
// timeStamp, then scale for a balloon or wheel, direction for a button, direction and points for a tongue or
// gum) and registers its bytes as the TextAsset "solution_level{w}-{l}" (or "medalsolution_level{w}-{l}") that
// ES2's Resources location loads. The host's levels' solutions are in LevelScenes.cs. The hint markers are SolutionObject prefabs in a
// PoolManager pool, under the names SolutionManager asks for; their Animator's "Active" shows a marker, "Arrows"
// 1/0 points a balloon marker's arrows up/down (HintLog prints both). The popups FreeSolution,
// BuySolutionsPrompt and MedalGoal are added to "UI".
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Type = SolutionManager.SolutionStepType;

public static partial class Scenes
{
	public static readonly string[] MarkerNames = { "Tongue", "Gum", "Tack", "Spider", "Spike", "Star", "Zapper", "Button", "ButtonPress", "BalloonTiny", "BalloonSmall", "BalloonMedium", "BalloonLarge", "WheelLeft", "WheelRight" };

	/// <summary>A recorded step; points are local to the position (a tongue's line), direction is a tongue's goal in the world.</summary>
	public static SolutionManager.SolutionStep Step(Type type, int objectID, Vector3 position, float timeStamp, float scale = 0f, Vector3 direction = default, params Vector3[] points) =>
		new SolutionManager.SolutionStep { stepType = type, objectID = objectID, position = position, timeStamp = timeStamp, scale = scale, direction = direction, points = new List<Vector3>(points) };

	/// <summary>The standard level's solution: the first tongue straight from the mouth to the popcorn.</summary>
	public static SolutionManager.SolutionStep StandardTongueStep(int cord = 0, float timeStamp = 1f) =>
		Step(Type.Tongue, cord, StandardMouth, timeStamp, 0f, StandardPopcorn, Vector3.zero, StandardPopcorn - StandardMouth);

	/// <summary>Writes the recorded solution of a level (world and level indexes from 0) where the game loads it.</summary>
	public static void RegisterSolution(int world, int level, bool medal, params SolutionManager.SolutionStep[] steps)
	{
		string name = (medal ? "medalsolution_level" : "solution_level") + world + "-" + level;
		string file = name + ".recording";
		using (ES2Writer writer = ES2Writer.Create(file))
		{
			writer.Write(steps.Length);
			foreach (SolutionManager.SolutionStep step in steps)
			{
				writer.Write((int)step.stepType);
				writer.Write(step.objectID);
				writer.Write(step.position);
				writer.Write(step.timeStamp);
				if (step.stepType == Type.Balloon || step.stepType == Type.Wheel) writer.Write(step.scale);
				else if (step.stepType == Type.Button || step.stepType == Type.ButtonPress) writer.Write(step.direction);
				else if (step.stepType == Type.Tongue || step.stepType == Type.Gum)
				{
					writer.Write(step.direction);
					writer.Write(step.points.Count);
					foreach (Vector3 point in step.points) writer.Write(point);
				}
			}
			writer.Save(false);
		}
		string full = Path.Combine(Application.persistentDataPath, file);
		EngineLoop.RegisterAsset(name, new TextAsset(null, File.ReadAllBytes(full)));
		File.Delete(full);
	}

	/// <summary>Marks an object of a level as the unique object a solution step names (LevelInfo's Gather Unique Ids).</summary>
	public static void AddUniqueObject(Level level, Transform target, int id)
	{
		target.gameObject.AddComponent<UniqueId>().SetId(id);
		level.info.uniqueObjects.Add(new LevelInfo.UniqueObject { transform = target, id = id });
	}

	static GameObject MarkerPrefab(string name) => EngineLoop.CreatePrefab(name, go =>
	{
		if (name == "Tongue") Curve(go, 64);
		go.AddComponent<Animator>();
		go.AddComponent<SolutionObject>();
		go.AddComponent<HintLog>();
	});

	// the hint markers' pool; its root and preloaded markers are made by PoolManager.Awake
	static void AddSolutionPool(PoolManager pools)
	{
		var pool = new PoolManager.pool { poolName = "SolutionObjects", type = PoolManager.ItemType.SolutionObject, prefabs = new List<PoolManager.pool.objects>() };
		foreach (string name in MarkerNames)
			pool.prefabs.Add(new PoolManager.pool.objects { name = name, prefab = MarkerPrefab(name), preloadAmount = 1, inPool = new List<GameObject>() });
		pools.pools.Add(pool);
	}

	static partial void AddSolutionPopups(Transform ui)
	{
		AddSolutionPool(ui.Find("_PoolManager").GetComponent<PoolManager>());
		LevelSolutions();

		Popup_FreeSolution free = AddPopup<Popup_FreeSolution>("FreeSolution", ui);
		free.title = Add<UILabel>("Title", free.transform);
		Button(Obj("FreeSolution_Close", free.transform), free, "OnClickClose");

		Popup_BuySolutionsPrompt prompt = AddPopup<Popup_BuySolutionsPrompt>("BuySolutionsPrompt", ui);
		Button(Obj("BuySolutionsPrompt_Shop", prompt.transform), prompt, "OnClickGoToShop");
		Button(Obj("BuySolutionsPrompt_Close", prompt.transform), prompt, "OnClickClose");

		// the medal goal: one layout per number of goals, each with its goals' places
		Popup_MedalGoal goal = AddPopup<Popup_MedalGoal>("MedalGoal", ui);
		Transform t = goal.transform;
		goal.title = Add<UILabel>("Title", t);
		goal.medalCollectedFrame = Obj("MedalCollectedFrame", t);
		Button(Obj("MedalGoal_Close", t), goal, "OnClickClose");
		Popup_MedalGoal.MedalInfo info = goal.medalInfo;
		for (int n = 1; n <= 3; n++)
		{
			var places = new List<Vector2>();
			for (int i = 0; i < n; i++) places.Add(new Vector2((i - (n - 1) / 2f) * 200f, 0f));
			info.goalInfo.Add(new Popup_MedalGoal.GoalInfo { root = Obj("Goals" + n, t), positions = places });
		}
		for (int i = 0; i < 4; i++) info.starGoals.Add(Obj("StarGoal" + i, t).transform);
		Transform Root(string name) => Obj(name, t).transform;
		UILabel Label(Transform root) => Add<UILabel>("Label", root);
		info.timeGoal = new Popup_MedalGoal.TimeInfo { timeRoot = Root("TimeGoal") };
		info.timeGoal.timeLabel = Label(info.timeGoal.timeRoot);
		info.scoreGoal = new Popup_MedalGoal.ScoreInfo { scoreRoot = Root("ScoreGoal") };
		info.scoreGoal.scoreLabel = Label(info.scoreGoal.scoreRoot);
		info.sliderGoal = new Popup_MedalGoal.SliderInfo { sliderRoot = Root("SliderGoal") };
		info.sliderGoal.sliderLabel = Label(info.sliderGoal.sliderRoot);
		info.gumGoal = new Popup_MedalGoal.GumInfo { gumRoot = Root("GumGoal") };
		info.gumGoal.gumLabel = Label(info.gumGoal.gumRoot);
		info.buttonGoal = new Popup_MedalGoal.ButtonInfo { buttonRoot = Root("ButtonGoal") };
		info.buttonGoal.buttonLabel = Label(info.buttonGoal.buttonRoot);
		info.balloonGoal = new Popup_MedalGoal.BalloonInfo { balloonRoot = Root("BalloonGoal") };
		info.balloonGoal.balloonLabel = Label(info.balloonGoal.balloonRoot);
		info.spiderGoal = new Popup_MedalGoal.SpiderInfo { spiderRoot = Root("SpiderGoal") };
		info.spiderGoal.spiderLabel = Label(info.spiderGoal.spiderRoot);
		info.wheelGoal = new Popup_MedalGoal.WheelInfo { wheelRoot = Root("WheelGoal") };
		info.wheelGoal.wheelLabel = Label(info.wheelGoal.wheelRoot);
	}
}

/// <summary>The marker's controller as the host plays it: put away by the pool, it goes back to its entry state
/// (parameters cleared). Prints the marker's changes for the player at the host: shown or hidden where, arrows.</summary>
public class HintLog : MonoBehaviour
{
	Animator animator;
	bool shown;
	float arrows = -1f;

	void Awake() => animator = GetComponent<Animator>();

	void OnDisable()
	{
		animator.Rebind();
		if (shown) Debug.Log("hint " + name.Replace("(Clone)", "") + " hidden");
		shown = false;
		arrows = -1f;
	}

	void LateUpdate()
	{
		Vector3 p = transform.position;
		if (animator.GetBool("Active") != shown)
		{
			shown = !shown;
			Debug.Log("hint " + name.Replace("(Clone)", "") + (shown ? " shown at (" + p.x.ToString("0.##") + ", " + p.y.ToString("0.##") + ")" : " hidden"));
		}
		if (shown && animator.GetFloat("Arrows") != arrows && name.StartsWith("Balloon"))
		{
			arrows = animator.GetFloat("Arrows");
			Debug.Log("hint " + name.Replace("(Clone)", "") + ": arrows " + (arrows > 0.5f ? "up (tap to grow)" : "down (hold to shrink)"));
		}
	}
}
