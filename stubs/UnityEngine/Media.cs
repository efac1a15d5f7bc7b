// Stand-in for Unity's audio, animation, particle, light and rendering components and assets
// (AudioClip, AudioSource, AudioListener, Animation, AnimationState, Animator, ParticleSystem, Light,
// Renderer, Material, Mesh, Texture, Texture2D), written for this project so its scripts run outside
// Unity. These are plain state holders: they keep what the scripts set so the host and tests can read it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class AudioClip : Object {
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; }
	}

	public class AudioSource : Behaviour {
		/// <summary>Every PlayClipAtPoint call in order; the host or a test may read and clear it.</summary>
		public static readonly List<(AudioClip clip, Vector3 position)> playedAtPoint = new List<(AudioClip clip, Vector3 position)>();

		public float volume { get; set; } = 1f;
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		/// <summary>Set by Play, cleared by Stop; the host may clear it when the clip would have ended.</summary>
		public bool isPlaying { get; set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			playedAtPoint.Add((clip, position));
		}
	}

	public class AudioListener : Behaviour {
		public static float volume { get; set; } = 1f;
	}

	/// <summary>The legacy Animation component: clips are known by name only, and playing a clip
	/// records its name without advancing its time.</summary>
	public class Animation : Behaviour, IEnumerable {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		/// <summary>Name of the clip last started by Play or CrossFade, or null.</summary>
		public string playing;
		public bool isPlaying { get { return playing != null; } }

		/// <summary>Host-facing: declares a clip with its length (clips named only by the scripts get length 1).</summary>
		public AnimationState AddClip(string name, float length) {
			AnimationState state = this[name];
			state.length = length;
			return state;
		}

		/// <summary>The state of the named clip, created on first use; null for a null or empty name.</summary>
		public AnimationState this[string name] {
			get {
				if (string.IsNullOrEmpty(name)) return null;
				if (!states.TryGetValue(name, out AnimationState state)) {
					state = new AnimationState(name, 1f);
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play(string animation) {
			if (this[animation] == null) return false;
			playing = animation;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }

		internal override void AfterClone() {
			var copies = new Dictionary<string, AnimationState>();
			foreach (var pair in states) copies[pair.Key] = pair.Value.Copy();
			states = copies;
		}
	}

	public class AnimationState {
		internal AnimationState(string name, float length) { this.name = name; this.length = length; }

		public string name { get; }
		public float length { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		/// <summary>time / length; setting it sets time.</summary>
		public float normalizedTime {
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal AnimationState Copy() { return (AnimationState) MemberwiseClone(); }
	}

	/// <summary>Mecanim's Animator reduced to its parameters, its speed and the state last played.</summary>
	public class Animator : Behaviour {
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, int> ints = new Dictionary<string, int>();

		/// <summary>The state and layer last given to Play, or null.</summary>
		public string state;
		public int layer;

		public float speed { get; set; } = 1f;

		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
		public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }

		public void Play(string stateName, int layer) { state = stateName; this.layer = layer; }

		internal override void AfterClone() {
			bools = new Dictionary<string, bool>(bools);
			floats = new Dictionary<string, float>(floats);
			ints = new Dictionary<string, int>(ints);
		}
	}

	/// <summary>Legacy particle properties; nothing is simulated. Starts playing, as with Unity's play-on-awake.</summary>
	public class ParticleSystem : Component {
		/// <summary>Total of all Emit counts.</summary>
		public int emitted;
		public bool isPlaying = true;
		public bool isPaused;

		public float emissionRate { get; set; } = 10f;
		public float startSpeed { get; set; } = 5f;

		public void Emit(int count) { emitted += count; }
		public void Play() { isPlaying = true; isPaused = false; }
		public void Pause() { isPlaying = false; isPaused = true; }
	}

	public class Light : Behaviour {
		public float intensity { get; set; } = 1f;
	}

	public class Renderer : Component {
		Material mainMaterial;

		public bool enabled { get; set; } = true;

		/// <summary>Created on first use when none was set.</summary>
		public Material material {
			get {
				if (mainMaterial == null) mainMaterial = new Material();
				return mainMaterial;
			}
			set { mainMaterial = value; }
		}

		/// <summary>The material list, which holds only material.</summary>
		public Material[] materials { get { return new Material[] { material }; } }

		internal override void AfterClone() {
			if (mainMaterial != null) mainMaterial = new Material(mainMaterial);
		}
	}

	/// <summary>Shader properties kept by name; color is "_Color" and mainTexture is "_MainTex".</summary>
	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material() { colors["_Color"] = Color.white; }
		public Material(Material source) {
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color value) { colors[name] = value; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
		/// <summary>An unset color reads as (0, 0, 0, 0).</summary>
		public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : default(Color); }
		public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
		public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : default(Vector2); }
	}

	public class Mesh : Object {
		/// <summary>Set by RecalculateBounds (there are no vertices to measure).</summary>
		public bool boundsRecalculated;
		public void RecalculateBounds() { boundsRecalculated = true; }
	}

	public class Texture : Object {}

	/// <summary>Nothing is drawn, so pixels are not kept.</summary>
	public class Texture2D : Texture {
		public Texture2D(int width, int height) {}
		public void SetPixel(int x, int y, Color color) {}
		public void Apply() {}
	}
}
