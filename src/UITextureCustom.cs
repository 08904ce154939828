using UnityEngine;

/// <summary>
/// A texture widget that can be drawn with another material than its own (e.g. a highlighted
/// version).
/// </summary>
public class UITextureCustom : UITexture
{
	[SerializeField] private Material mOverrideMaterial;

	/// <summary>
	/// The material to draw with instead of the texture's; null draws with its own.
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
