using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Title text drawn plump: the glyphs are laid again behind themselves, shifted thickness units in
/// eight directions and tinted outlineColor, so every letter gets a thick rounded rim.
/// </summary>
public class PlumpText : Text
{
	public Color outlineColor = Color.black;
	public float thickness = 2f;

	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		base.OnPopulateMesh(toFill);
		List<UIVertex> glyphs = new List<UIVertex>();
		toFill.GetUIVertexStream(glyphs);
		List<UIVertex> verts = new List<UIVertex>(glyphs.Count * 9);
		for (int i = 0; i < 8; i++)
		{
			float angle = i * Mathf.PI / 4;
			Vector3 offset = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * thickness;
			foreach (UIVertex glyph in glyphs)
			{
				UIVertex v = glyph;
				v.position += offset;
				v.color = outlineColor;
				verts.Add(v);
			}
		}
		// The glyphs themselves go last so they are drawn on top of the rim.
		verts.AddRange(glyphs);
		toFill.Clear();
		toFill.AddUIVertexTriangleStream(verts);
	}
}
