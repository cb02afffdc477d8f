/*
 * Row template for notice popups, with message, image and background.
 */
using UnityEngine;

public class NoticeListItem : UIListItemContainer
{
	public SpriteText	_message;
	public SimpleSprite _image;
	public UIButton		_background = null;
	
	public override void Start()
	{
		base.Start();
		
	}
}
