// Part of the NGUI stand-in: a widget that shows a texture with a material or shader (nothing drawn).
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] private Texture mTexture;
	[SerializeField] private Material mMaterial;
	[SerializeField] private Shader mShader;

	public Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				MarkAsChanged();
			}
		}
	}

	public Material material
	{
		get { return mMaterial; }
		set
		{
			if (mMaterial != value)
			{
				mMaterial = value;
				MarkAsChanged();
			}
		}
	}

	public Shader shader
	{
		get { return mShader; }
		set
		{
			if (mShader != value)
			{
				mShader = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// Sizes the widget to the texture's pixels; without a texture nothing changes.
	/// </summary>
	public void MakePixelPerfect()
	{
		if (mTexture != null)
		{
			width = mTexture.width;
			height = mTexture.height;
		}
	}
}
