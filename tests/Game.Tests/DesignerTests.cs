// The components a level designer places, built in code and run in the player loop.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Most tests build their objects inside EngineLoop.Build through Built, advance the loop with Step
/// or Run, assert on transforms, meshes, materials and recorded sounds or links, and end with
/// NoErrors; IconAndLabelCenterByTheirWidths is the one that does not.
/// </summary>
public class DesignerTests : GameTest
{
	// an inspector-only field, set as the designer sets it
	internal static void Field(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

	/// <summary>
	/// EngineLoop.Build takes an action, so the factory's result is caught in the local t through
	/// the closure; if the action has not run by the time Build returns, default(T) comes back.
	/// </summary>
	static T Built<T>(System.Func<T> build) { T t = default; EngineLoop.Build(() => t = build()); return t; }

	/// <summary>
	/// Parents first, then sets the world position, so under a moved parent the object still lands
	/// at (x, y, 0) in world space, the position setter converting through the parent.
	/// </summary>
	static GameObject At(string name, float x, float y, Transform parent = null)
	{
		GameObject go = Scenes.Obj(name, parent);
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	static Transform T(float x, float y, Transform parent = null) => At("Point", x, y, parent).transform;
	static T Put<T>(string name, float x = 0, float y = 0, Transform parent = null) where T : Component => At(name, x, y, parent).AddComponent<T>();

	/// <summary>
	/// maxVertices is set to 20 by reflection. The StartCap and EndCap children are looked up later
	/// by these exact names, so the cap assertions depend on them.
	/// </summary>
	static CurveLineRenderer Ribbon() => Built(() =>
	{
		CurveLineRenderer line = Put<CurveLineRenderer>("Tongue");
		Field(line, "maxVertices", 20);
		line.normal = Vector3.forward;
		line.tongueStartPoint = Scenes.Obj("TongueStart", line.transform).transform;
		Scenes.Obj("StartCap", line.transform);
		Scenes.Obj("EndCap", line.transform);
		return line;
	});

	/// <summary>
	/// Clears before setting, so each call replaces the points instead of adding to them; the first
	/// test's uncleared SetVertices call relies on this difference to overflow.
	/// </summary>
	static void Draw(CurveLineRenderer line, params float[] xy)
	{
		line.ClearVertices();
		line.SetVertices(Points(xy));
		line.Rebuild(true);
	}

	/// <summary>
	/// Pairs the flat list as x, y with z 0: {0, 0, 2, 0} gives (0, 0) and (2, 0). An odd trailing
	/// value is dropped by the integer division.
	/// </summary>
	static List<Vector3> Points(float[] xy) => Enumerable.Range(0, xy.Length / 2).Select(i => new Vector3(xy[2 * i], xy[2 * i + 1])).ToList();
	static Mesh MeshOf(Component c) => c.GetComponent<MeshFilter>().mesh;
	/// <summary>
	/// Counts as drawn every vertex off the origin, so it relies on unused slots of the fixed-size
	/// mesh staying at zero; a drawn vertex lying exactly on the origin would not be counted.
	/// </summary>
	static int Drawn(Mesh m) => m.vertices.Count(v => v != Vector3.zero);
	// the width of the ribbon at the start of a segment
	static float Width(Mesh m, int segment) => Vector3.Distance(m.vertices[6 * segment], m.vertices[6 * segment + 1]);

	[Fact]
	public void RibbonTapersAlongItsPointsAndPlacesItsCaps()
	{
		CurveLineRenderer line = Ribbon();
		line.endCapYOffset = 0.5f;
		Draw(line, 0, 0, 0, 2, 2, 2, 2, 3);
		Mesh mesh = MeshOf(line);
		Assert.Equal(54, Drawn(mesh)); // 4 points and 6 added toward the second: 9 segments of 6 vertices
		// The 0.46 width widened by 1/sin 45°, about 1.414, gives about 0.651.
		Assert.Equal(0.46f / Mathf.Sin(45 * Mathf.Deg2Rad), Width(mesh, 7), 3); // mitred at the right-angle corner, 2/5 along
		// Three points, from (1, 0) up to (1, 3), total length 3. The mesh is reused, so vertices
		// left over from the first ribbon would show in Drawn.
		Draw(line, 1, 0, 1, 1, 1, 3);
		Assert.Equal(48, Drawn(mesh)); // the longer ribbon's last segment is folded away
		Assert.Equal(0.4f, Width(mesh, 7), 3);
		// Segment 7 is the last of the 8 drawn, so vertices 44 and 47 lie at the ribbon's end.
		Assert.Equal(1f, Vector3.Distance(mesh.vertices[44], mesh.vertices[47]), 3); // the end width
		Assert.Equal(new Vector3(1, 0), line.transform.Find("StartCap").localPosition);
		Transform endCap = line.transform.Find("EndCap");
		// The last point is (1, 3). The cap sits endCapYOffset 0.5 short of it, at y 2.5, and is
		// turned 180° about z.
		Assert.Equal(new Vector3(1, 2.5f), endCap.localPosition);
		Assert.Equal(180f, endCap.eulerAngles.z, 3);
		// The 12 points are added to the 3 already set. The rebuild logs the error and leaves the
		// previous 48-vertex mesh in place.
		line.SetVertices(Enumerable.Range(0, 12).Select(i => new Vector3(i, 0)).ToList()); // not cleared: too many points
		line.Rebuild(true);
		// Matched verbatim against the logged text.
		Assert.Contains("Reached max verticies", EngineLoop.Errors);
		Assert.Equal(48, Drawn(mesh));
		// Cleared so that the expected error does not fail NoErrors at the end.
		EngineLoop.Errors.Clear();
		// A single point makes no segment, so nothing is drawn.
		Draw(line, 1, 1);
		Assert.Equal(0, Drawn(mesh));
		NoErrors();
	}

	[Fact]
	public void RibbonStartFollowsAndItsEndsFade()
	{
		CurveLineRenderer line = Ribbon();
		// All three flags are set before the draw, so its end segments are faded and its UVs
		// follow its length.
		line.fadeFirstSegment = line.fadeLastSegment = line.updateUv = true;
		Draw(line, 0, 0, 0, 1, 0, 3);
		Mesh mesh = MeshOf(line);
		// 0.9 over a length of 3, from (0, 0) to (0, 3). Moving the start to (0, -1) makes the
		// length 4, and 0.9 × 4 / 3 gives the 1.2 checked below.
		Assert.Equal(0.9f, mesh.uv[47].y, 3);
		Vector3 end = mesh.vertices[47];
		// Moves only the first point; the end vertex is compared before and after to show that the
		// rest stays put.
		line.UpdateStartSegment(new Vector3(0, -1));
		Assert.Equal(new Vector3(0, -1), (mesh.vertices[0] + mesh.vertices[1]) / 2);
		Assert.Equal(new Vector3(0, -0.8f), (mesh.vertices[2] + mesh.vertices[5]) / 2);
		Assert.Equal(end, mesh.vertices[47]);
		Assert.Equal(1.2f, mesh.uv[47].y, 3); // the texture tiles with the longer length
		Assert.Equal(new Vector3(0, -1), line.transform.Find("StartCap").localPosition);
		float[] alpha = mesh.colors.Select(c => c.a).ToArray();
		// Vertices 0 to 11 cover the first two segments and 42 to 47 the last; the zeros mark the
		// faded ends.
		Assert.Equal(new float[] { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 1 }, alpha.Take(12));
		Assert.Equal(new float[] { 1, 1, 0, 0, 1, 0 }, alpha.Skip(42).Take(6));
		NoErrors();
	}

	[Fact]
	public void RopeHangsARoundedStringBetweenItsConnections()
	{
		// Two identical ropes that differ only in roundedAngle, 15° and 30°, so the same bend is
		// cut into 4 or 2 steps.
		var ropes = new[] { 15f, 30f }.Select(step => Built(() =>
		{
			Rope rope = Put<Rope>("Rope", 1, 1);
			RoundedCurveRenderer r = rope.gameObject.AddComponent<RoundedCurveRenderer>();
			Field(r, "maxVertices", 10);
			(r.normal, r.roundedAngle, r.fadeFirstSegment) = (Vector3.forward, step, true);
			(rope.point1Connection, rope.point2Connection) = (T(-2, 0), T(2, 0));
			(rope.Point2Offset, rope.middlePointOffset) = (new Vector3(0, 0.5f), new Vector3(0, -1));
			(rope.startPoint, rope.middlePoint, rope.endPoint) = (Scenes.Obj("S", rope.transform).transform, Scenes.Obj("M", rope.transform).transform, Scenes.Obj("E", rope.transform).transform);
			Scenes.Obj("EndCap", rope.transform);
			return rope;
		})).ToList();
		// One step lets both ropes place their points from the connections.
		EngineLoop.Step();
		Mesh fine = MeshOf(ropes[0]), coarse = MeshOf(ropes[1]);
		// point2Connection (2, 0) plus Point2Offset (0, 0.5).
		Assert.Equal(new Vector3(2, 0.5f), ropes[0].endPoint.position);
		// Mesh vertices are local to the rope at (1, 1), so point1Connection (-2, 0) becomes (-3,
		// -1).
		Assert.Equal(new Vector3(-3, -1), (fine.vertices[0] + fine.vertices[1]) / 2);
		Assert.Equal(36, Drawn(fine)); // the sag's corner becomes an arc of 4 steps: 7 points
		Assert.Equal(24, Drawn(coarse)); // 2 steps: 5 points
		// The end (2, 0.5) in the rope's local space is (1, -0.5). Vertices 20 and 23 close the
		// last of the coarse rope's 4 segments.
		Assert.Equal(new Vector3(1, -0.5f), (coarse.vertices[20] + coarse.vertices[23]) / 2);
		Assert.Equal(ropes[1].transform.Find("EndCap").localPosition, new Vector3(1, -0.5f));
		// fadeFirstSegment gives segment 0 the same 0, 0, 1, 1, 0, 1 alpha pattern seen in the
		// ribbon test.
		Assert.Equal(new[] { 0f, 0, 1, 1, 0, 1 }, fine.colors.Take(6).Select(c => c.a));
		NoErrors();
	}

	[Fact]
	public void RoundedCornersOfAFullPathFitItsMesh()
	{
		// A radius of 0.5 rounds the corners of the path (0, 0), (2, 0), (2, 2), (4, 2).
		// maxVertices is 4, the number of points given.
		RoundedCurveRenderer cable = Built(() =>
		{
			RoundedCurveRenderer r = Put<RoundedCurveRenderer>("Cable");
			Field(r, "maxVertices", 4);
			(r.normal, r.radius) = (Vector3.forward, 0.5f);
			Scenes.Obj("EndCap", r.transform);
			return r;
		});
		cable.SetVertices(Points(new float[] { 0, 0, 2, 0, 2, 2, 4, 2 }));
		cable.Rebuild();
		Assert.Equal(90, Drawn(MeshOf(cable))); // both right-angle corners become arcs of 6 steps: 16 points
		// With no endCapYOffset set, the cap sits on the last point.
		Assert.Equal(new Vector3(4, 2), cable.transform.Find("EndCap").localPosition);
		NoErrors();
	}

	[Fact]
	public void MaterialAnimatorsScrollAndTurn()
	{
		// One material is shared by the fan and the glare. The water gets two copies of it, so the
		// water's offsets do not reach the shared material.
		Material shared = new Material(Shader.Find("Tongue"));
		var (uv, spin, glare, tongue) = Built(() =>
		{
			AnimateUV a = Put<MeshRenderer>("Water").gameObject.AddComponent<AnimateUV>();
			(a.GetComponent<Renderer>().sharedMaterials, a.materialIndex) = (new[] { new Material(shared), new Material(shared) }, 1);
			ObjectAnimation o = Put<MeshRenderer>("Fan").gameObject.AddComponent<ObjectAnimation>();
			(o.GetComponent<Renderer>().sharedMaterial, o.rotationSpeedZ, o.uvSpeedU) = (shared, -90, 0.5f);
			TongueGlareRotation g = Put<MeshRenderer>("Glare").gameObject.AddComponent<TongueGlareRotation>();
			(g.GetComponent<Renderer>().sharedMaterial, g.target) = (shared, Scenes.Obj("Tongue").transform);
			return (a, o, g, g.target);
		});
		// Set after Build; only the material at materialIndex 1 should take it.
		uv.UVOffset = new Vector2(0.25f, 0.5f);
		// The glare follows this 90° turn of the tongue.
		tongue.rotation = Quaternion.Euler(0, 0, 90);
		EngineLoop.Run(1f);
		Renderer water = uv.GetComponent<Renderer>();
		Assert.Equal(new Vector2(0.25f, 0.5f), water.materials[1].GetTextureOffset("_MainTex"));
		Assert.Equal(Vector2.zero, water.materials[0].GetTextureOffset("_MainTex"));
		// -90° per second for 1 s gives -90, read back through eulerAngles as 270.
		Assert.Equal(270f, spin.transform.eulerAngles.z, 1);
		// uvSpeedU 0.5 over 1 s, applied as a negative offset.
		Assert.Equal(-0.5f, spin.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x, 2);
		Assert.Equal(0.25f, shared.GetTextureOffset("_MainTex").y, 3); // the glare turns every tongue's material
		NoErrors();
	}

	[Fact]
	public void WidgetAnimatorsDriveFillSizeAndCopies()
	{
		var (fill, size, copy, source) = Built(() =>
		{
			AnimateFill f = Put<UISprite>("Bar").gameObject.AddComponent<AnimateFill>();
			AnimateSize s = Put<UISprite>("Bubble").gameObject.AddComponent<AnimateSize>();
			AnimatedAlpha from = Put<AnimatedAlpha>("Glow");
			CopyAnimation c = Put<UISprite>("GlowCopy").gameObject.AddComponent<CopyAnimation>();
			c.gameObject.AddComponent<AnimatedAlpha>();
			(c.objectToCopy, c.copyScale, c.copyAlpha) = ("Glow", true, true);
			// The unmatched name must pass without an error, as NoErrors checks at the end.
			Put<CopyAnimation>("Mistyped").objectToCopy = "Glov"; // no such object: copies nothing
			return (f, s, c, from);
		});
		(fill.fill, size.size, source.alpha, source.transform.localScale) = (1.7f, new Vector2(120.6f, 40), 0.3f, new Vector3(2, 2, 1));
		// Values set after Build take effect in one 0.1 s run. The fill of 1.7 is held to 1 in
		// both the sprite and the component. The width 120.6 comes out as 120: it is cut down, not
		// rounded to 121.
		EngineLoop.Run(0.1f);
		Assert.Equal((1f, 1f), (fill.GetComponent<UISprite>().fillAmount, fill.fill));
		Assert.Equal(new Vector2(120, 40), size.GetComponent<UISprite>().localSize);
		// Copied from Glow, found by name, with copyScale and copyAlpha on.
		Assert.Equal(new Vector3(2, 2, 1), copy.transform.localScale);
		Assert.Equal(0.3f, copy.GetComponent<UISprite>().alpha, 3);
		// Hiding and showing again restarts the fill, so after one step fillAmount is back at 0.
		fill.gameObject.SetActive(false);
		fill.gameObject.SetActive(true);
		EngineLoop.Step();
		Assert.Equal(0f, fill.GetComponent<UISprite>().fillAmount); // fills in again each time it shows
		NoErrors();
	}

	[Fact]
	public void MenuAnimationMovesInAfterItsDelayAndOutReversed()
	{
		MenuAnimation menu = Built(() =>
		{
			MenuAnimation m = Put<MenuAnimation>("Menu");
			(m.moveInAnimation, m.moveOutAnimation) = (new AnimationClip { name = "In", length = 0.5f }, new AnimationClip { name = "Out", length = 0.5f });
			(m.moveInDelay, m.moveOutReversed) = (0.3f, true);
			return m;
		});
		Animation anim = menu.GetComponent<Animation>();
		// MoveIn returns the delay plus the clip: 0.3 + 0.5 = 0.8 s.
		Assert.Equal(0.8f, menu.PlayAnimation(MenuAnimation.moveState.MoveIn), 3);
		// At 0.2 s the 0.3 s delay is still running; by 0.4 s the clip has started; 0.5 s later,
		// at 0.9 s, which is past 0.8, it has ended.
		EngineLoop.Run(0.2f);
		Assert.False(anim.isPlaying);
		EngineLoop.Run(0.2f);
		Assert.True(anim.IsPlaying("In"));
		EngineLoop.Run(0.5f);
		Assert.False(anim.isPlaying);
		// MoveOut has no delay, so only the 0.5 s clip counts.
		Assert.Equal(0.5f, menu.PlayAnimation(MenuAnimation.moveState.MoveOut), 3);
		Assert.Equal((true, -1f, 0.5f), (anim.IsPlaying("Out"), anim["Out"].speed, anim["Out"].time)); // from its end, backwards
		// 0.6 s is more than the 0.5 s the reversed clip needs to reach its start.
		EngineLoop.Run(0.6f);
		Assert.False(anim.isPlaying);
		NoErrors();
	}

	[Fact]
	public void ButtonPressAnimatesAndItsClipRunsTheDelegates()
	{
		// Built separately so that the button's delegate can point at it.
		var counter = Built(() => Put<UISprite>("Counter"));
		PlayAnimationOnClick button = Built(() =>
		{
			PlayAnimationOnClick b = Put<PlayAnimationOnClick>("PlayButton");
			(b.dontBlock, b.overlayTarget) = (true, Put<UISprite>("Art", 0, 0, b.transform));
			(b.overlayTarget.depth, b.overlayTarget.width) = (3, 80);
			// The delegate names SetDimensions on the counter. Its two parameters are filled with
			// 7 and 9, which become the counter's localSize.
			b.onClick.Add(new EventDelegate(counter, "SetDimensions"));
			(b.onClick[0].parameters[0].value, b.onClick[0].parameters[1].value) = (7, 9);
			// Press waits 0.2 s after the release, longer than this event's 0.1 s time, so Clicked
			// runs within it.
			ClipEvents.For(b.gameObject.AddComponent<Animator>()).On("Clicked", false, 0.1f, () => b.Clicked()); // the release clip's event
			return b;
		});
		// A full press: down, one step, up, then 0.2 s for the clip event.
		void Press()
		{
			button.SendMessage("OnPress", true);
			EngineLoop.Step();
			button.SendMessage("OnPress", false);
			EngineLoop.Run(0.2f);
		}
		// Sprite/Overlay is not built by the test, so this step runs before it is looked up.
		EngineLoop.Step();
		UISprite overlay = button.transform.Find("Sprite/Overlay").GetComponent<UISprite>();
		// Depth 5 is two above the target's 3; the width of 80 is copied from the target.
		Assert.Equal((5, 80, 1f), (overlay.depth, overlay.width, overlay.GetComponent<AnimatedAlpha>().alpha));
		Press();
		// One button sound and one SetDimensions call come from the first press.
		Assert.Equal(new[] { "sfx_generic_button" }, MasterAudio.playedSounds);
		Assert.Equal(new Vector2(7, 9), counter.localSize);
		button.CancelClick(); // a drag off the button: the next release does nothing
		Press();
		// Still one sound: the cancelled click played nothing.
		Assert.Single(MasterAudio.playedSounds);
		NoErrors();
	}

	[Fact]
	public void TapHelpersPlayClipsSoundsParticlesAndLinks()
	{
		var (tap, sound, particles, link, plainLink) = Built(() =>
		{
			Animation clip = Put<Animation>("Bush");
			clip.AddClip(new AnimationClip { name = "Shake", length = 0.5f }, "Shake");
			clip.gameObject.AddComponent<PlayAnimationClipOnTap>();
			PlaySound s = Put<PlaySound>("Sounds");
			s.sounds = new List<string> { "sfx_pop", null };
			PlayParticle p = Put<PlayParticle>("Sparks");
			p.particles = new List<ParticleSystem> { Put<ParticleSystem>("Burst"), Put<ParticleSystem>("Hidden") };
			p.particleSounds = new List<string> { "sfx_sparks" };
			p.particles[1].gameObject.SetActive(false);
			OpenUrl u = Put<Animation>("Facebook").gameObject.AddComponent<OpenUrl>(), plain = Put<OpenUrl>("Twitter");
			(u.url, plain.url, u.GetComponent<Animation>().clip) = ("a.org", "b.org", new AnimationClip { name = "Press", length = 0.3f });
			return (clip, s, p, u, plain);
		});
		EngineLoop.Step();
		tap.SendMessage("OnPress", true);
		Assert.True(tap.IsPlaying("Shake"));
		// Index 1 is null and index 2 is past the list, so only sfx_pop plays.
		sound.PlaySoundEffect(0);
		sound.PlaySoundEffect(1);
		sound.PlaySoundEffect(2); // past the list: nothing
		Assert.Equal(new[] { "sfx_pop" }, MasterAudio.playingSounds);
		// Stopping index 0 ends the only playing sound, though playedSounds still keeps it.
		sound.StopSoundEffect(0);
		Assert.Empty(MasterAudio.playingSounds);
		// Index 1's object is inactive and has no sound entry, since particleSounds holds one.
		// Only Burst plays, and only sfx_sparks is added.
		particles.PlayParticleIndex(0);
		particles.PlayParticleIndex(1);
		Assert.Equal(new[] { true, false }, particles.particles.Select(x => x.isPlaying));
		Assert.Equal(new[] { "sfx_pop", "sfx_sparks" }, MasterAudio.playedSounds);
		// OnPress false is the release. The plain link opens at once. The one with an Animation
		// plays its 0.3 s Press clip first and opens only afterwards, so 0.35 s later a.org is the
		// last URL.
		link.SendMessage("OnPress", false);
		plainLink.SendMessage("OnPress", false);
		Assert.Equal(new[] { "b.org" }, Application.openedUrls);
		Assert.True(link.GetComponent<Animation>().isPlaying);
		EngineLoop.Run(0.35f);
		Assert.Equal("a.org", Application.openedUrls.Last());
		NoErrors();
	}

	[Fact]
	public void RestartTweenRewindsOnRestartAndDeath()
	{
		TweenPosition tween = Built(() =>
		{
			TweenPosition t = Put<TweenPosition>("Platform");
			t.to = new Vector3(4, 0, 0);
			t.gameObject.AddComponent<RestartTween>();
			return t;
		});
		// Each round runs 0.5 s before its broadcast. restart and died rewind the tween to x 0.
		// play leaves it moving, so 0.5 s after the last rewind it is between 1.5 and 2.5 on its
		// way to 4.
		foreach (GameplayState state in new[] { GameplayState.restart, GameplayState.died, GameplayState.play })
		{
			EngineLoop.Run(0.5f);
			Messenger.Broadcast("Gameplay Event", state);
			if (state == GameplayState.play) Assert.InRange(tween.transform.localPosition.x, 1.5f, 2.5f);
			else Assert.Equal(0f, tween.transform.localPosition.x);
		}
		NoErrors();
	}

	[Fact]
	public void IconAndLabelCenterByTheirWidths()
	{
		// The pair is centred during Build; after a width changes, the test calls CenterItems
		// again by hand.
		CenterIconAndLabel pair = Built(() =>
		{
			CenterIconAndLabel c = Put<CenterIconAndLabel>("Price");
			(c.label, c.icon) = (Put<UILabel>("Label", 30, 0, c.transform), Put<UISprite>("Icon", -50, 0, c.transform));
			(c.label.width, c.icon.width) = (100, 40);
			return c;
		});
		Assert.Equal((0f, -80f), (pair.label.transform.localPosition.x, pair.icon.transform.localPosition.x));
		pair.label.width = 20;
		pair.CenterItems();
		Assert.Equal((40f, -40f), (pair.label.transform.localPosition.x, pair.icon.transform.localPosition.x));
	}

	/// <summary>
	/// Sets the screen size before building, so both camera components work against the 1080 × 1920
	/// default at that resolution.
	/// </summary>
	static Camera Shape(int height, SetCameraSize.CameraType type)
	{
		(Screen.width, Screen.height) = (1080, height);
		return Built(() =>
		{
			Camera camera = Put<Camera>("Cam");
			camera.gameObject.AddComponent<ScaleYWithAspect>().defaultResolution = new Vector2(1080, 1920);
			SetCameraSize size = camera.gameObject.AddComponent<SetCameraSize>();
			(size.defaultResolution, size.cameraType) = (new Vector2(1080, 1920), type);
			return camera;
		});
	}

	[Fact]
	public void AnchorsAndScreenShapePlaceTheUi()
	{
		// A literal 0 converts to any enum in C#, so the first two pass the CameraType whose value
		// is 0; the third names Perspective.
		Camera[] cameras = { Shape(1920, 0), Shape(2160, 0), Shape(2160, SetCameraSize.CameraType.Perspective) };
		var (corner, bar, box, anchor) = Built(() =>
		{
			AnchorHandler h = Put<AnchorHandler>("AnchorHandler");
			h.anchorCamera = Put<Camera>("AnchorCamera", 0, 0, h.transform);
			(h.leftPoint, h.rightPoint, h.topPoint, h.bottomPoint) = (T(-5, 0, h.transform), T(5, 0, h.transform), T(0, 8, h.transform), T(0, -8, h.transform));
			LocalAnchor c1 = Put<LocalAnchor>("Pause");
			(c1.anchorPoint, c1.offset, c1.transform.localPosition) = (AnchorHandler.AnchorPoint.TopRight, new Vector2(-1, -1), new Vector3(0, 0, 2));
			LocalAnchor c2 = Put<LocalAnchor>("Bar");
			(c2.anchorPoint, c2.stretchHorizontal, c2.horizontalPadding) = (AnchorHandler.AnchorPoint.Bottom, true, 1);
			LocalAnchor c3 = Put<BoxCollider>("Blocker").gameObject.AddComponent<LocalAnchor>();
			(c3.anchorPoint, c3.stretchCollider, c3.stretchVertical) = (AnchorHandler.AnchorPoint.None, true, true);
			SetAnchor a = Put<UIStretch>("Stretch").gameObject.AddComponent<SetAnchor>();
			a.anchorName = "EndScreenCamera";
			return (c1, c2, c3, a);
		});
		EngineLoop.Step();
		Assert.Equal(new[] { 1f, 1.5f, 1.5f }, cameras.Select(c => c.transform.localScale.y));
		Assert.Equal(5f, cameras[0].orthographicSize, 4); // the default size at the default resolution
		// 5 × 2160 / 1920 = 5.625: the taller screen raises the size so the width in view stays
		// the same.
		Assert.Equal(5.625f, cameras[1].orthographicSize, 4);
		// The perspective camera gets the same 5.625 as its fieldOfView.
		Assert.Equal(5.625f, cameras[2].fieldOfView, 4);
		Assert.Equal(cameras[0].orthographicSize / 1920, cameras[1].orthographicSize / 2160, 4); // the same width in view
		// After the step the anchor camera can no longer be found by name.
		Assert.Null(GameObject.Find("AnchorCamera"));
		// TopRight takes x from rightPoint (5) and y from topPoint (8). The offset (-1, -1) gives
		// (4, 7), and the z of 2 is kept.
		Assert.Equal(new Vector3(4, 7, 2), corner.transform.localPosition);
		// Bottom is (0, -8). Stretched from left -5 to right 5 it is 10 wide, and
		// horizontalPadding 1 makes the x scale 11.
		Assert.Equal((new Vector3(0, -8), 11f), (bar.transform.localPosition, bar.transform.localScale.x));
		// stretchVertical on the collider spans topPoint 8 to bottomPoint -8, a height of 16.
		Assert.Equal(new Vector3(1, 16, 1), box.GetComponent<BoxCollider>().size);
		Assert.Null(anchor.GetComponent<UIStretch>().uiCamera); // its camera is not there yet
		// Creating the camera alone does not reach the anchor. Turning it off and on does: it
		// moves to the camera's x and y and keeps its z of 5.
		Put<Camera>("EndScreenCamera", 3, 4);
		anchor.transform.position = new Vector3(0, 0, 5);
		anchor.gameObject.SetActive(false);
		anchor.gameObject.SetActive(true);
		Assert.Equal(new Vector3(3, 4, 5), anchor.transform.position);
		Assert.Equal(GameObject.Find("EndScreenCamera"), anchor.GetComponent<UIStretch>().uiCamera.gameObject);
		NoErrors();
	}

	[Fact]
	public void ShadowsFollowTheirTargetsAndFade()
	{
		var (shadow, leg, fade) = Built(() =>
		{
			ObjectShadow o = Put<SpriteRenderer>("Shadow").gameObject.AddComponent<ObjectShadow>();
			(o.target, o.connectRotation, o.connectScale) = (T(2, 3), true, true);
			CharacterLegShadow l = Put<SpriteRenderer>("LegShadow", 0, 0, Scenes.Obj("Body").transform).gameObject.AddComponent<CharacterLegShadow>();
			(l.followTarget, l.offset, l.clampPositionX, l.maxMinDist) = (T(1, 2), 0.5f, new Vector2(-1, 1), new Vector2(2, 0.5f));
			FadeSpriteByDistance f = Put<SpriteRenderer>("Ghost").gameObject.AddComponent<FadeSpriteByDistance>();
			(f.target, f.offset, f.fadeOutDistance) = (T(2, 0), 1, 3);
			return (o, l, f);
		});
		shadow.target.rotation = Quaternion.Euler(0, 0, 30);
		shadow.target.localScale = new Vector3(2, 2, 1);
		EngineLoop.Run(0.05f);
		Assert.Equal(new Vector3(2, 2.86f), shadow.transform.position);
		Assert.Equal(30f, shadow.transform.eulerAngles.z, 3);
		Assert.Equal(new Color(0, 0, 0, 0.196f), shadow.GetComponent<SpriteRenderer>().color);
		// followTarget's x of 1 plus offset 0.5 is 1.5, held to clampPositionX's 1; the y is 0
		// under Body at the origin.
		Assert.Equal(new Vector3(1, 0), leg.transform.position); // held within its range
		// From (1, 0) to (1, 2) is 2, the far end of maxMinDist (2, 0.5), so alpha is 0.
		Assert.Equal(0f, leg.GetComponent<SpriteRenderer>().color.a); // too far away to show
		// The ghost at the origin is 2 from its target at (2, 0), which gives alpha 0.5 with
		// offset 1 and fadeOutDistance 3.
		Assert.Equal(0.5f, fade.GetComponent<SpriteRenderer>().color.a, 3);
		leg.followTarget.position = new Vector3(0, 1);
		fade.target.position = new Vector3(0.5f, 0);
		EngineLoop.Step();
		// 0 + 0.5 lies inside the clamp. The distance to (0, 1) is √1.25 ≈ 1.118, and (2 − 1.118)
		// / (2 − 0.5) ≈ 0.588 is the scale checked next.
		Assert.Equal(new Vector3(0.5f, 0), leg.transform.position);
		Assert.Equal((2 - Mathf.Sqrt(1.25f)) / 1.5f, leg.transform.localScale.x, 3);
		// The target is now 0.5 away, within the offset of 1, so the ghost is fully shown.
		Assert.Equal(1f, fade.GetComponent<SpriteRenderer>().color.a);
		NoErrors();
	}

	[Fact]
	public void FollowersCopyConnectAndLock()
	{
		var (copy, connect, plain, between, follow, locked, turnLock, zeroLock, tack) = Built(() =>
		{
			CopyScale c = Put<CopyScale>("Copy");
			c.targetScale = T(0, 0);
			ConnectTransform k = Put<ConnectTransform>("Anchor", 1, 0);
			(k.targetTransform, k.keepOffset) = (T(1, 2), true);
			ConnectTransform p = Put<ConnectTransform>("Anchor2", 3, 3);
			p.targetTransform = T(0, 0);
			ConnectBetweenPoints b = Put<ConnectBetweenPoints>("Web", 2, 1);
			(b.point1, b.point2) = (T(0, 0), T(4, 0));
			FollowPoint f = Put<FollowPoint>("Follower");
			f.followPoint = T(5, 5);
			var turns = new[] { false, true }.Select(zero =>
			{
				LockRotation r = Put<LockRotation>("Turned");
				(r.transform.rotation, r.setToZero) = (Quaternion.Euler(0, 0, 45), zero);
				return r;
			}).ToList();
			TackMoving t = Put<TackMoving>("Tack");
			t.target = T(1, 1);
			return (c, k, p, b, f, Put<LockPosition>("Locked", 2, 2), turns[0], turns[1], t);
		});
		// A first step so each follower starts from its targets before they move.
		EngineLoop.Step();
		// Without keepOffset, the target is moved onto the anchor at (3, 3).
		Assert.Equal(new Vector3(3, 3), plain.targetTransform.position);
		copy.targetScale.localScale = new Vector3(3, 3, 1);
		connect.transform.position = new Vector3(5, 0);
		between.point2.position = new Vector3(4, 4);
		turnLock.transform.rotation = zeroLock.transform.rotation = Quaternion.Euler(0, 0, 90);
		tack.target.position = new Vector3(2, -1);
		EngineLoop.Step(0.05f);
		Assert.Equal(new Vector3(3, 3, 1), copy.transform.localScale);
		// keepOffset keeps the target (0, 2) from the anchor, so the anchor moved to (5, 0) puts
		// it at (5, 2).
		Assert.Equal(new Vector3(5, 2), connect.targetTransform.position);
		// The new midpoint (2, 2) plus the web's starting 1 above the old midpoint (2, 0) gives
		// (2, 3).
		Assert.Equal(new Vector3(2, 3), between.transform.position);
		Assert.Equal(new Vector3(5, 5), follow.transform.position);
		Assert.Equal(Vector3.zero, locked.transform.position);
		// Holds the 45° it had through the turn to 90°; with setToZero on, the other one holds
		// identity instead.
		Assert.Equal(45f, turnLock.transform.eulerAngles.z, 3);
		Assert.Equal(Quaternion.identity, zeroLock.transform.rotation);
		Assert.Equal(new Vector3(2, -1), tack.transform.position);
		NoErrors();
	}

	[Fact]
	public void StartSettingsShowHideAndSortRenderers()
	{
		Material shared = new Material(Shader.Find("Sprites"));
		Renderer Add(string name) => Put<MeshRenderer>(name);
		var r = Built(() =>
		{
			Put<SpriteRenderer>("Marker").gameObject.AddComponent<DisableSpriteOnStart>();
			Put<SpriteRenderer>("Guide").gameObject.AddComponent<EditorSprite>();
			BakeSettings b = Add("Baked").gameObject.AddComponent<BakeSettings>();
			(b.setPosition, b.startPosition) = (true, new Vector3(1, 2, 3));
			Add("IosOnly").gameObject.AddComponent<EnableOnPlatform>().enableOnIos = true;
			Add("AndroidOnly").gameObject.AddComponent<EnableOnPlatform>().enableOnAndroid = true;
			foreach (Component c in new Component[] { Add("Mesh"), Put<ParticleSystem>("Sparks") })
			{
				// The particle system gets a Renderer added so that SortingOrder has one to set.
				if (c is ParticleSystem) c.gameObject.AddComponent<Renderer>();
				SortingOrder o = c.gameObject.AddComponent<SortingOrder>();
				(o.sortLayer, o.sortOrder) = ("Front", 7);
			}
			foreach (bool isShared in new[] { true, false })
			{
				SetRenderQueue q = Add(isShared ? "Shared" : "Own").gameObject.AddComponent<SetRenderQueue>();
				q.GetComponent<Renderer>().sharedMaterial = shared;
				(q.sharedMaterial, q.queue) = (isShared, isShared ? 3000 : 3100);
			}
			Add("Layers").sharedMaterials = new[] { shared, shared };
			GameObject.Find("Layers").AddComponent<SetMultipleRenderQueues>().sortOrders = new List<int> { 3001, 3002 };
			Put<Camera>("ShadowCamera").gameObject.AddComponent<CameraShadow>().shadowShader = Shader.Find("Shadow");
			// ToDictionary keys every renderer by name and throws on a repeated name, so each
			// object needs a name of its own.
			return Object.FindObjectsOfType<Renderer>().ToDictionary(x => x.name);
		});
		EngineLoop.Step();
		Assert.False(r["Marker"].enabled || r["Guide"].enabled);
		Assert.Equal(new Vector3(1, 2, 3), r["Baked"].transform.localPosition);
		Assert.False(r["IosOnly"].gameObject.activeSelf); // the player runs on Android
		Assert.True(r["AndroidOnly"].gameObject.activeSelf);
		Assert.All(new[] { "Mesh", "Sparks" }, n => Assert.Equal(("Front", 7), (r[n].sortingLayerName, r[n].sortingOrder)));
		// Shared, built first, writes 3000 to the shared material itself. Own follows with 3100,
		// and shared still reads 3000, so Own's value went to a copy.
		Assert.Equal(3000, shared.renderQueue);
		Assert.Equal(3100, r["Own"].sharedMaterial.renderQueue);
		// Both slots start as the same shared material yet end with 3001 and 3002 while shared
		// still reads 3000, so each slot got its own copy.
		Assert.Equal(new[] { 3001, 3002 }, r["Layers"].sharedMaterials.Select(m => m.renderQueue));
		Assert.Equal("Shadow", GameObject.Find("ShadowCamera").GetComponent<Camera>().replacementShader.name);
		NoErrors();
	}

	[Fact]
	public void PoolsHandOutAndTakeBackTheirItems()
	{
		// The prefab's ResetToPool has resetParent on, which the reset further down needs to send
		// the item back under its pool.
		GameObject hit = EngineLoop.CreatePrefab("MovingHit", go => go.AddComponent<ResetToPool>().resetParent = true);
		PoolManager pools = Built(() =>
		{
			PoolManager p = Put<PoolManager>("_PoolManager");
			// Two pools, MovingTransform and SolutionObject, each holding the same prefab with 2
			// preloaded.
			foreach (var type in new[] { PoolManager.ItemType.MovingTransform, PoolManager.ItemType.SolutionObject })
				p.pools.Add(new PoolManager.pool { poolName = type.ToString(), type = type, prefabs = new List<PoolManager.pool.objects>
					{ new PoolManager.pool.objects { name = "MovingHit", prefab = hit, preloadAmount = 2, inPool = new List<GameObject>() } } });
			return p;
		});
		EngineLoop.Step();
		Transform moving = pools.transform.Find("MovingTransform"), spider = At("Spider", 0, 0).transform;
		// After a step, the 2 preloaded items wait inactive under a child named MovingTransform.
		Assert.Equal(2, moving.Cast<Transform>().Count(t => !t.gameObject.activeSelf));
		// Three requests against 2 preloaded items mean the third is a new one. Each is parented
		// to the spider and placed at (i, 1) in world space.
		var items = Enumerable.Range(0, 3).Select(i => pools.ActivateFromPool(PoolManager.ItemType.MovingTransform, "MovingHit", spider, new Vector3(i, 1))).ToList();
		Assert.Equal(3, items.Distinct().Count()); // the third grows the pool
		Assert.All(items, i => Assert.True(i.activeSelf && i.transform.parent == spider));
		Assert.Equal(new Vector3(2, 1), items[2].transform.position);
		Assert.Null(pools.ActivateFromPool(PoolManager.ItemType.Effect, "MovingHit", null, Vector3.zero)); // no pool of that type
		items[0].GetComponent<ResetToPool>().ResetGameobjectToPool();
		Assert.True(!items[0].activeSelf && items[0].transform.parent == moving);
		GameObject other = pools.ActivateFromPool(PoolManager.ItemType.SolutionObject, "MovingHit", null, Vector3.zero);
		// Resets only the MovingTransform pool: all 3 of its items are back under it, and the
		// SolutionObject item stays active until ResetAll.
		pools.ResetPool(PoolManager.ItemType.MovingTransform);
		Assert.True(other.activeSelf);
		Assert.Equal(3, moving.childCount);
		pools.ResetAll();
		Assert.False(other.activeSelf);
		NoErrors();
	}

	[Fact]
	public void GatherUniqueIdsNumbersTheLevelsObjects()
	{
		LevelInfo info = Built(() =>
		{
			LevelInfo l = Put<LevelInfo>("_Info");
			l.uniqueObjects.Add(new LevelInfo.UniqueObject { transform = l.transform, id = 5 });
			Put<UniqueId>("Slider");
			Put<UniqueId>("Wheel");
			return l;
		});
		// The hand-added entry with id 5 is gone afterwards. The two UniqueId objects are numbered
		// from 100 in the order they were made, and each object's own id matches its entry.
		info.GatherIds();
		Assert.Equal(new[] { ("Slider", 100), ("Wheel", 101) }, info.GetUniqueObjects().Select(u => (u.transform.name, u.id)));
		Assert.Equal(new[] { 100, 101 }, Object.FindObjectsOfType<UniqueId>().Select(u => u.GetId()));
		NoErrors();
	}

	[Fact]
	public void LevelLoadKeepsMarkedRootsAndForgetsListeners()
	{
		// Registers how the Level scene is built; after the load, no EditLevel object is expected.
		EngineLoop.RegisterScene("Level", () => Put<EditLevel>("EditLevel"));
		var (kept, lost, tween) = Built(() =>
		{
			Put<MessengerHelper>("MessengerHelper");
			GameObject root = Scenes.Obj("Managers");
			// DontDestroyOnLoad sits on a child, yet the root, Managers, is what the load keeps.
			Put<DontDestroyOnLoad>("Keeper", 0, 0, root.transform);
			TweenPosition t = Put<TweenPosition>("Platform");
			t.gameObject.AddComponent<RestartTween>();
			return (root, Scenes.Obj("Level Art"), t);
		});
		EngineLoop.Run(0.5f);
		SceneManager.LoadScene("Level");
		EngineLoop.Run(0.1f);
		// Uses UnityEngine.Object's bool conversion, which is false once an object is destroyed.
		Assert.True(kept && GameObject.Find("MessengerHelper"));
		// The plain root and the tweening platform are destroyed by the Single load.
		Assert.False(lost || tween);
		Assert.Null(GameObject.Find("EditLevel")); // opened from the level itself only in the editor
		NoErrors();
	}

	// a straight spline from (0,0) to (4,0), its nodes' custom values 0 and 1
	static Spline Track()
	{
		Spline spline = Put<Spline>("Track");
		// Both nodes are children of the spline, at x 0 and 4, with custom values 0 and 1.
		for (int i = 0; i < 2; i++) Put<SplineNode>("Node", 4 * i, 0, spline.transform).customValue = i;
		return spline;
	}

	/// <summary>
	/// Compares vectors within a distance of 0.001 and reports both values on failure.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

	[Fact]
	public void SplineAnimatorsRideByTheirWrapMode()
	{
		var (riders, tinted) = Built(() =>
		{
			Spline spline = Track();
			SplineAnimatorCustomValue c = Put<SplineAnimatorCustomValue>("Tinted");
			(c.spline, c.wrapMode, c.speed, c.GetComponent<Renderer>().sharedMaterial) = (spline, WrapMode.Loop, 0.5f, new Material(Shader.Find("Diffuse")));
			return (new[] { WrapMode.Once, WrapMode.Loop, WrapMode.PingPong }.Select(mode =>
			{
				SplineAnimator a = Put<SplineAnimator>(mode.ToString());
				(a.spline, a.wrapMode) = (spline, mode);
				return a.transform;
			}).ToArray(), c);
		});
		// After 1.25 s the riders fit one pass of the track per second. Once stops at the end (4,
		// 0). Loop wraps to 0.25 of the track, x 1. PingPong has turned back to 0.75, x 3.
		EngineLoop.Run(1.25f);
		Near(new Vector3(4, 0), riders[0].position);
		Near(new Vector3(1, 0), riders[1].position);
		Near(new Vector3(3, 0), riders[2].position);
		Near(Vector3.right, riders[0].forward);
		// At speed 0.5 the tinted rider is 0.625 along the track, x 2.5, without wrapping.
		Near(new Vector3(2.5f, 0), tinted.transform.position);
		Color tint = tinted.GetComponent<Renderer>().material.color;
		Near(new Vector3(0.375f, 0, 0.625f), new Vector3(tint.r, tint.g, tint.b)); // five eighths of the way from red to blue
		NoErrors();
	}

	[Fact]
	public void SplineGravityPullsABodyTowardIt()
	{
		Rigidbody[] bodies = Built(() =>
		{
			Spline spline = Track();
			return new[] { spline, null }.Select(s =>
			{
				SplineGravitySimulator g = Put<Rigidbody>("Planet", 1, 2).gameObject.AddComponent<SplineGravitySimulator>();
				g.spline = s;
				return g.GetComponent<Rigidbody>();
			}).ToArray();
		});
		EngineLoop.Run(0.5f);
		// Both bodies have gravity off, including the one without a spline.
		Assert.False(bodies[0].useGravity || bodies[1].useGravity);
		Near(new Vector3(1, 2), bodies[1].position); // no spline: left alone
		// The track runs along y 0 from x 0 to 4, so the pull from (1, 2) is straight down and x
		// stays at 1.
		Assert.Equal(1f, bodies[0].position.x, 3);
		Assert.InRange(bodies[0].position.y, 1.5f, 1.9f); // about 9.81 / 2² pulling down
		NoErrors();
	}
}
