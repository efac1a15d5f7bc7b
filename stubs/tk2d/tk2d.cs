// Stand-in for 2D Toolkit (tk2d) sprites, text meshes and sprite animators, written for this
// project so its scripts run outside Unity. Nothing is drawn: each class keeps what the scripts set
// (color, sprite name, text, clip) for the host and tests to read.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
	public Color color { get; set; } = Color.white;
	/// <summary>The name last given to SetSprite, or null.</summary>
	public string spriteName;

	public void SetSprite(string spriteName) { this.spriteName = spriteName; }
}

public class tk2dSprite : tk2dBaseSprite {}

public class tk2dTextMesh : MonoBehaviour {
	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
}

public class tk2dSpriteAnimator : MonoBehaviour {
	/// <summary>Host-facing: the clip Play() starts when none has been played yet.</summary>
	public string defaultClipName;
	/// <summary>The clip last started, or null.</summary>
	public string clipName;
	public bool Playing;

	/// <summary>Replays the current clip, or the default clip if none has been played.</summary>
	public void Play() { Play(clipName ?? defaultClipName); }
	public void Play(string name) {
		clipName = name;
		Playing = true;
	}
}

/// <summary>Named by the project's tk2dRuntime.ISpriteCollectionForceBuild; holds nothing.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour {}
