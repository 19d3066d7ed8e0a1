/*
 * Moves this object's first child to the seventh-from-last vertex of its graphic's mesh on each
 * rebuild, skipping meshes under eight vertices.
 */
using UnityEngine;
using UnityEngine.UI;


public class Bling : BaseMeshEffect
{
	public Bling()
	{}

	public override void ModifyMesh(VertexHelper vh)
	{
		int vCount = vh.currentVertCount;

		if (vCount < 8)
			return;

		// With 8 vertices the index becomes 1.
		vCount -= 7;

		UIVertex vertex = new UIVertex();
		vh.PopulateUIVertex(ref vertex, vCount);

		(transform.GetChild(0) as RectTransform).anchoredPosition = vertex.position;
	}
}
