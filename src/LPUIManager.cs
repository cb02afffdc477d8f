/*
 * Exposes the shared UI manager as this subclass, caching it once the cast succeeds, and holds
 * font assets and materials.
 */
using UnityEngine;

public class LPUIManager : UIManager
{
	private static LPUIManager _instance = null;
	
	new public static LPUIManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (UIManager.instance as LPUIManager);
			}
			
			return _instance;
		}
	}
	
	public TextAsset[] _fontAssets;
	public Material[] _fontMaterials;
}
