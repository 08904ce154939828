using UnityEngine;

/// <summary>
/// A sprite that can be drawn with another material than its atlas's (e.g. a grayscale or
/// highlighted version of the atlas).
/// </summary>
public class UISpriteCustom : UISprite
{
	[SerializeField] private Material mOverrideMaterial;

	/// <summary>
	/// The material to draw with instead of the atlas's; null draws with the atlas's own.
	/// </summary>
	public Material overrideMaterial
	{
		get { return mOverrideMaterial; }
		set
		{
			if (mOverrideMaterial != value)
			{
				mOverrideMaterial = value;
				MarkAsChanged();
			}
		}
	}
}
