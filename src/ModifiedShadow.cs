/*
 * Base for shadow effects that rework the whole vertex list. ModifyMesh borrows a pooled list,
 * fills it with the mesh as a flat triangle stream and lets ModifyVertices edit it. It then
 * rebuilds the mesh from the result and returns the list to the pool. The default ModifyVertices
 * leaves the mesh unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

// A derived shadow modifier should override ModifyVertices which will be called whenever the shadow state gets dirty.
// The method ApplyShadow copies the original vertices, reverses them and changes the color and position
// so a colored 'shadow' appears.

/// <summary>
/// Base Shadow effect that handles common functionality for various shadow variations.
/// </summary>
public class ModifiedShadow : Shadow
{
	public override void ModifyMesh (VertexHelper vh)
	{
		if (!this.IsActive())
			return;

		List<UIVertex> verts = ListPool<UIVertex>.Get() ;
		vh.GetUIVertexStream(verts) ;

		ModifyVertices(verts);

		vh.Clear();
		vh.AddUIVertexTriangleStream(verts);
		ListPool<UIVertex>.Release(verts);
	}
	
	public virtual void ModifyVertices (List<UIVertex> verts)
	{
	}
}
