/*
 * Reduces a UI graphic to its first triangle and moves that triangle's first vertex horizontally
 * to show fillAmount, with size taken from the RectTransform width at Awake.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI
{
   [AddComponentMenu("UI/Slider/TriangleSlider")]
   public class TriangleSlider : BaseMeshEffect
   {
      [SerializeField]
      public float size;

      [SerializeField]
      public float fillAmount = 0.5f;

      RectTransform rectTransform;
      protected override void Awake()
      {
         rectTransform = this.transform as RectTransform;
         size = rectTransform.rect.width;
      }

      public override void ModifyMesh(VertexHelper vh)
      {
         List<UIVertex> vertexList = new List<UIVertex>();
         vh.GetUIVertexStream(vertexList);

         List<UIVertex> vertexListCache = new List<UIVertex>();
         vh.GetUIVertexStream(vertexList);
         // Needs at least three vertices in the stream.
         for (int i = 0; i < 3; ++i)
         {
            vertexListCache.Add(vertexList[i]);
         }
         var vertex = vertexList[0];

         fillAmount = Mathf.Clamp(fillAmount, 0, 1);
         // The x position runs from -size/2 to +size/2: fillAmount 0.75 with size 100 puts the
         // vertex at x 25.
         vertex.position.x = ((fillAmount - 0.5f) * size);
         vertexListCache[0] = vertex;
         vh.Clear();
         vh.AddUIVertexTriangleStream(vertexListCache);
      }
   }
}
