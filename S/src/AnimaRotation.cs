/*
 * Adds addAngle, scaled by Game.RealDeltaTime(timeScale), to the local rotation every frame.
 */
using UnityEngine;

public class AnimaRotation : MonoBehaviour
{
   public Vector3 addAngle;
   public bool timeScale;
   // Update is called once per frame
   void Update()
   {
      transform.localEulerAngles = transform.localEulerAngles + (addAngle * Game.RealDeltaTime(timeScale));
   }
}
