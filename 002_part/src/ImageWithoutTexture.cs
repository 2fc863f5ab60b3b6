/*
 * A UI graphic that draws its rect as a flat quad in its colour with no texture, while still
 * supporting masking through MaskableGraphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageWithoutTexture : MaskableGraphic
{
	protected ImageWithoutTexture()
	{
		base.useLegacyMeshGeneration = false;
	}

	public override Texture mainTexture
	{
		get
		{
			return null;
		}
	}

	public Texture texture
	{
		get
		{
			return null;
		}
		// Assignments are discarded; the graphic never has a texture.
		set
		{
		}
	}

	public override Material materialForRendering
	{
		get
		{
			// The base applies the material modifiers (a parent Mask's stencil) to the material.
			return base.materialForRendering;
		}
	}

	protected override void UpdateMaterial()
	{
		if (!this.IsActive())
		{
			return;
		}
		base.canvasRenderer.materialCount = 1;
		base.canvasRenderer.SetMaterial(this.materialForRendering, 0);
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
		Rect pixelAdjustedRect = base.GetPixelAdjustedRect();
		// corners holds left, bottom, right and top of the pixel-snapped rect. The vertices go
		// bottom-left, top-left, top-right, bottom-right, and triangles 0-1-2 and 2-3-0 cover the
		// quad. UVs stay zero because nothing is sampled.
		Vector4 corners = new Vector4(pixelAdjustedRect.x, pixelAdjustedRect.y, pixelAdjustedRect.x + pixelAdjustedRect.width, pixelAdjustedRect.y + pixelAdjustedRect.height);
		Color color = this.color;
		vh.AddVert(new Vector3(corners.x, corners.y), color, default(Vector2));
		vh.AddVert(new Vector3(corners.x, corners.w), color, default(Vector2));
		vh.AddVert(new Vector3(corners.z, corners.w), color, default(Vector2));
		vh.AddVert(new Vector3(corners.z, corners.y), color, default(Vector2));
		vh.AddTriangle(0, 1, 2);
		vh.AddTriangle(2, 3, 0);
	}
}
