// The boss's spline parts in play as the tongue moves: the body on the spline point nearest the tongue's
// end (SplineAnimatorClosestPoint), the tongue's joint turned by the curve at that point (SplineCurveValue),
// the node leaning with the tongue at its capped speed (SplineInterpolateNodes), and the rest pose again
// after a restart.
using UnityEngine;
using Xunit;

public class SplineFollowTests : GameTest
{
	static void Near(Vector3 expected, Vector3 actual, float within) => Assert.True(Vector3.Distance(expected, actual) <= within, $"{actual} is not near {expected}");

	[Fact]
	public void BossFollowsTheTongueEndOnItsSplineAndRestsAgainAfterARestart()
	{
		SplineAnimatorClosestPoint boss = null;
		Scenes.Level level = null;
		// the spline runs straight from (-4, 3) to (4, 3); the node leans between (-4, 2) and (-4, 4)
		Scenes.CustomLevels["World1_Level_03"] = l => { Scenes.StandardLevel(l); boss = Scenes.AddBoss(l, new Vector2(-4, 3), new Vector2(4, 3)); level = l; };
		StartGame();
		Scenes.OpenLevel("World1_Level_03");
		EngineLoop.Run(4f);
		Transform lean = level.root.Find("Lean"), joint = boss.tongueJoint;
		// at rest: the body on the spline's point nearest the handle (its start) plus its offset, the joint
		// on the start cap turned by the curve's value there, the node low as the tongue hangs down
		Near(new Vector3(-4, 3.5f), boss.transform.position, 0.01f);
		Assert.Equal(0f, boss.GetAlpha(), 3);
		Near(boss.startCap.position, joint.position, 0.001f);
		Assert.Equal(330f, joint.eulerAngles.x, 1);
		Near(new Vector3(-4, 2), lean.position, 0.001f);

		Player.Touch(level.handles[0].transform.position, TouchPhase.Began);
		EngineLoop.Step();
		float lastX = boss.transform.position.x, lastLean = lean.position.y;
		for (int i = 0; i < 240; i++)
		{
			Player.Touch(new Vector2(2, 2), TouchPhase.Moved);
			EngineLoop.Step();
			// the body eases toward the tongue's end and never passes it; the node climbs at most speed × frame
			Assert.InRange(boss.transform.position.x, lastX - 0.0001f, 2.01f);
			Assert.InRange(lean.position.y - lastLean, -0.0001f, 2f / 60f + 0.0001f);
			lastX = boss.transform.position.x;
			lastLean = lean.position.y;
		}
		// held at (2, 2): the nearest spline point is (2, 3), a quarter from the end; the curve runs -30..30
		Assert.Equal(0.75f, boss.GetAlpha(), 2);
		Near(new Vector3(2, 3.5f), boss.transform.position, 0.02f);
		Assert.Equal(15f, joint.eulerAngles.x, 0);
		Near(boss.startCap.position, joint.position, 0.001f);
		Near(new Vector3(-4, 4), lean.position, 0.001f);

		// let go: the node drops back at once as the tongue leaves its pulled state
		Player.Touch(new Vector2(2, 2), TouchPhase.Ended);
		EngineLoop.Run(1f);
		Near(new Vector3(-4, 2), lean.position, 0.001f);

		Assert.True(Player.Click("Ingame_Restart"));
		EngineLoop.Run(3f);
		Near(new Vector3(-4, 3.5f), boss.transform.position, 0.01f);
		Assert.Equal(0f, boss.GetAlpha(), 3);
		Assert.Equal(330f, joint.eulerAngles.x, 1);
		NoErrors();
	}

	[Fact]
	public void BossWithoutATongueJointStillFollowsTheTongueEnd()
	{
		SplineAnimatorClosestPoint boss = null;
		Scenes.Level level = null;
		Scenes.CustomLevels["World1_Level_03"] = l => { Scenes.StandardLevel(l); boss = Scenes.AddBoss(l, new Vector2(-4, 3), new Vector2(4, 3)); boss.tongueJoint = null; level = l; };
		StartGame();
		Scenes.OpenLevel("World1_Level_03");
		EngineLoop.Run(4f);
		Near(new Vector3(-4, 3.5f), boss.transform.position, 0.01f);
		Player.Touch(level.handles[0].transform.position, TouchPhase.Began);
		EngineLoop.Step();
		Player.Touch(new Vector2(2, 2), TouchPhase.Moved);
		EngineLoop.Run(4f);
		Assert.Equal(0.75f, boss.GetAlpha(), 2);
		NoErrors();
	}
}
