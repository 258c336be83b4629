/*
 * Declares only delegate types, for pointer input (press, stay, release) and for physics collider
 * and collision stay and exit; nothing here stores or invokes them.
 */
using UnityEngine;

/// <summary>
/// SerializeEventTrigger可添加的事件类型
/// </summary>
public static class SET
{
    public delegate void ButtonEvent();
    /// <summary>
    /// Each ID variant takes an int id ahead of its plain counterpart's parameters.
    /// </summary>
    public delegate void IDButtonEvent(int id);
    public delegate void PointStayEvent(Vector2 position);
    public delegate void IDPointStayEvent(int id, Vector2 position);
    public delegate void PointUpEvent(Vector2 position);
    public delegate void IDPointUpEvent(int id, Vector2 position);
    public delegate void ColliderStayEvent(Collider collider);
    public delegate void ColliderExitEvent(Collider collider);
    public delegate void CollisionStayEvent(Collision collision);
    public delegate void CollisionExitEvent(Collision collision);
}
