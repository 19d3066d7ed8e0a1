/*
 * Writes renderQueue into the renderer's shared material on Awake, in edit mode too, so every
 * renderer sharing that material gets it; in play mode it then removes itself.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class MaterialSetter : MonoBehaviour
{
    [Tooltip("-1:使用材质Shader的RendererQueue;\n1000:Background;\n2000:Geometry;\n2450:AlphaTest;\n3000:Transparent;\n4000:Overlay;")]
    public int renderQueue = -1;

	void Awake () {
        var r =GetComponent<Renderer>();
        r.sharedMaterial.renderQueue = renderQueue;
        if (Application.isPlaying)
        {
            Destroy(this);
        }
	}
	
	void Update () {
	
	}
}
