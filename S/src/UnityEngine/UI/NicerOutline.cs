/*
 * Draws an eight-direction outline behind a UI graphic by duplicating its whole vertex stream
 * eight times. Each copy is offset by effectDistance along a diagonal, horizontal or vertical
 * direction and tinted effectColor. Both ModifyMesh overloads read the stream, scale the distance
 * for best-fit text, run eight ApplyShadow passes and write the result back as triangles. The
 * property setters store the value, clamping where needed, and call SetVerticesDirty so the
 * graphic rebuilds and the mesh is regenerated.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
   [AddComponentMenu("UI/Effects/Extensions/Outline8")]
   public class NicerOutline : BaseMeshEffect
   {
      [SerializeField]
      private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

      [SerializeField]
      private Vector2 m_EffectDistance = new Vector2(1f, -1f);

      [SerializeField]
      private bool m_UseGraphicAlpha = true;

      public Color effectColor
      {
         get
         {
            return m_EffectColor;
         }
         set
         {
            m_EffectColor = value;
            if (base.graphic != null)
               base.graphic.SetVerticesDirty();
         }
      }

      public Vector2 effectDistance
      {
         get
         {
            return m_EffectDistance;
         }
         set
         {
            // Each axis is clamped to -600..600; an unchanged value returns early so no rebuild is
            // requested.
            if (value.x > 600)
            {
               value.x = 600;
            }
            if (value.x < -600)
            {
               value.x = -600;
            }
            if (value.y > 600)
            {
               value.y = 600;
            }
            if (value.y < -600)
            {
               value.y = -600;
            }
            if (m_EffectDistance == value)
               return;
            m_EffectDistance = value;

            if (base.graphic != null)
               base.graphic.SetVerticesDirty();
         }
      }

      public bool useGraphicAlpha
      {
         get
         {
            return m_UseGraphicAlpha;
         }
         set
         {
            m_UseGraphicAlpha = value;
            if (base.graphic != null)
               base.graphic.SetVerticesDirty();
         }
      }

      /// <summary>
      /// For each vertex in start..end, appends an untouched copy at the end of the list and
      /// overwrites the original slot with the offset, recolored version. With n source vertices,
      /// the first pass yields n shadow vertices followed by n originals. Each later pass starts at
      /// the previous end, so after eight passes the list holds 8n shadows followed by the n
      /// originals, which draw last and on top.
      /// </summary>
      protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
      {
         UIVertex vt;

         // Reserves room up front so the Adds in the loop don't regrow the list repeatedly.
         var neededCpacity = verts.Count * 2;
         if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

         for (int i = start; i < end; ++i)
         {
            vt = verts[i];
            verts.Add(vt);

            Vector3 v = vt.position;
            v.x += x;
            v.y += y;
            vt.position = v;
            var newColor = color;
            if (m_UseGraphicAlpha)
               newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
            vt.color = newColor;
            verts[i] = vt;
         }
      }

      public override void ModifyMesh(Mesh mesh)
      {
         if (!this.IsActive())
            return;

         List<UIVertex> verts = new List<UIVertex>();
         using (var vh = new VertexHelper(mesh))
            vh.GetUIVertexStream(verts);
         Text text = GetComponent<Text>();
         float scaleFactor = 1f;
         if (text && text.resizeTextForBestFit)
         {
            // Shrinks the outline along with best-fit text: a used size of 20 with a max of 41
            // gives 0.5, halving the distance.
            scaleFactor = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (float)(text.resizeTextMaxSize - 1);
         }
         var dx = effectDistance.x * scaleFactor;
         var dy = effectDistance.y * scaleFactor;

         // Each pass offsets the vertices the previous pass appended, which are the current
         // unshifted originals, so every shadow is a copy of the plain graphic.
         var start = 0;
         var end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, dx, dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, dx, -dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, -dx, dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, -dx, -dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, dx, 0f);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, -dx, 0f);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, 0f, dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, 0f, -dy);

         // Copies the enlarged stream into a fresh helper and fills the mesh from it, replacing
         // what the mesh held before.
         using (var vh = new VertexHelper())
         {
            vh.AddUIVertexTriangleStream(verts);
            vh.FillMesh(mesh);
         }
      }
      public override void ModifyMesh(VertexHelper vh)
      {
         List<UIVertex> verts = new List<UIVertex>();
         vh.GetUIVertexStream(verts);

         Text text = GetComponent<Text>();
         float scaleFactor = 1f;
         if (text && text.resizeTextForBestFit)
         {
            scaleFactor = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (float)(text.resizeTextMaxSize - 1);
         }
         var dx = effectDistance.x * scaleFactor;
         var dy = effectDistance.y * scaleFactor;

         var start = 0;
         var end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, dx, dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, dx, -dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, -dx, dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, -dx, -dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, dx, 0f);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, -dx, 0f);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, 0f, dy);

         start = end;
         end = verts.Count;
         ApplyShadow(verts, effectColor, start, verts.Count, 0f, -dy);

         // Replaces the helper's contents with the original vertices plus eight shadow copies.
         vh.Clear();
         vh.AddUIVertexTriangleStream(verts);
      }
   }
}
