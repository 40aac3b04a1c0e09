/*
 * Recolours the mesh of the Text on the same object so that each glyph fades from ColorTop at its
 * upper edge to ColorBottom at its lower edge. It does this by rewriting the colour of every
 * vertex in the triangle stream.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[AddComponentMenu ("UI/Effects/GradientTwoColor")]
[DisallowMultipleComponent]
public class GradientTwoColor : BaseMeshEffect 
{
	public Color ColorTop = Color.red;
	public Color ColorBottom = Color.green;
	protected GradientTwoColor()
	{ }

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive ())
		{
			return;
		}
		List<UIVertex> verts = new List<UIVertex>(vh.currentVertCount);
		vh.GetUIVertexStream(verts);
		ModifyVertices (verts);
		// Clearing before adding the edited stream back as triangles keeps the old vertices from
		// staying beside the new ones.
		vh.Clear ();
		vh.AddUIVertexTriangleStream (verts);
	}

	private void ModifyVertices(List<UIVertex> verts)
	{
		// Each glyph quad is stored as two triangles of six vertices. Positions 0, 1 and 5 are its
		// top corners and 2, 3 and 4 its bottom ones.
		for (int i = 0; i < verts.Count; i += 6) 
		{
			SetColor (verts, i, ColorTop);
		    SetColor (verts, i + 1, ColorTop);
			SetColor (verts, i + 2, ColorBottom);
			SetColor (verts, i + 3, ColorBottom);
			SetColor (verts, i + 4, ColorBottom);
			SetColor (verts, i + 5, ColorTop);
		}

	}

	private static void SetColor(List<UIVertex> verts, int index, Color32 c)
	{
		// UIVertex is a struct, so the edited copy must be written back into the list.
		UIVertex vertex = verts [index];
		vertex.color = c;
		verts [index] = vertex;
	}
}
