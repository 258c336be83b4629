/*
 * Drives a horizontal value bar. Each Update clamps rate and, once AimLerpRate has been called,
 * eases it toward a target. It then resizes the main child to rate times the usable width, tints
 * it along gradientColors and slides the light child to the end of the fill. OnAwake looks up
 * child objects by path, and Update also runs it whenever references are still missing. CreateSwap
 * attaches a single ValueBarSwapCtl overlay, which reads range and aimRate from this bar to show
 * the span that was lost.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ValueBarCtl : MonoScriptBase
{
   [Range(0, 1)]
   public float rate = 1;
   [Range(0, 1)]
   public float alpha = 1;
   public List<Color> gradientColors = new List<Color>();

   public Text num { get; set; }
   public Image backGroundImage { get; set; }
   public ValueBarBindCtl bgBind { get; private set; }
   public RectTransform rectTrs { get; private set; }
   public float range { get; private set; }
   public UIBindCtl bindCtl { get; private set; }
   /// <summary>
   /// After AimLerpRate has been called, every Update pulls rate toward this value, so direct
   /// writes to rate are eased back toward it.
   /// </summary>
   public float aimRate { get; private set; }

   ValueBarSwapCtl lastValueSwapCtl;
   Image image;
   Image lightImage;
   RectTransform mainTrs;
   RectTransform lightTrs;

   //控制字段
   bool aimState;
   float aimSpeed;

   /// <summary>
   /// Clamps the target to 0..1 and turns easing on; the bar itself moves on later Updates, not
   /// here.
   /// </summary>
   public void AimLerpRate(float aimRate, float aimSpeed = 1)
   {
      aimState = true;
      aimRate = Mathf.Clamp(aimRate, 0, 1);
      this.aimRate = aimRate;
      this.aimSpeed = aimSpeed;
   }

   public override void OnAwake()
   {
      rectTrs = GetComponent<RectTransform>();
      var trs = transform.Find("main");
      if (trs != null)
      {
         mainTrs = trs.GetComponent<RectTransform>();
      }
      trs = transform.Find("light");
      if (trs != null)
      {
         lightTrs = trs.GetComponent<RectTransform>();
      }

      trs = transform.Find("light/num");
      if (trs != null)
      {
         num = trs.GetComponent<Text>();
      }

      trs = transform.Find("bg");
      if (trs != null)
      {
         bgBind = trs.GetComponent<ValueBarBindCtl>();
      }

      bindCtl = GetComponent<UIBindCtl>();
      backGroundImage = GetComponent<Image>();
      if (lightTrs != null)
      {
         lightImage = lightTrs.GetComponent<Image>();
      }

      // Requires a child named main: unlike the lookups above, this one has no null check, and the
      // range line below reads mainTrs as well.
      image = transform.Find("main").GetComponent<Image>();

      // Usable width is the bar width minus main's x inset on both sides, e.g. width 200 with
      // inset 10 gives 180.
      range = rectTrs.rect.width - mainTrs.anchoredPosition.x * 2;
   }

   public void CreateSwap(float rate, Color color, float speed = 1, string valueBarSwap = "")
   {
      // Keeps one overlay per bar: the previous overlay is destroyed before a new one is made.
      if (lastValueSwapCtl != null)
      {
         GameObject.Destroy(lastValueSwapCtl.gameObject);
      }
      lastValueSwapCtl = ValueBarSwapCtl.Create(this, rate, color, speed, valueBarSwap);
   }

   public static ValueBarCtl Create(string objName)
   {
      var obj = Game.Instantiate<ValueBarCtl>(Game.UIObj(objName));
      GameManager.SetUIParent(obj, false);
      return obj;
   }

   public void Update()
   {
      if (rectTrs == null)
      {
         OnAwake();
      }

      rate = Mathf.Clamp(rate, 0, 1);
      if (aimState)
      {
         // Moves a share of the remaining gap proportional to deltaTime times aimSpeed, so the bar
         // slows as it nears the target; once GameHelp.InRange accepts the gap with 0.01, rate
         // snaps exactly to the target.
         var sub = aimRate - rate;
         if (GameHelp.InRange(sub, 0.01f))
         {
            rate = aimRate;
         }
         else
         {
            rate += sub * Time.deltaTime * aimSpeed;
         }
      }

      if (mainTrs != null)
      {
         // Recomputed every frame so changes to the bar's width are followed; rate 0.5 with range
         // 180 gives a fill 90 wide.
         range = rectTrs.rect.width - mainTrs.anchoredPosition.x * 2;
         var size = rate * range;
         mainTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);

         if (gradientColors.Count > 0)
         {
            if (gradientColors.Count == 1)
            {
               image.color = gradientColors[0];
               image.color = GameHelp.SetAlpha(image.color, alpha);

               // The light and background images get half of the bar's alpha.
               if (lightImage != null)
               {
                  lightImage.color = GameHelp.SetAlpha(lightImage.color, alpha * 0.5f);
               }

               if (backGroundImage != null)
               {
                  backGroundImage.color = GameHelp.SetAlpha(backGroundImage.color, alpha * 0.5f);
               }
            }
            else
            {
               // Splits 0..1 into Count-1 equal segments: with 3 colors and rate 0.75, index is 1,
               // the segment is 0.5 and lerpRate is 0.5, halfway between colors 1 and 2.
               var index = Mathf.FloorToInt(rate * (gradientColors.Count - 1));
               float offsetRate = (1f / (gradientColors.Count - 1));
               var lerpRate = (rate - offsetRate * index) / offsetRate;
               // Rate 1 would give index Count-1 with no next color to lerp toward, so the last
               // color is used directly.
               if (rate == 1)
               {
                  image.color = gradientColors[gradientColors.Count - 1];
               }
               else
               {
                  image.color = Color.Lerp(gradientColors[index], gradientColors[index + 1], lerpRate);
               }
               image.color = GameHelp.SetAlpha(image.color, alpha);

               if (lightImage != null)
               {
                  lightImage.color = GameHelp.SetAlpha(lightImage.color, alpha * 0.5f);
               }

               if (backGroundImage != null)
               {
                  backGroundImage.color = GameHelp.SetAlpha(backGroundImage.color, alpha * 0.5f);
               }
            }
         }

         if (lightTrs != null)
         {
            // Stops the light from sliding back past the bar's start when the fill is narrower
            // than the light itself.
            if (size < lightTrs.rect.width)
            {
               size = lightTrs.rect.width;
            }
            // Offsets the light by half its width so it sits at the end of the fill instead of
            // past it.
            lightTrs.anchoredPosition = new Vector2(size - lightTrs.rect.width * 0.5f, lightTrs.anchoredPosition.y);
         }

         if (num != null)
         {
            num.color = GameHelp.SetAlpha(num.color, alpha);
         }
      }
   }
}
