/*
 * Outlines a UI graphic with eight shadow copies, offset by effectDistance in each straight and
 * diagonal direction. The capacity reserve covers the original plus those eight copies, which is
 * nine times the vertex count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Eight-direction based outline effect.
/// </summary>
public class Outline8 : ModifiedShadow
{
	public override void ModifyVertices (List<UIVertex> verts)
	{
		if (!this.IsActive())
			return;
		
		int count = verts.Count * 9;

		if (verts.Capacity < count)
			verts.Capacity = count;

		int start = 0;
		int end = verts.Count;

		// iterate over 8 directions
		for (int x = -1;x <= 1; x++)
			for (int y = -1; y <= 1; y++)
			{   // exclude idle direction (0,0)
				if (x == 0 && y == 0)
					continue;

				int next = start + end;
				ApplyShadow (verts, effectColor, start, next, 
				             effectDistance.x * x,
				             effectDistance.y * y);
				start = next;
			}
	}
}
