/*
 * Holds an AnimatorHelp reference hidden from the Inspector; Call does nothing.
 */
using UnityEngine;

public class AnimatorCall : MonoBehaviour
{
    [HideInInspector]
    public AnimatorHelp aniHelp;

    private void Call(string code)
    {
    }
}
