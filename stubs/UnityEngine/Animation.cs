// Stand-in for Unity's Animator, Animation, AnimationState, AnimationClip, AnimationCurve, ParticleSystem
// and AudioSource: plain state holders. Clips are engine content: an Animator holds its parameters and the
// state the host or the scripts name; an Animation plays its clips' states over time, no curves applied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// <summary>A curve through its keys (cubic Hermite between keys, as Unity evaluates them).</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public int length => keys.Length;
		public Keyframe this[int index] => keys[index];
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			float s = (v1 - v0) / (t1 - t0);
			return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0));
		}
		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
		/// <summary>
		/// Unlike Unity, which adds no key and returns -1 when a key already sits at that time,
		/// this stub adds a duplicate key and returns the index of the first key with that time.
		/// </summary>
		public int AddKey(float time, float value)
		{
			var list = keys.ToList();
			list.Add(new Keyframe(time, value));
			keys = list.OrderBy(k => k.time).ToArray();
			return Array.FindIndex(keys, k => k.time == time);
		}
		/// <summary>
		/// preWrapMode and postWrapMode are ignored here: outside the keys the end values are held,
		/// where Unity would loop or ping-pong as the modes say.
		/// </summary>
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 0;
			while (t > keys[i + 1].time) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time, s = (t - a.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
		public float frameRate { get; set; } = 60f;
		/// <summary>
		/// Empty in this stub; Unity poses the GameObject as the clip stands at that time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public bool loop { get; internal set; }
		public int shortNameHash => Animator.StringToHash(stateName ?? "");
		public int fullPathHash => shortNameHash;
		public bool IsName(string name) => stateName == name || stateName != null && stateName.EndsWith("." + name);
	}

	/// <summary>Holds parameters, layer weights and the current state by name; the host or a test sets states a controller would reach.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		readonly Dictionary<int, (string name, float time)> states = new Dictionary<int, (string, float)>();
		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;
		public bool applyRootMotion { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		/// <summary>Not Unity API: every trigger set, in order, for the host and tests to read.</summary>
		public readonly List<string> triggersSet = new List<string>();

		/// <summary>
		/// Unity's hash is fixed for a name; string.GetHashCode gives other numbers and, on
		/// runtimes that randomize string hashing, differs between runs.
		/// </summary>
		public static int StringToHash(string name) => name.GetHashCode();
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public void SetFloat(string name, float value) => parameters[name] = value;
		/// <summary>
		/// The damping is ignored and the value is set at once; Unity moves toward it over
		/// dampTime.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
		public void SetTrigger(string name) { parameters[name] = true; triggersSet.Add(name); }
		public void ResetTrigger(string name) => parameters[name] = false;
		public void SetLayerWeight(int layer, float weight) => layerWeights[layer] = weight;
		public float GetLayerWeight(int layer) => layerWeights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1f : 0f;
		public void Play(string stateName) => Play(stateName, 0, 0f);
		public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime) => states[Math.Max(layer, 0)] = (stateName, float.IsInfinity(normalizedTime) ? 0 : normalizedTime);
		// the scripts pass 0: the layer's current state plays again from the given time
		public void Play(int stateNameHash, int layer, float normalizedTime) => Play(CurrentState(layer), layer, normalizedTime);
		/// <summary>
		/// Switches at once with no blend, which is why IsInTransition is always false; Unity fades
		/// over the duration.
		/// </summary>
		public void CrossFade(string stateName, float duration) => Play(stateName);
		public void CrossFade(string stateName, float duration, int layer) => Play(stateName, layer);
		public void Rebind() { parameters.Clear(); states.Clear(); }
		/// <summary>
		/// Empty in this stub; Unity steps the controller by deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }
		public void StopPlayback() { }
		public bool IsInTransition(int layer) => false;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			states.TryGetValue(layer, out var s);
			// Length is fixed at 1 and normalizedTime only changes through Play, where Unity
			// reports the clip's length and advancing time.
			return new AnimatorStateInfo { stateName = s.name, normalizedTime = s.time, length = 1f, speed = speed };
		}
		/// <summary>Not Unity API: the state the animator is in on a layer, as Play or the host set it.</summary>
		public string CurrentState(int layer = 0) => states.TryGetValue(layer, out var s) ? s.name : null;
		/// <summary>Not Unity API: the bool parameters that are on (triggers left out), for the host to show.</summary>
		public IEnumerable<string> BoolsOn() => parameters.Where(p => p.Value is true && !triggersSet.Contains(p.Key)).Select(p => p.Key);
		/// <summary>Not Unity API: the float parameters and the layer weights that were set, for the host to show.</summary>
		public IEnumerable<KeyValuePair<string, float>> Floats() => parameters.Where(p => p.Value is float).Select(p => new KeyValuePair<string, float>(p.Key, (float)p.Value));
		public IEnumerable<KeyValuePair<int, float>> LayerWeights() => layerWeights.OrderBy(w => w.Key);
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length => clip?.length ?? 0f;
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
		public int layer { get; set; }
	}

	/// <summary>Legacy animation: its states play over time in the player loop; reaching the end stops a clip that does not loop.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public bool isPlaying => states.Any(s => s.enabled);
		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
		public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();
		public int GetClipCount() => states.Count;
		public AnimationClip GetClip(string name) => this[name]?.clip;

		public void AddClip(AnimationClip c, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, clip = c, wrapMode = c.wrapMode });
			if (clip == null) clip = c;
		}
		public void RemoveClip(string name) => states.RemoveAll(s => s.name == name);
		AnimationState StateFor(string name)
		{
			if (name == null && clip != null && this[clip.name] == null) AddClip(clip, clip.name);
			return this[name ?? clip?.name];
		}
		public bool Play() => Play(null, PlayMode.StopSameLayer);
		public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
		public bool Play(PlayMode mode) => Play(null, mode);
		/// <summary>
		/// The mode is ignored and every other state stops, whatever its layer; Unity's
		/// StopSameLayer stops only states on the same layer.
		/// </summary>
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = StateFor(name);
			if (s == null) return false;
			foreach (AnimationState o in states) if (o != s) o.enabled = false;
			s.enabled = true;
			s.weight = 1;
			return true;
		}
		public void CrossFade(string name) => Play(name);
		public void CrossFade(string name, float fadeLength) => Play(name);
		/// <summary>
		/// Unity's Blend fades this state toward the target weight and leaves the others playing;
		/// here it plays the state and stops the rest.
		/// </summary>
		public void Blend(string name, float target = 1, float fadeLength = 0.3f) => Play(name);
		// like Unity, stopping rewinds
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }
		public bool IsPlaying(string name) => this[name]?.enabled ?? false;
		public void Sample() { }

		internal void Advance(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states.Where(s => s.enabled))
			{
				s.time += dt * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
				if (s.time > s.length || s.time < 0) { s.time = 0; s.enabled = false; }
			}
		}
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	/// <summary>No particles are drawn: the system keeps its playing state, modules and emitted count.</summary>
	public class ParticleSystem : Component
	{
		bool playing;
		internal float rate = 10f, startSize = 1f, startLifetime = 5f, duration = 5f;
		internal bool emitting = true, loop = true;
		internal Color startColor = Color.white;
		public bool isPlaying => playing;
		public bool isStopped => !playing;
		public bool isEmitting => playing && emitting;
		public int particleCount { get; private set; }
		public float time { get; set; }
		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			playing = true;
			if (withChildren) foreach (ParticleSystem p in Children()) p.playing = true;
		}
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		public void Stop(bool withChildren, ParticleSystemStopBehavior behaviour)
		{
			playing = false;
			if (behaviour == ParticleSystemStopBehavior.StopEmittingAndClear) particleCount = 0;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false, behaviour);
		}
		/// <summary>
		/// Unity keeps a paused system apart from a stopped one, with isStopped false; here a
		/// paused system reports isStopped true.
		/// </summary>
		public void Pause() => playing = false;
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) { particleCount = 0; if (withChildren) foreach (ParticleSystem p in Children()) p.particleCount = 0; }
		/// <summary>
		/// Particles are only counted, never aged or removed, and no maximum caps the count.
		/// </summary>
		public void Emit(int count) => particleCount += count;
		/// <summary>
		/// Unity's Simulate restarts the system by default and advances it by t; here t is only
		/// added to time.
		/// </summary>
		public void Simulate(float t) => time += t;
		IEnumerable<ParticleSystem> Children() => GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float c) { constant = c; }
			public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
		}
		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color c) { color = c; }
			public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
		}
		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem s) { system = s; }
			public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value.color; }
			public MinMaxCurve startSize { get => system.startSize; set => system.startSize = value.constant; }
			public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value.constant; }
			public float duration { get => system.duration; set => system.duration = value; }
			public bool loop { get => system.loop; set => system.loop = value; }
		}
		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem s) { system = s; }
			public bool enabled { get => system.emitting; set => system.emitting = value; }
			public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value.constant; }
			public float rateOverTimeMultiplier { get => system.rate; set => system.rate = value; }
		}
	}

	public class AudioClip : Object { public float length { get; set; } }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Clip end is not tracked: isPlaying stays true until Stop or Pause, where Unity clears it
		/// once a clip that does not loop finishes.
		/// </summary>
		public void Play() { isPlaying = true; time = 0; }
		public void Stop() => isPlaying = false;
		public void Pause() => isPlaying = false;
		public void PlayOneShot(AudioClip c) { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		/// <summary>
		/// Rotation is ignored here; Unity's bounds are the world axis-aligned box around the
		/// rotated collider.
		/// </summary>
		public Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
	}
}
