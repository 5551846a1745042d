/*
 * Recolours a UI graphic's mesh with a vertical gradient. It finds the lowest and highest vertex
 * y, then sets each vertex colour by interpolating from the bottom colour to the top colour
 * according to where that vertex sits between the two.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect {

	[SerializeField]
	private Color32 _topColor = Color.white;
	[SerializeField]
	private Color32 _bottomColor = Color.black;

	/// <value>The color of the top of the graphic.</value>
	public Color32 topColor { get { return _topColor; } set { _topColor = value; } }

	/// <value>The color of the bottom of the graphic.</value>
	public Color32 bottomColor { get { return _bottomColor; } set { _bottomColor = value; } }

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive() || vh.currentVertCount == 0)
		{
			return;
		}

		List<UIVertex> vertexList = new List<UIVertex>();
		vh.GetUIVertexStream(vertexList);

		float bottomY = vertexList[0].position.y;
		float topY = vertexList[0].position.y;

		// Both bounds start at the first vertex's y, so a single pass with else-if is enough to
		// widen them.
		for (int i = 1; i < vertexList.Count; i++)
		{
			float y = vertexList[i].position.y;
			if (y > topY)
			{
				topY = y;
			}
			else if (y < bottomY)
			{
				bottomY = y;
			}
		}

		float uiElementHeight = topY - bottomY;

		for (int i = 0; i < vertexList.Count; i++)
		{
			UIVertex uiVertex = vertexList[i];
			// For example, with the bottom at 0 and the top at 100, a vertex at y 25 gets a colour
			// 25% of the way toward the top colour.
			uiVertex.color = Color32.Lerp(_bottomColor, _topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
			vertexList[i] = uiVertex;
		}

		// The stream lists each triangle's vertices separately, so the mesh is rebuilt from it as
		// a triangle stream.
		vh.Clear();
		vh.AddUIVertexTriangleStream(vertexList);
	}
}
