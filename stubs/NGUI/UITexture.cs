// Stand-in for NGUI's UITexture (outside library, the game's modified copy with notAllowPixelPerfect): keeps texture, material, shader.
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;
	public bool notAllowPixelPerfect;
	Texture mTexture;
	Shader mShader;

	// The material's texture when there is a material, else the texture kept here.
	public Texture mainTexture
	{
		get { return material != null ? material.mainTexture : mTexture; }
		set
		{
			if (material != null) material.mainTexture = value;
			else mTexture = value;
		}
	}

	public Shader shader
	{
		get { return material != null ? material.shader : mShader; }
		set
		{
			mShader = value;
			if (material != null) material.shader = value;
		}
	}

	// As NGUI: the scale becomes the texture's size in pixels, unless the game forbade it for this widget.
	public override void MakePixelPerfect()
	{
		if (notAllowPixelPerfect) return;
		Texture tex = mainTexture;
		if (tex != null) transform.localScale = new Vector3(tex.width, tex.height, 1f);
		base.MakePixelPerfect();
	}
}
