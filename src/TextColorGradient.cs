/*
 * Mesh effect for UI Text that recolours the vertices as a left-to-right or top-to-bottom
 * gradient. When bend is nonzero, it also wraps the glyphs around an arc.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextColorGradient : BaseMeshEffect
{
	public enum ColorDirection {horizontal, vertical, none};
	public float bend;
	public ColorDirection direction = ColorDirection.none;
	public Color color0 = Color.white;
	public Color color1 = Color.black;

	public override void ModifyMesh(VertexHelper vh)
	{
		UIVertex vertex = new UIVertex();
		int len = vh.currentVertCount;
		for(int i = 0; i < len; i++) {
			vh.PopulateUIVertex(ref vertex, i);
			switch(direction) {
				case ColorDirection.horizontal:
					// The colour follows the vertex index across the whole mesh; for example, with
					// 8 vertices, vertex 4 gets the halfway colour.
					vertex.color = Color.Lerp(color0, color1, (float)i / len);
					break;
				case ColorDirection.vertical:
					// In each 4-vertex glyph quad, vertices 0 and 1 (the top) get color0, and
					// vertices 2 and 3 (the bottom) get color1.
					vertex.color = i % 4 < 2 ? color0 : color1;
					break;
			}
			vh.SetUIVertex(vertex, i);
		}
		if(bend != 0) BendText(vh);
	}

	private void BendText(VertexHelper vh)
	{
		Text txt = GetComponent<Text>();
		// For example, width 200 and bend 0.5 give radius 200 / π * 2 ≈ 127 and arc π/2. Lerp caps
		// any |bend| above 1 at a half circle, and a negative bend flips the radius sign.
		float radius = txt.preferredWidth / Mathf.PI * (1 / bend); 
		float arc = Mathf.Lerp(0, Mathf.PI, Mathf.Abs(bend));
		Vector3 offSet = new Vector3(0, -radius, 0);

		int count = vh.currentVertCount;
		UIVertex vertex = new UIVertex();
		Vector3 btm = Vector3.zero;
		Vector3 top = Vector3.zero;
		Vector3 normal = Vector3.zero;
		float height = 0;
		// Walks backwards so each quad's bottom vertices are bent first. The top vertices are then
		// placed along the bottom edge's normal at the glyph's original height.
		for (int i = count - 1; i >=0; i--) {
			vh.PopulateUIVertex(ref vertex, i);
			switch ( i % 4 ) {
				case 3:
					// I am bottom left
					height = vertex.position.y;
					float a = vertex.position.x / txt.preferredWidth * arc;
					vertex.position = new Vector3(Mathf.Sin(a), Mathf.Cos(a), 0) * (radius + vertex.position.y) + offSet;   
					btm = vertex.position;
					break;
				case 2:
					// I am bottom right
					a = vertex.position.x / txt.preferredWidth * arc;
					vertex.position = new Vector3(Mathf.Sin(a), Mathf.Cos(a), 0) * (radius + vertex.position.y) + offSet;   
					top = vertex.position;
					normal = Vector3.Cross(Vector3.back, btm - top).normalized;
					break;
				case 1:
					// im top right;
					height = vertex.position.y - height;
					vertex.position = top + normal * height;
					break;
				case 0:
					// im top left
					vertex.position = btm + normal * height;
					break;
			}
			vh.SetUIVertex(vertex, i);
		}
	}
}
