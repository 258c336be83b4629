/*
 * Sends any object's ToString text to Unity's debug console.
 */
using S.Serialize;
using UnityEngine;


public static class Msg
{

    public static string log = string.Empty;
    public static void Log ( System.Object msg )
    {
        Debug.Log ( msg.ToString () );
    }

}
