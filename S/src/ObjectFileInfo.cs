/*
 * Holds a file path and a flag marking whether it is a resources path.
 */
using UnityEngine;
using S.Serialize;

public class ObjectFileInfo
{
    public string filePath;
    public bool resources;
}
