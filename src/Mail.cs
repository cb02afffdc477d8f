using UnityEngine;

/// <summary>
/// Only holds the unread marker and count label for the scene; it has no behaviour of its own.
/// </summary>
public class Mail : MonoBehaviour
{	
	public PackedSprite _unreads = null;
	public SpriteText _count = null;
	
	// Use this for initialization
	public void Start()
	{
	}
};
