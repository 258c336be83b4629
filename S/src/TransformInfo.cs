/*
 * Pairs a Transform with a path string given at construction.
 */
using UnityEngine;
using S.Serialize;

public struct TransformInfo
{
    public Transform transform;
    public string path;
    public TransformInfo(Transform transform,string path)
    {
        this.transform = transform;
        this.path = path;
    }
}
