/*
 * Draws a ring outline around a UI graphic by stacking shadow copies of its mesh on concentric
 * ellipses. ModifiedShadow hands over the triangle vertices, and ModifyVertices then calls
 * ApplyShadow once per segment of each ring, giving every segment its own block of the original
 * vertex count. Outer rings get more segments, and each ring's radius scales with effectDistance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Effect to add a shadow type Ring Outline to a graphic.
/// </summary>
public class CircleOutline : ModifiedShadow
{
	/// <summary>
	/// Gets or sets the number of concentric circles that will be used to ouline the source graphic.
	/// </summary>
	public int circleCount
	{
		get { return m_circleCount; }
		// Each setter clamps its value and marks the vertices dirty, so the mesh is rebuilt with
		// the new setting.
		set
		{
			m_circleCount = Mathf.Max(value,1);

			if (graphic != null)
				graphic.SetVerticesDirty();
		}
	}
	[SerializeField]
	private int m_circleCount = 2;

	/// <summary>
	/// Gets or sets the number of segments in the first circle around the source graphic.
	/// </summary>
	public int firstSample
	{
		get { return m_firstSample; }
		set
		{
			m_firstSample = Mathf.Max(value,2);

			if (graphic != null)
				graphic.SetVerticesDirty();
		}
	}
	[SerializeField]
	private int m_firstSample = 4;

	/// <summary>
	/// Gets or sets the number of segments to add on each circle around the source graphic.
	/// </summary>
	public int sampleIncrement
	{
		get { return m_sampleIncrement; }
		set
		{
			m_sampleIncrement = Mathf.Max(value,1);

			if (graphic != null)
				graphic.SetVerticesDirty();
		}
	}
	[SerializeField]
	private int  m_sampleIncrement = 2;

	public override void ModifyVertices(List<UIVertex> verts)
	{
		if (!IsActive())
			return;

		// Sums the segments over all rings as an arithmetic series. The defaults 4, 2 and 2 give
		// (8 + 2) * 2 / 2 = 10, which is 4 + 6. The product is always even, so halving it is
		// exact.
		var sampleCount = m_firstSample * 2 + m_sampleIncrement * (m_circleCount - 1);

		// cumulative sampleCount for all circles 
		sampleCount = sampleCount * m_circleCount / 2;
		 
		// Reserves room for the original vertices plus one copy per segment.
		var neededCapacity = verts.Count * (sampleCount + 1);
		if (verts.Capacity < neededCapacity)
			verts.Capacity = neededCapacity;
 
		var end = verts.Count;

		// current index of start of last circle
		var last = 0;

		// current number of segments to add around  current circle
		var stepnum = m_firstSample;

		// x and y increments from circle to circle
		var stepx = effectDistance.x / circleCount;
		var stepy = effectDistance.y / circleCount;

		for (int i = 1; i <= m_circleCount; i++)
		{	// compute x and y offset increments for the current circle
			// Ring i sits at i/circleCount of effectDistance, so the outermost ring reaches the
			// full distance.
			var x = stepx * i;
			var y = stepy * i;

			var angleStep = 2 * Mathf.PI / stepnum;
			// this will give some variation to outline circles with even number of segments
			var angle = (i % 2) * angleStep * 0.5f;

			for (int j = 0; j < stepnum; j++)
			{                            
				int next = last + end;
				ApplyShadow(verts, effectColor, last, next,
				            x * Mathf.Cos(angle), 
				            y * Mathf.Sin(angle));
				last = next;

				angle += angleStep;
			}
			stepnum += m_sampleIncrement;
		}
	}
}
