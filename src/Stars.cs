/*
 * Holds references to a progress bar, percent text and level text for this sprite.
 */
using UnityEngine;

public class Stars : PackedSprite {
    public UIProgressBar    _progress;
    public SpriteText       _percent;
    public SpriteText       _level;

	// Use this for initialization
	public override void Start () {
        base.Start();
	}
}
