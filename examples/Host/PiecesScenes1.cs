// Level pieces I: balloons, spiders and their webs, gums, wheels, straight and curved sliders, laid out as the
// scripts read them (the objects their fields name and the children they Find), for a level's fill callback
// (see PlayScenes.cs: Scenes.CustomLevels[levelId] = level => { Scenes.StandardLevel(level); Scenes.AddBalloon(level, ...); }).
// Touch colliders of the pieces sit on PieceLayer; what the tongue wraps around (a balloon, a spider) on WrapLayer.
// A wheel turns by Unity's OnMouseDown/OnMouseDrag/OnMouseUp, which the engine stand-in sends. The pools that
// CordManager and Spider take objects from (a wrap point "MovingHit", the effect "Ouch") are added to the
// PoolManager by AddPiecePools. A spike saw or zapper here is only its tagged collider.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	public const int PieceLayer = 20;
	public static int PieceMask => 1 << PieceLayer;

	/// <summary>The PoolManager's pools for a wrap point on a moving object and the spider's "Ouch".</summary>
	public static void AddPiecePools()
	{
		PoolManager pools = PoolManager.Instance;
		if (pools.pools.Any(p => p.poolName == "Pieces")) return;
		var pool = new PoolManager.pool { poolName = "Pieces", type = PoolManager.ItemType.MovingTransform, root = Obj("Pieces", pools.transform).transform };
		pool.prefabs = new List<PoolManager.pool.objects> { new PoolManager.pool.objects { name = "MovingHit", prefab = EngineLoop.CreatePrefab("MovingHit", null), inPool = new List<GameObject>() } };
		var effects = new PoolManager.pool { poolName = "PieceEffects", type = PoolManager.ItemType.Effect, root = Obj("PieceEffects", pools.transform).transform };
		effects.prefabs = new List<PoolManager.pool.objects> { new PoolManager.pool.objects { name = "Ouch", prefab = EngineLoop.CreatePrefab("Ouch", go => go.AddComponent<ParticleSystem>()), inPool = new List<GameObject>() } };
		pools.pools.Add(pool);
		pools.pools.Add(effects);
	}

	static RoundedCurveRenderer Rope(string name, Transform parent, int maxVertices)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Rope"));
		RoundedCurveRenderer rope = Set(go.AddComponent<RoundedCurveRenderer>(), "maxVertices", maxVertices);
		rope.normal = Vector3.forward;
		return rope;
	}

	static T Circle<T>(string name, Transform parent, float radius, bool trigger, int layer = 0) where T : Component
	{
		GameObject go = Obj(name, parent);
		go.layer = layer;
		CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
		circle.radius = radius;
		circle.isTrigger = trigger;
		return typeof(T) == typeof(CircleCollider2D) ? circle as T : go.AddComponent<T>();
	}

	static ParticleSystem Particle(string name, Transform parent) => Add<ParticleSystem>(name, parent);

	/// <summary>A spike saw's blade: a trigger tagged "SpikeSaw" under the saw's body (a kinematic body).</summary>
	public static Transform AddSawBlade(Level level, Vector2 at, float radius = 0.3f)
	{
		Transform saw = Add<Rigidbody2D>("SpikeSaw", level.root).transform;
		saw.GetComponent<Rigidbody2D>().isKinematic = true;
		saw.position = at;
		Circle<CircleCollider2D>("Blade", saw, radius, true).tag = "SpikeSaw";
		return saw;
	}

	/// <summary>A zapper's beam: a trigger box tagged "Zapper".</summary>
	public static Transform AddZapperBeam(Level level, Vector2 at, Vector2 size)
	{
		BoxCollider2D beam = Add<BoxCollider2D>("ZapperBeam", level.root);
		beam.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		beam.tag = "Zapper";
		beam.isTrigger = true;
		beam.size = size;
		beam.transform.position = at;
		return beam.transform;
	}

	/// <summary>A balloon on a string tied at the point, floating stringLength above it; its pop clip hides it after 0.2 s,
	/// its start clip ("Start" after a restart) ends in "Waiting" after 0.5 s.</summary>
	public static Balloon AddBalloon(Level level, Vector2 tiedAt, float stringLength = 2f, float startScale = 0.6f)
	{
		AddPiecePools();
		Balloon balloon = Add<Balloon>("Balloon", level.root);
		Transform root = balloon.transform;
		root.position = tiedAt;
		Vector2 top = tiedAt + new Vector2(0, stringLength);
		balloon.startScale = startScale;
		balloon.squeezeObjects = new List<Balloon.SqueezeObject> { new Balloon.SqueezeObject { squeezeID = "SqueezeLeft" }, new Balloon.SqueezeObject { squeezeID = "SqueezeRight" } };
		Obj("EditorSprite", root);

		balloon.endPoint = Add<Rigidbody2D>("End", root).transform;
		balloon.endPoint.GetComponent<Rigidbody2D>().isKinematic = true;
		balloon.startPoint = Add<Rigidbody2D>("Start", root).transform;
		balloon.startPoint.GetComponent<Rigidbody2D>().isKinematic = true;
		balloon.startPoint.position = top - new Vector2(0, 0.3f);
		Rigidbody2D middle = Add<Rigidbody2D>("Middle", root);
		middle.gravityScale = 0;
		foreach (Rigidbody2D end in new[] { balloon.startPoint.GetComponent<Rigidbody2D>(), balloon.endPoint.GetComponent<Rigidbody2D>() })
		{
			SpringJoint2D spring = middle.gameObject.AddComponent<SpringJoint2D>();
			spring.connectedBody = end;
			spring.autoConfigureDistance = false;
			spring.distance = stringLength / 2;
			spring.frequency = 2f;
			spring.dampingRatio = 1f;
		}
		balloon.middlePoint = middle.transform;
		balloon.stringRenderer = Rope("String", root, 3);

		// the floating body: its collider (scaled with the balloon) holds the tongue's wrap collider, the bump
		// trigger and the two squeeze zones
		Rigidbody2D body = Add<Rigidbody2D>("Body", root);
		body.gravityScale = 0;
		body.transform.position = top;
		body.gameObject.AddComponent<BalloonHit>();
		balloon.moveRigidbody = body;
		balloon.idleAnimationOffset = Obj("IdleOffset", body.transform).transform;
		balloon.idleAnimationOffset.gameObject.AddComponent<TweenPosition>().style = UITweener.Style.PingPong;
		CircleCollider2D solid = Circle<CircleCollider2D>("Collider", body.transform, 0.5f, false);
		solid.gameObject.AddComponent<BalloonPop>().balloon = balloon;
		balloon.balloonColliderTransform = solid.transform;
		CircleCollider2D hit = Circle<CircleCollider2D>("HitCollider", solid.transform, 0.45f, true, WrapLayer);
		hit.tag = "Moving Object";
		hit.gameObject.AddComponent<RemoveableCollider>();
		BalloonBump bump = Circle<BalloonBump>("BumpCollider", solid.transform, 0.55f, true);
		bump.tag = "Interaction";
		bump.balloonCollider = bump.GetComponent<CircleCollider2D>();
		foreach (string side in new[] { "Left", "Right" })
		{
			BalloonSqueeze squeeze = Circle<BalloonSqueeze>("Squeeze" + side, solid.transform, 0.35f, true);
			squeeze.transform.localPosition = new Vector3(side == "Left" ? -0.45f : 0.45f, 0, 0);
			squeeze.balloon = balloon;
			squeeze.ID = "Squeeze" + side;
		}

		// what the player sees: the animator (with the pop and start clips), the scaled balloon, its knot and popped pieces
		Animator animator = Add<Animator>("Visual", root);
		animator.gameObject.AddComponent<BalloonPopped>();
		animator.Play("Waiting");
		StateEvents.For(animator).End("Start", 0.5f, "Waiting");
		ClipEvents.For(animator).On("Popped", true, 0.2f, () => animator.SendMessage("DisableRenderer"));
		balloon.balloonAnimator = animator;
		balloon.scaleTransform = Obj("Scale", animator.transform).transform;
		balloon.scaleTransform.localScale = new Vector3(startScale, startScale, 1);
		solid.transform.localScale = balloon.scaleTransform.localScale;
		balloon.balloonRenderer = Add<SkinnedMeshRenderer>("Mesh", balloon.scaleTransform);
		balloon.balloonRenderer.sharedMaterial = new Material(Shader.Find("Balloon"));
		balloon.balloonEndPoint = Obj("KnotPoint", balloon.scaleTransform).transform;
		balloon.balloonEndPoint.localPosition = new Vector3(0, -0.5f, 0);
		balloon.StartPointFollow = Obj("StringTop", balloon.scaleTransform).transform;
		balloon.StartPointFollow.localPosition = new Vector3(0, -0.55f, 0);
		balloon.poppedBalloonAnimator = Add<Animator>("Popped", Obj("PoppedRoot", animator.transform).transform);
		balloon.balloonEnd = Obj("Knot", root).transform;
		balloon.blowParticle = Particle("Blow", animator.transform);
		balloon.airParticle = Particle("Air", animator.transform);
		balloon.poppedParticle = Particle("PoppedParticle", animator.transform);
		balloon.instantPoppedParticle = Particle("InstantPopped", animator.transform);
		balloon.suckParticle = Particle("Suck", animator.transform);

		BalloonInput input = Circle<BalloonInput>("Input", root, 0.6f, true, PieceLayer);
		input.inputLayerMask = PieceMask;
		input.balloon = balloon;
		input.balloonAnimator = animator;
		balloon.inputCollider = input.transform;
		input.transform.position = top;
		body.GetComponent<BalloonHit>().balloonAnimator = animator;
		bump.balloonAnimator = animator;
		return balloon;
	}

	/// <summary>A square web of half-size size around the centre (four corners, four triangles through the centre,
	/// the centre on a spring to its place) with a spider at the offset from the centre.</summary>
	public static Spider AddSpiderWeb(Level level, Vector2 center, float size, Vector2 spiderOffset)
	{
		AddPiecePools();
		SpiderWeb web = Add<SpiderWeb>("SpiderWeb", level.root);
		web.transform.position = center;
		Rigidbody2D middle = Add<Rigidbody2D>("Center", web.transform);
		middle.gravityScale = 0;
		SpringJoint2D anchor = middle.gameObject.AddComponent<SpringJoint2D>();
		anchor.autoConfigureDistance = false;
		anchor.distance = 0;
		anchor.connectedAnchor = center;
		anchor.frequency = 0.5f;
		anchor.dampingRatio = 0.5f;
		web.center = middle.transform;
		Vector2[] corners = { new Vector2(-size, -size), new Vector2(size, -size), new Vector2(size, size), new Vector2(-size, size) };
		web.points = corners.Select((c, i) => { Transform p = Obj("Corner" + i, web.transform).transform; p.localPosition = c; return p; }).ToList();
		web.triangles = Enumerable.Range(0, 4).Select(i => new SpiderWeb.Triangle { points = new[] { web.center, web.points[i], web.points[(i + 1) % 4] } }).ToList();

		Spider spider = Add<Spider>("Spider", web.transform);
		spider.transform.localPosition = spiderOffset;
		spider.gameObject.tag = "Spider";
		spider.gameObject.layer = WrapLayer;
		spider.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0;
		spider.gameObject.AddComponent<CircleCollider2D>().radius = 0.35f;
		spider.gameObject.AddComponent<RemoveableCollider>();
		spider.spiderAnimator = spider.gameObject.AddComponent<Animator>();
		spider.spiderMeshRenderer = Add<SkinnedMeshRenderer>("Mesh", spider.transform);
		spider.spiderMeshRenderer.sharedMaterial = new Material(Shader.Find("Spider"));
		spider.squeezeObjects = new List<Spider.SqueezeObject> { new Spider.SqueezeObject { squeezeID = "Squeeze" } };
		Circle<SpiderHandle>("Handle", spider.transform, 0.5f, true, PieceLayer).layerMask = PieceMask;
		Circle<SpiderHitbox>("Hitbox", spider.transform, 0.3f, true);
		SpiderSqueeze squeeze = Circle<SpiderSqueeze>("SqueezeZone", spider.transform, 0.6f, true);
		squeeze.spider = spider;
		squeeze.squeezeId = "Squeeze";
		squeeze.spiderCollider = spider.GetComponent<CircleCollider2D>();
		return spider;
	}

	/// <summary>An object pinned to the web at the point: it follows the web's triangle as the web moves.</summary>
	public static ConnectToWeb PinToWeb(Spider spider, string name, Vector2 at)
	{
		ConnectToWeb pin = Add<ConnectToWeb>(name, spider.transform.parent);
		pin.transform.position = at;
		return pin;
	}

	/// <summary>A gum at the point facing the angle: a trigger the tongue sticks to when it is pulled back out of it.</summary>
	public static Gum AddGum(Level level, Vector2 at, float angle = 0f)
	{
		Gum gum = Add<Gum>("Gum", level.root);
		gum.transform.position = at;
		gum.transform.rotation = Quaternion.Euler(0, 0, angle);
		gum.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
		gum.GetComponent<CircleCollider2D>().radius = 0.4f;
		gum.baseSprite = Obj("Base", gum.transform).transform;
		Transform rotate = Obj("Rotate", gum.transform).transform;
		rotate.localScale = Vector3.zero;
		gum.root = Obj("Root", rotate).transform;
		TweenScale grow = gum.root.gameObject.AddComponent<TweenScale>();
		grow.from = Vector3.zero;
		grow.duration = 0.2f;
		grow.enabled = false;
		grow.onFinished.Add(new EventDelegate(gum, "FinishedTween"));
		gum.sway1 = Obj("Sway1", rotate).transform;
		gum.sway2 = Obj("Sway2", rotate).transform;
		gum.sway3 = Obj("Sway3", rotate).transform;
		gum.tongueTop = Obj("TongueTop", rotate).transform;
		Rigidbody2D follow = Add<Rigidbody2D>("HandleFollow", gum.transform);
		follow.gravityScale = 0;
		SpringJoint2D spring = follow.gameObject.AddComponent<SpringJoint2D>();
		spring.connectedAnchor = at;
		spring.dampingRatio = 1f;
		gum.handleFollowPoint = follow.transform;
		return gum;
	}

	/// <summary>A wheel at the point whose ropes hang the given bodies; turning it clockwise winds them up.</summary>
	public static Wheel AddWheel(Level level, Vector2 at, float maxLength, float startLength, params Rigidbody2D[] targets)
	{
		Wheel wheel = Add<Wheel>("Wheel", level.root);
		wheel.transform.position = at;
		wheel.gameObject.layer = PieceLayer;
		wheel.gameObject.AddComponent<CircleCollider2D>().radius = 0.8f;
		wheel.inputLayerMask = PieceMask;
		wheel.maxLength = maxLength;
		wheel.startLength = startLength;
		wheel.wheelRotation = Obj("Rotation", wheel.transform).transform;
		RoundedCurveRenderer rope = Rope("Rope", wheel.transform, 3);
		rope.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		rope.gameObject.AddComponent<SpringJoint2D>().enabled = false;
		Rigidbody2D start = Add<Rigidbody2D>("StartCap", rope.transform);
		start.isKinematic = true;
		SpringJoint2D pull = start.gameObject.AddComponent<SpringJoint2D>();
		pull.autoConfigureDistance = false;
		pull.frequency = 4f;
		pull.dampingRatio = 1f;
		Obj("MiddlePoint", rope.transform);
		Obj("EndCap", rope.transform);
		wheel.ropeTemplate = rope;
		wheel.ropeTargets = targets.Select(t => new Wheel.RopeTarget { targetRigidbody = t }).ToList();
		return wheel;
	}

	/// <summary>A body a wheel's rope can hang: a dynamic box at the point.</summary>
	public static Rigidbody2D AddWeight(Level level, string name, Vector2 at)
	{
		Rigidbody2D weight = Add<Rigidbody2D>(name, level.root);
		weight.transform.position = at;
		weight.drag = 2f;
		return weight;
	}

	static SliderHandle AddSliderHandle(Transform slider)
	{
		SliderHandle handle = Circle<SliderHandle>("Handle", slider, 0.4f, true, PieceLayer);
		handle.layerMask = PieceMask;
		handle.gameObject.AddComponent<Animator>();
		Add<SliderHandleEvents>("Events", handle.transform);
		return handle;
	}

	/// <summary>A straight slider from left to right with its handle at startAlpha, with or without its lock overlay.</summary>
	public static Slider AddSlider(Level level, Vector2 left, Vector2 right, float startAlpha, bool lockable)
	{
		Slider slider = Add<Slider>("Slider", level.root);
		slider.transform.position = (left + right) / 2;
		slider.startAlpha = startAlpha;
		slider.sliderLeft = Obj("Left", slider.transform).transform;
		slider.sliderLeft.position = left;
		slider.sliderRight = Obj("Right", slider.transform).transform;
		slider.sliderRight.position = right;
		slider.sliderMiddle = Obj("Middle", slider.transform).transform;
		slider.target = AddSliderHandle(slider.transform).transform;
		if (!lockable) return slider;

		SliderLocked locked = Add<SliderLocked>("Locked", slider.transform);
		Transform t = locked.transform;
		locked.rightEnd = Obj("RightEnd", t).transform;
		locked.rightTween = locked.rightEnd.gameObject.AddComponent<TweenScale>();
		locked.rightEdge = Obj("RightEdge", locked.rightEnd).transform;
		locked.rightEdge.localPosition = new Vector3(0.3f, 0, 0);
		locked.leftEnd = Obj("LeftEnd", t).transform;
		locked.leftTween = locked.leftEnd.gameObject.AddComponent<TweenScale>();
		locked.leftEdge = Obj("LeftEdge", locked.leftEnd).transform;
		locked.leftEdge.localPosition = new Vector3(0.3f, 0, 0);
		locked.middlesRoot = Obj("Middles", t).transform;
		for (int i = 0; i < 10; i++)
		{
			Transform m = Obj("Middle" + i, locked.middlesRoot).transform;
			locked.middles.Add(new SliderLocked.Middle
			{
				root = m, tween = m.gameObject.AddComponent<TweenScale>(), sectionMiddle = Obj("SectionMiddle", m).transform,
				sectionMiddleR = Obj("SectionMiddleR", m).transform, sectionMiddleL = Obj("SectionMiddleL", m).transform,
				sectionRight = Obj("SectionRight", m).transform, sectionLeft = Obj("SectionLeft", m).transform,
			});
		}
		return slider;
	}

	/// <summary>A curved slider along a spline through the nodes, with its slot's caps, and its handle at startAlpha.</summary>
	public static CurvedSlider AddCurvedSlider(Level level, float startAlpha, params Vector2[] nodes)
	{
		CurvedSlider slider = Add<CurvedSlider>("CurvedSlider", level.root);
		slider.startAlpha = startAlpha;
		slider.spline = Add<Spline>("Spline", slider.transform);
		foreach (Vector2 node in nodes) Obj("Node", slider.spline.transform).transform.position = node;
		slider.startCap = Obj("StartCap", slider.transform).transform;
		slider.endCap = Obj("EndCap", slider.transform).transform;
		Slot slot = Add<Slot>("Slot", slider.transform);
		slot.spline = slider.spline;
		slot.startCap = Obj("SlotStart", slot.transform).transform;
		slot.endCap = Obj("SlotEnd", slot.transform).transform;
		slider.handle = AddSliderHandle(slider.transform).transform;
		// the scene holds the handle where the editor put it: on the spline at startAlpha
		slider.handle.position = slider.spline.GetPositionOnSpline(startAlpha);
		return slider;
	}
}
