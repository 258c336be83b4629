/*
 * Recolors a UI graphic's vertices from bottomColor to topColor by height. ModifyMesh pulls the
 * vertex stream and ModifyVertices finds the lowest and highest y. It then lerps each vertex's
 * color by where that vertex sits between them, and the stream is written back as triangles.
 */
using UnityEngine;
using System.Collections.Generic;
namespace UnityEngine.UI
{
   [AddComponentMenu("UI/Effects/Gradient")]
   public class Gradient : BaseMeshEffect
   {
      [SerializeField]
      public Color32 topColor = Color.white;
      [SerializeField]
      public Color32 bottomColor = Color.black;

      public override void ModifyMesh(VertexHelper vh)
      {
         if (!IsActive())
            return;

         List<UIVertex> vertexList = new List<UIVertex>();
         vh.GetUIVertexStream(vertexList);

         ModifyVertices(vertexList);

         vh.Clear();
         vh.AddUIVertexTriangleStream(vertexList);
      }

      public void ModifyVertices(List<UIVertex> vertexList)
      {
         if (!IsActive())
            return;

         var count = vertexList.Count;
         if (count > 0)
         {
            float bottomY, topY, y;
            UIVertex uiVertex;
            bottomY = vertexList[0].position.y;
            topY = vertexList[0].position.y;
            // Both extremes start at the first vertex, so the else-if cannot miss a new minimum.
            for (var i = 1; i < count; i++)
            {
               y = vertexList[i].position.y;
               if (y > topY)
               {
                  topY = y;
               }
               else if (y < bottomY)
               {
                  bottomY = y;
               }
            }

            var height = topY - bottomY;
            // A vertex at y 25, with bottom 0 and top 100, gets the color a quarter of the way
            // from bottom to top; Color32.Lerp clamps the factor.
            for (var j = 0; j < count; j++)
            {
               uiVertex = vertexList[j];
               uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / height);
               vertexList[j] = uiVertex;
            }
         }
      }

      public override void ModifyMesh(UnityEngine.Mesh mesh)
      {
      }
   }
}
