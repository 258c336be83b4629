/*
 * A component with empty Awake, Start and Update; it does nothing.
 */
using UnityEngine;

public class GameTimeCtl : MonoBehaviour
{
    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
