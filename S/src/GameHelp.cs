/*
 * Shared helpers for game code. Randomness comes from one System.Random that SetRanSeed replaces,
 * so peers that seed it alike and draw in the same order get the same numbers. The other helpers
 * keep no state: vector and colour edits on copies, angle conversions sharing one axis convention,
 * Transform extensions, recursive hierarchy walks, list loops, and file and path wrappers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 通用辅助:随机数(可同步的种子),变换与向量,遍历,文件与路径
/// </summary>
public static class GameHelp
{
    #region 随机
    /// <summary>
    /// 游戏逻辑共用的随机数生成器,联机时各端以同一种子重置,保证结果一致
    /// </summary>
    public static System.Random ran = new System.Random();

    /// <summary>
    /// 以当前时间生成的随机种子(作为网络参数发送)
    /// </summary>
    public static int timeRanSeed { get { return (int)DateTime.Now.Ticks; } }

    /// <summary>
    /// Replaces the generator, so every later draw depends only on the seed and the order of calls;
    /// an extra draw on one peer shifts all of that peer's following results.
    /// </summary>
    public static void SetRanSeed(int seed)
    {
        ran = new System.Random(seed);
    }

    /// <summary>
    /// 整数随机,包含max
    /// </summary>
    public static int Random(int min, int max)
    {
        // Next excludes its upper bound, hence the +1: Random(3, 7) returns 3, 4, 5, 6 or 7.
        return ran.Next(min, max + 1);
    }

    public static float Random(float min, float max)
    {
        // Scales NextDouble, which lies in [0, 1), onto the span from min toward max.
        return min + (float)ran.NextDouble() * (max - min);
    }

    public static bool Random()
    {
        // Next(2) yields 0 or 1, so true and false are equally likely.
        return ran.Next(2) == 0;
    }

    /// <summary>
    /// 以rate的概率返回true
    /// </summary>
    public static bool RanRate(float rate)
    {
        // NextDouble lies in [0, 1), so a rate of 0 or less never returns true and a rate of 1 or
        // more always does; 0.25 gives true about one call in four.
        return ran.NextDouble() < rate;
    }

    /// <summary>
    /// 随机方向的单位向量
    /// </summary>
    public static Vector3 GetFullAngleNormalizedV3()
    {
        // A uniform z in [-1, 1] with a uniform angle gives a uniform direction on the sphere; r =
        // sqrt(1 - z²) is the circle radius at height z, which keeps the length at 1.
        float a = Random(0, Mathf.PI * 2), z = Random(-1f, 1f), r = Mathf.Sqrt(1 - z * z);
        return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
    }
    #endregion

    #region 向量与角度
    /// <summary>
    /// Vector3 and Color are structs, so these edit the passed copy and return it; the caller must
    /// assign the result.
    /// </summary>
    public static Vector3 SetX(Vector3 v, float x) { v.x = x; return v; }
    public static Vector3 SetY(Vector3 v, float y) { v.y = y; return v; }
    public static Vector3 SetZ(Vector3 v, float z) { v.z = z; return v; }
    public static Color SetAlpha(Color c, float a) { c.a = a; return c; }

    public static Vector3 Multiply(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    /// <summary>
    /// 正负号,返回1或-1
    /// </summary>
    public static float GetPMRate(float value)
    {
        // Zero counts as positive and gives 1.
        return value < 0 ? -1 : 1;
    }

    public static bool InRange(float value, float range)
    {
        return Mathf.Abs(value) <= range;
    }

    /// <summary>
    /// 数值上限公式:value*rate在max*knee以内线性增长,超出后递减增长并趋近max
    /// </summary>
    public static float ValueLimitFurmula(float value, float knee, float max, float rate)
    {
        // k is where growth stops being linear and r is the headroom above it; at value = k the
        // curve equals k with slope 1, so the two parts join smoothly. Example: max 100, knee 0.8
        // and rate 1 give k 80 and r 20; a value of 90 gives 100 - 400 / 30 ≈ 86.7, and larger
        // values approach 100.
        float k = max * knee, r = max - k;
        value *= rate;
        return value <= k ? value : max - r * r / (value - k + r);
    }

    /// <summary>
    /// 以center为圆心,绕axis轴旋转angle度,距离distance的点("Y"时0度为+z,90度为+x;"Z"时0度为+x,90度为+y)
    /// </summary>
    public static Vector3 CenteringOnPositionRayToPoint(Vector3 center, float angle, float distance, string axis = "Y")
    {
        // Any axis other than "X" or "Z" falls back to the Y case. Example: angle 90, distance 2,
        // axis "Y" gives sin 2 and cos about 0, so the point is center + (2, 0, 0).
        float r = angle * Mathf.Deg2Rad, s = Mathf.Sin(r) * distance, c = Mathf.Cos(r) * distance;
        return center + (axis == "X" ? new Vector3(0, s, c) : axis == "Z" ? new Vector3(c, s, 0) : new Vector3(s, 0, c));
    }

    /// <summary>
    /// from指向to的方向绕axis轴的角度,与CenteringOnPositionRayToPoint同一约定;full为true时取0~360,否则-180~180
    /// </summary>
    public static float GetAngle(Vector3 from, Vector3 to, string axis = "Z", bool full = true)
    {
        Vector3 d = to - from;
        // Atan2 takes the component of the 90-degree direction first and the 0-degree one second,
        // matching CenteringOnPositionRayToPoint for each axis. Example: d = (0, -1, 0) with axis
        // "Z" gives -90, which full turns into 270.
        float angle = Mathf.Atan2(axis == "Y" ? d.x : d.y, axis == "Z" ? d.x : d.z) * Mathf.Rad2Deg;
        return full && angle < 0 ? angle + 360 : angle;
    }

    /// <summary>
    /// 两个世界坐标之间的角度
    /// </summary>
    public static float GetWolrdAngle(Vector3 from, Vector3 to, string axis, bool full)
    {
        return GetAngle(from, to, axis, full);
    }
    #endregion

    #region 变换
    /// <summary>
    /// 设置父节点,保留原本的本地坐标,旋转与缩放
    /// </summary>
    public static void SetAbsParent(this Transform transform, Transform parent)
    {
        // worldPositionStays false keeps the local values, so the world position, rotation and
        // scale follow the new parent instead.
        transform.SetParent(parent, false);
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        transform.localPosition = SetZ(transform.localPosition, z);
    }

    public static void SetLocalScaleX(this Transform transform, float x)
    {
        transform.localScale = SetX(transform.localScale, x);
    }

    public static void SetLocalScaleY(this Transform transform, float y)
    {
        transform.localScale = SetY(transform.localScale, y);
    }

    /// <summary>
    /// 在父节点空间中给本地坐标加上偏移,返回对应的世界坐标(不受自身缩放翻转影响)
    /// </summary>
    public static Vector3 ForLocalAddPosition(this Transform transform, Vector3 localAdd)
    {
        // localAdd is measured in the parent's space; with no parent, local space is world space,
        // so it is added straight to the world position.
        if (transform.parent == null)
            return transform.position + localAdd;
        return transform.parent.TransformPoint(transform.localPosition + localAdd);
    }

    public static Vector3 WorldToLocalPostion(Transform transform, Vector3 worldPosition)
    {
        return transform.InverseTransformPoint(worldPosition);
    }

    /// <summary>
    /// 将src的本地坐标,旋转与缩放拷贝到transform
    /// </summary>
    public static void LocalClone(Transform transform, Transform src)
    {
        transform.localPosition = src.localPosition;
        transform.localRotation = src.localRotation;
        transform.localScale = src.localScale;
    }

    /// <summary>
    /// 获得所有子孙节点及其相对root的路径(如"a/b")
    /// </summary>
    public static List<TransformInfo> GetAllChildTransform(Transform root, bool containSelf)
    {
        var list = new List<TransformInfo>();
        if (containSelf)
            list.Add(new TransformInfo(root, string.Empty));
        AddAllChildTransform(root, string.Empty, list);
        return list;
    }

    static void AddAllChildTransform(Transform trs, string path, List<TransformInfo> list)
    {
        // Depth-first pre-order: each child comes before its own descendants. A direct child of
        // root has just its name as its path, and deeper ones get the parent path plus "/";
        // children with equal names yield equal paths.
        for (int i = 0; i < trs.childCount; i++)
        {
            var child = trs.GetChild(i);
            list.Add(new TransformInfo(child, path + child.name));
            AddAllChildTransform(child, path + child.name + "/", list);
        }
    }

    /// <summary>
    /// 获得自身及所有子孙节点上的组件
    /// </summary>
    public static List<Component> GetAllComponentList(Transform root)
    {
        // Components of this node come first, then each child's whole subtree in child order.
        var list = new List<Component>(root.GetComponents<Component>());
        for (int i = 0; i < root.childCount; i++)
            list.AddRange(GetAllComponentList(root.GetChild(i)));
        return list;
    }

    /// <summary>
    /// 给名为childName的子节点添加事件,返回其SerializeEventTrigger(没有则添加)
    /// </summary>
    public static SerializeEventTrigger AddEvent(MonoBehaviour script, string childName, Delegate func)
    {
        // Transform.Find also accepts a slash-separated path below the script's transform; an
        // existing trigger is reused rather than adding a second one.
        var child = script.transform.Find(childName);
        var set = child.GetComponent<SerializeEventTrigger>();
        if (set == null)
            set = child.gameObject.AddComponent<SerializeEventTrigger>();
        set.AddEvent(script, func);
        return set;
    }
    #endregion

    #region 遍历
    /// <summary>
    /// 遍历列表,回调返回false时停止
    /// </summary>
    public static void For<T>(this List<T> list, Func<T, int, bool> forEvent)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Stops as soon as the callback returns false; the element's index is passed alongside
            // it.
            if (!forEvent(list[i], i))
                break;
        }
    }

    public static void For<T>(this List<T> list, Action<T, int> forEvent)
    {
        for (int i = 0; i < list.Count; i++)
            forEvent(list[i], i);
    }
    #endregion

    #region 文件与路径
    public static byte[] ReadFile(string path)
    {
        return File.ReadAllBytes(path);
    }

    public static void WriteFile(string path, byte[] bytes, FileMode mode)
    {
        // SerializeHelp.WriteFile creates any missing parent folders before writing with the given
        // mode.
        S.Serialize.SerializeHelp.WriteFile(path, bytes, mode);
    }

    public static string BytesToString(byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// 后缀名(不含点)
    /// </summary>
    public static string GetFileSuffixName(string path)
    {
        // "a/b.png" gives "png"; a path without an extension gives an empty string.
        return Path.GetExtension(path).TrimStart('.');
    }

    /// <summary>
    /// 去掉后缀名的路径
    /// </summary>
    public static string GetFileNameUnSuffix(string path)
    {
        // Passing null removes the extension with its dot: "a/b.txt" gives "a/b".
        return Path.ChangeExtension(path, null);
    }

    public static string GetFileName(string path)
    {
        return Path.GetFileName(path);
    }

    /// <summary>
    /// 文件夹路径的最后一级文件夹名
    /// </summary>
    public static string GetDirectoryName(string path)
    {
        // Trailing separators are trimmed first, since Path.GetFileName of "Res/Fbx/" would be
        // empty; trimmed, it gives "Fbx".
        return Path.GetFileName(path.TrimEnd('/', '\\'));
    }

    public static string ReplaceSuffixName(string path, string suffix)
    {
        // ChangeExtension adds the dot when it is missing: ("a.txt", "png") gives "a.png".
        return Path.ChangeExtension(path, suffix);
    }
    #endregion
}
