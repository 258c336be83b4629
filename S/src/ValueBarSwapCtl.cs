/*
 * Animates the fading lost-value piece of a bar. Create instantiates a prefab carrying a
 * ValueBarCtl under the parent bar, places it where the parent's target fill ends and sizes it to
 * the lost share. After a short hold it drains its own bar's rate by speed per second and destroys
 * itself when the bar is empty. A negative speed starts the overlay at 0, skips the hold and ends
 * when the bar is full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ValueBarSwapCtl : MonoBehaviour
{
   public RectTransform rectTrs { get; private set; }
   static float waitTime = 0.25f;
   ValueBarCtl barCtl;
   ValueBarCtl bind;
   float speed;

   bool updateLock = true;
   IEnumerator WaitForUpdate()
   {
      if (speed < 0)
      {
         updateLock = false;
         yield break;
      }
      yield return new WaitForSeconds(waitTime);
      updateLock = false;
   }


   private void Awake()
   {
      barCtl = GetComponent<ValueBarCtl>();
      rectTrs = GetComponent<RectTransform>();
   }

   private void Start()
   {
      StartCoroutine(WaitForUpdate());
   }

   private void Update()
   {
      if (updateLock == false)
      {
         barCtl.rate -= speed * Time.deltaTime;
         bool isEnd = speed > 0 ? barCtl.rate <= 0 : barCtl.rate >= 1;
         if (isEnd)
         {
            GameObject.Destroy(this.gameObject);
         }
      }
   }

   public static ValueBarSwapCtl Create(ValueBarCtl bind, float rate, Color color, float speed = 1,string valueBarSwap = "")
   {
      var obj = Game.Instantiate<ValueBarSwapCtl>(Game.UIObj("ValueBarSwap"+ valueBarSwap));
      obj.bind = bind;
      obj.speed = speed;
      GameHelp.SetAbsParent(obj.transform, bind.transform);
      if (speed > 0)
      {
         obj.rectTrs.SetSiblingIndex(0);
      }
      // Needs the parent's aimRate set first: range 180, aimRate 0.5 and rate 0.2 give x 90 and
      // width 36.
      obj.rectTrs.anchoredPosition = new Vector2(bind.range * bind.aimRate,0);
      obj.barCtl.gradientColors[0] = color;
      var rect = obj.rectTrs.rect;
      rect.width = bind.range * rate;
      obj.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bind.range * rate);
      if (speed < 0)
      {
         obj.barCtl.rate = 0;
      }
      return obj;
   }
}
