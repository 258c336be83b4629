/*
 * Models a polygon as an ordered vertex list and, in the constructor, derives its axis-aligned
 * bounding Rect and uses that box's centre as the anchor. The nested Point, Rect and Line structs
 * provide the vector math, box tests and segment or ray intersection that the polygon methods
 * build on. Rotation turns the vertices about a point and recomputes the box. SplitPolygon cuts
 * the outline into convex pieces and can fan them into triangles. CheckCollision first prunes by
 * bounding boxes, then tests every edge pair for crossings and every vertex for containment by
 * even-odd ray casting, either filling a CollisionStateInfo or stopping at the first hit.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// 多边形碰撞体辅助
/// </summary>
public class Polygon2D
{
    /// <summary>
    /// 角度转换弧度
    /// </summary>
    public const float AngToRad = PI / 180.0f;
    /// <summary>
    /// 弧度转换角度
    /// </summary>
    public const float RadToAng = 180.0f / PI;
    /// <summary>
    /// π
    /// </summary>
    public const float PI = 3.1415927f;
    /// <summary>
    /// 两倍π
    /// </summary>
    public const float PI2 = PI * 2;
    /// <summary>
    /// 点组列
    /// </summary>
    private List<Point> pointList;
    /// <summary>
    /// 碰撞体矩形
    /// </summary>
    private Rect rect;
    /// <summary>
    /// 中心锚点
    /// </summary>
    private Point anchor;


    /// <summary>
    /// 坐标点
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// X坐标
        /// </summary>
        public float x;
        /// <summary>
        /// Y坐标
        /// </summary>
        public float y;

        public Point(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object obj)
        {
            // Equality is exact float comparison through operator ==; obj must be a boxed Point,
            // since the unboxing cast throws for anything else.
            return this == (Point)obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// 点到点的大小
        /// </summary>
        public double magnitude
        {
            get
            {
                // This is the squared length, not the length: (3,4) gives 25, and distance takes
                // the root to give 5.
                return x * x + y * y;
            }
        }

        /// <summary>
        /// 点到点的距离
        /// </summary>
        public float distance
        {
            get
            {
                return (float)Math.Sqrt(magnitude);
            }
        }
        /// <summary>
        /// 自身到原点的弧度
        /// </summary>
        public float radian
        {
            get
            {
                // Atan2 returns a value in (-π, π]; adding 2π to negative results maps the angle
                // into [0, 2π), e.g. (0,-1) gives -π/2, which becomes 3π/2.
                float a = (float)Math.Atan2(y, x);

                if (a < 0)
                {
                    a += PI2;
                }
                return a;
            }
        }
        /// <summary>
        /// 自身到原点的角度
        /// </summary>
        public float angle
        {
            get
            {
                // Degrees in [0, 360), following the radian range.
                return radian * RadToAng;
            }
        }

        /// <summary>
        /// 计算自身与a，b点组成的弧度
        /// </summary>
        /// <param name="a">a点</param>
        /// <param name="b">b点</param>
        /// <returns>弧度</returns>
        public float RadianForPoint(Point a, Point b)
        {
            // Finds the directions from this point to a and to b and folds their difference into
            // [0, π], so the result is unsigned. Example: this=(0,0), a=(1,0) gives 0, b=(0,-1)
            // gives 3π/2; the difference 3π/2 exceeds π, so it becomes 2π-3π/2 = π/2.
            float r1 = (a - this).radian;
            float r2 = (b - this).radian;
            float r3 = r2 - r1;

            if (Abs(r3) > PI)
            {
                r3 = PI2 - Abs(r3);
            }
            bool less = r3 < 0;
            if (less)
            {
                r3 = -r3;
            }
            return r3;
        }

        /// <summary>
        /// 二维坐标点 加法
        /// </summary>
        /// <param name="a">坐标a</param>
        /// <param name="b">坐标b</param>
        /// <returns>运算结果点</returns>
        public static Point operator +(Point a, Point b)
        {
            return new Point(a.x + b.x, a.y + b.y);
        }

        /// <summary>
        /// 二维坐标点 减法
        /// </summary>
        /// <param name="a">坐标a</param>
        /// <param name="b">坐标b</param>
        /// <returns>运算结果点</returns>
        public static Point operator -(Point a, Point b)
        {
            return new Point(a.x - b.x, a.y - b.y);
        }

        /// <summary>
        /// 二维坐标点 乘法
        /// </summary>
        /// <param name="a">坐标a</param>
        /// <param name="b">坐标b</param>
        /// <returns>运算结果点</returns>
        public static Point operator *(Point a, Point b)
        {
            // Component-wise product, not a dot or cross product.
            return new Point(a.x * b.x, a.y * b.y);
        }

        /// <summary>
        /// 二维坐标点 除法
        /// </summary>
        /// <param name="a">坐标a</param>
        /// <param name="b">坐标b</param>
        /// <returns>运算结果点</returns>
        public static Point operator /(Point a, Point b)
        {
            // Component-wise; a zero component in b gives infinity or NaN under float rules.
            return new Point(a.x / b.x, a.y / b.y);
        }

        /// <summary>
        /// 坐标与系数的乘法
        /// </summary>
        /// <param name="a">坐标</param>
        /// <param name="b">系数</param>
        /// <returns>运算结果点</returns>
        public static Point operator *(Point a, float b)
        {
            return new Point(a.x * b, a.y * b);
        }
        /// <summary>
        /// 坐标与系数的除法
        /// </summary>
        /// <param name="a">坐标</param>
        /// <param name="b">系数</param>
        /// <returns>运算结果点</returns>
        public static Point operator /(Point a, float b)
        {
            return new Point(a.x / b, a.y / b);
        }

        /// <summary>
        /// 两个坐标比较
        /// </summary>
        /// <param name="a">坐标a</param>
        /// <param name="b">坐标b</param>
        /// <returns>是否相等</returns>
        public static bool operator ==(Point a, Point b)
        {
            // Exact float comparison with no tolerance; SplitPolygon relies on it to skip
            // crossings that land exactly on an edge endpoint.
            return a.x == b.x && a.y == b.y;
        }

        /// <summary>
        /// 两个坐标比较
        /// </summary>
        /// <param name="a">坐标a</param>
        /// <param name="b">坐标b</param>
        /// <returns>是否不相等</returns>
        public static bool operator !=(Point a, Point b)
        {
            return a.x != b.x || a.y != b.y;
        }
    }
    /// <summary>
    /// 矩形碰撞体
    /// </summary>
    public struct Rect
    {
        /// <summary>
        /// 左下角坐标
        /// </summary>
        public float x;               
        /// <summary>
        /// 左下角坐标
        /// </summary>
        public float y;
        /// <summary>
        /// 右上角坐标
        /// </summary>
        public float x2;
        /// <summary>
        /// 右上角坐标
        /// </summary>
        public float y2;

        public Rect(float x, float y, float x2, float y2)
        {
            // Sorts each axis so (x,y) is always the minimum corner and (x2,y2) the maximum,
            // making w and h non-negative whatever order the corners come in, e.g. (5,1,2,3) is
            // stored as x=2, y=1, x2=5, y2=3.
            SwapMinMax(ref x, ref x2);
            SwapMinMax(ref y, ref y2);
            this.x = x;
            this.y = y;
            this.x2 = x2;
            this.y2 = y2;
        }

        /// <summary>
        /// 由两点给出矩形
        /// </summary>
        /// <param name="a">其中一个点</param>
        /// <param name="b">其中一个点</param>
        public Rect(Point a, Point b)
            : this(a.x, a.y, b.x, b.y)
        {

        }

        /// <summary>
        /// 矩形的宽
        /// </summary>
        public float w { get { return x2 - x; } }
        /// <summary>
        /// 矩形的高
        /// </summary>
        public float h { get { return y2 - y; } }

        /// <summary>
        /// 检查该矩形是否与另一个矩形碰撞
        /// </summary>
        /// <param name="rect">另一个矩形体</param>
        /// <returns>碰撞状态</returns>
        public bool CheckCollision(Rect rect)
        {
            // All bounds are inclusive, so boxes that only touch on an edge count as colliding.
            return
                x <= rect.x2 && x2 >= rect.x &&
                y <= rect.y2 && y2 >= rect.y;
        }

        /// <summary>
        /// 计算是否包含点
        /// </summary>
        /// <param name="point">坐标点</param>
        /// <returns>包含状态</returns>
        public bool CheckCollision(Point point)
        {
            // Inclusive on all four sides, so a point on the border is contained.
            return
                point.x >= x && point.x <= x2 &&
                point.y >= y && point.y <= y2;
        }

    }
    /// <summary>
    /// 线段体
    /// </summary>
    public struct Line
    {
        /// <summary>
        /// 端点a
        /// </summary>
        public Point a;
        /// <summary>
        /// 端点b
        /// </summary>
        public Point b;
        /// <summary>
        /// 线段类型
        /// <para>Line：线段</para>
        /// <para>Ray：射线</para>
        /// <para>StraightLine：直线</para>
        /// </summary>
        public LineType lineType;

        /// <summary>
        /// 线段类型
        /// </summary>
        public enum LineType
        {
            Line, Ray, StraightLine,
        }

        public Line(Point a, Point b, LineType lineType = LineType.Line)
        {
            this.a = a;
            this.b = b;
            this.lineType = lineType;

        }

        /// <summary>
        /// 计算该线段与另一条线段是否碰撞
        /// </summary>
        /// <param name="line">另一个线段</param>
        /// <returns>碰撞返回true</returns>
        public bool CheckCollision(Line line, ref Point point)
        {
            // k,k2 and s,s2 are the direction vectors of this line and the other; when both x
            // components are 0 both lines are vertical and parallel, and the result is false.
            float k = b.x - a.x;
            float s = line.b.x - line.a.x;
            if (k != 0 || s != 0)
            {
                float k2 = b.y - a.y;
                float s2 = line.b.y - line.a.y;
                // z is the 2D cross product of the two directions; 0 means parallel, collinear or
                // zero-length, and those cases return false.
                float z = k * s2 - k2 * s;

                if (z != 0)
                {
                    Point d = line.a - a;
                    // t and u are the positions of the crossing along each line, with the crossing
                    // at a + t·(b−a) = line.a + u·(line.b−line.a). Example: (0,0)-(2,2) against
                    // (0,2)-(2,0) gives z=-8, d=(0,2), t=u=0.5 and the point (1,1).
                    float t = (d.x * s2 - d.y * s) / z;
                    float u = (d.x * k2 - d.y * k) / z;
                    point.x = a.x + k * t;
                    point.y = a.y + k2 * t;

                    // The point already lies on both infinite lines, so lying inside a segment's
                    // endpoint box is the same as lying on that segment.
                    Rect r1 = new Rect(a, b);
                    Rect r2 = new Rect(line.a, line.b);

                    bool status1 = true;
                    bool status2 = true;

                    if (lineType == LineType.Line)
                    {
                        status1 = r1.CheckCollision(point);
                    }
                    if (line.lineType == LineType.Line)
                    {
                        status2 = r2.CheckCollision(point);
                    }
                    // A Ray accepts any crossing at or beyond its start a (t or u ≥ 0);
                    // StraightLine keeps true, and each of this line's and the other line's checks
                    // applies only to its own lineType.
                    if (lineType == LineType.Ray)
                    {
                        status1 = t >= 0;
                    }
                    if (line.lineType == LineType.Ray)
                    {
                        status2 = u >= 0;
                    }
                    return status1 && status2;

                }
            }
            return false;
        }
    }
    /// <summary>
    /// 分离类型
    /// <para>Triangle：三角形</para>
    /// <para>ConvexPolygon:凸多边形</para>
    /// </summary>
    public enum SplitType
    {
        Triangle, ConvexPolygon
    }

    /// <summary>
    /// 点坐标携带序列信息
    /// </summary>
    struct PointInfo
    {
        /// <summary>
        /// 在序列中的序号
        /// </summary>
        public int id;
        /// <summary>
        /// 点的坐标
        /// </summary>
        public Point point;
        public PointInfo(Point point, int id)
        {
            this.point = point;
            this.id = id;
        }
    }

    /// <summary>
    /// 碰撞状态信息
    /// </summary>
    public class CollisionStateInfo
    {
        /// <summary>
        /// 只返回状态
        /// </summary>
        public bool onlyState;
        /// <summary>
        /// 交集
        /// </summary>
        public List<Point> inrPointList = new List<Point>();
        /// <summary>
        /// 被包含
        /// </summary>
        public List<Point> conPointList = new List<Point>();

        /// <summary>
        /// With onlyState true, CheckCollision returns at the first hit and leaves both point lists
        /// empty.
        /// </summary>
        public CollisionStateInfo(bool onlyState = false)
        {
            this.onlyState = onlyState;
        }

        public void AddIntersectionPoint(Point point)
        {
            inrPointList.Add(point);
        }

        public void AddContainsPoint(Point point)
        {
            conPointList.Add(point);
        }
    }




    /// <summary>
    /// 多边形碰撞体辅助基础
    /// </summary>
    /// <param name="pointList">点的坐标组</param>
    public Polygon2D(List<Point> pointList)
    {
        // The list is kept by reference, not copied, so Rotation rewrites the caller's list too;
        // with fewer than 3 points, rect and anchor keep their all-zero defaults.
        this.pointList = pointList;

        if (pointList.Count < 3) return;

        // Starting from the float extremes, the scan narrows to the min and max of each axis,
        // giving the bounding box.
        Point p1 = new Point(float.MaxValue, float.MaxValue);
        Point p2 = new Point(float.MinValue, float.MinValue);
        for (int i = 0; i < pointList.Count; i++)
        {
            Point p = pointList[i];
            if (p.x < p1.x)
            {
                p1.x = p.x;
            }
            if (p.y < p1.y)
            {
                p1.y = p.y;
            }
            if (p.x > p2.x)
            {
                p2.x = p.x;
            }
            if (p.y > p2.y)
            {
                p2.y = p.y;
            }
        }
        rect = new Rect(p1.x, p1.y, p2.x, p2.y);
        // The anchor is the bounding-box centre, not the vertex centroid: for (0,0),(4,0),(0,2) it
        // is (2,1).
        anchor = (p1 + p2) / 2;
    }

    /// <summary>
    /// 用数组方式传参的构造函数
    /// </summary>
    /// <param name="pointArray">点的坐标数组</param>
    public Polygon2D(params Point[] pointArray) : this(new List<Point>(pointArray)) { }

    /// <summary>
    /// 交换最大值最小值 在a小于等于b的情况值不会发生交换
    /// </summary>
    /// <param name="a">值1</param>
    /// <param name="b">值2</param>
    public static void SwapMinMax(ref float a, ref float b)
    {
        float z = a;
        // Swaps only when b is strictly smaller, so afterwards a ≤ b.
        if (b < a)
        {
            a = b;
            b = z;
        }
    }

    /// <summary>
    /// 返回最大值
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static float Max(float a, float b)
    {
        return a > b ? a : b;
    }
    /// <summary>
    /// 返回绝对值
    /// </summary>
    /// <param name="value">数值</param>
    /// <returns></returns>
    public static float Abs(float value)
    {
        return value > 0 ? value : -value;
    }

    /// <summary>
    /// 绕着某个点旋转
    /// </summary>
    /// <param name="anchor">点</param>
    /// <param name="angle">旋转角度</param>
    public void Rotation(Point anchor, float angle)
    {
        // Each vertex is turned into an angle and distance about anchor, the angle is increased,
        // and the vertex is converted back; e.g. (1,0) about the origin by 90 becomes about (0,1),
        // a counter-clockwise turn when y points up.
        float radian = angle * AngToRad;
        for (int i = 0; i < pointList.Count; i++)
        {
            Point p = pointList[i];
            Point ab = p - anchor;
            float newRadian = ab.radian + radian;
            float distance = ab.distance;
            float x1 = (float)Math.Cos(newRadian) * distance;
            float y1 = (float)Math.Sin(newRadian) * distance;
            pointList[i] = new Point(x1, y1) + anchor;
        }
        // A temporary polygon is built over the same list only to reuse the constructor's box
        // scan; the anchor field is not updated.
        rect = new Polygon2D(pointList).rect;
    }

    /// <summary>
    /// 绕着中心点旋转
    /// </summary>
    /// <param name="angle">旋转角度</param>
    public void Rotation(float angle)
    {
        Rotation(anchor, angle);
    }

    /// <summary>
    /// 将该多变形切割成为多个凸多边形
    /// </summary>
    /// <param name="splitType">切割类型</param>
    public List<Polygon2D> SplitPolygon(SplitType splitType = SplitType.Triangle)
    {
        List<Polygon2D>
            polyList = new List<Polygon2D>();
        // Works on a copy with the first vertex appended, so the splitter also sees the closing
        // edge from the last vertex back to the first.
        List<Point> list = new List<Point>(pointList);
        list.Add(list[0]);
        if (splitType == SplitType.Triangle)
        {
            // Triangle mode fans each convex piece from its first vertex, so n vertices give n−2
            // triangles, e.g. a,b,c,d gives (a,b,c) and (a,c,d).
            SplitPolygon(list, polyList);
            List<Polygon2D> splitList = new List<Polygon2D>();
            for (int i = 0; i < polyList.Count; i++)
            {
                var p = polyList[i];
                Point a = p.pointList[0];
                for (int j = 1; j < p.pointList.Count - 1; j++)
                {
                    var b = p.pointList[j];
                    var c = p.pointList[j + 1];
                    splitList.Add(new Polygon2D(a, b, c));
                }
            }
            polyList = splitList;
            return polyList;
        }
        else if (splitType == SplitType.ConvexPolygon)
        {
            SplitPolygon(list, polyList);
        }
        return polyList;
    }


    /// <summary>
    /// 该多边形切割成为多个凸多边形
    /// </summary>
    /// <param name="list">点的坐标数组</param>
    /// <param name="polyList">链表</param>
    private void SplitPolygon(List<Point> list, List<Polygon2D> polyList)
    {
        // Recursive cut: each edge i is extended as a ray and tested against the non-adjacent
        // later edges (j from i+2). If exactly one crossing is found, the outline is cut there
        // into two lists and each is split again. A list is added as a piece only if no edge's ray
        // crossed any later edge.
        bool isCollison = true;
        for (int i = 0; i < list.Count - 1; i++)
        {
            Line line1 = new Line(list[i], list[i + 1], Line.LineType.Ray);
            PointInfo interPoint = new PointInfo();
            int code = 0;

            for (int j = i + 2; j < list.Count - 1; j++)
            {
                Line line2 = new Line(list[j], list[j + 1], Line.LineType.Line);
                Point result = new Point();
                if (line1.CheckCollision(line2, ref result))
                {
                    // A crossing exactly at the other edge's endpoint is not counted.
                    if (result == line2.a || result == line2.b) continue;
                    if (isCollison)
                    {
                        // Once any crossing is seen, this list is no longer added as a piece
                        // itself and contributes only through a cut made where some edge has
                        // exactly one crossing.
                        isCollison = false;
                    }
                    code++;
                    // Holds the last crossing found, together with the index of the edge it lies
                    // on; it is used only when it is the only one.
                    interPoint = new PointInfo(result, j);
                }
            }
            if (code == 1)//证明找到了个一个交点让其A和交点和交点到A的顶点一起构成一个多边形序列（n个），如果还有能找到交点为两个的情况则继续切割成n个
            {
                List<Point> newList = new List<Point>();
                // The first piece runs from vertex i up to the start of the crossed edge and ends
                // at the crossing point; the second starts at vertex i and the crossing point and
                // continues from the end of the crossed edge to the end of the list.
                for (int j = i; j < interPoint.id; j++)
                {
                    newList.Add(list[j]);
                }
                newList.Add(interPoint.point);
                SplitPolygon(newList, polyList);
                newList = new List<Point>();
                newList.Add(list[i]);
                newList.Add(interPoint.point);
                for (int j = interPoint.id + 1; j < list.Count; j++)
                {
                    newList.Add(list[j]);
                }
                SplitPolygon(newList, polyList);
                return;
            }
        }
        if (isCollison)
        {
            // The appended closing vertex is dropped before building the piece; lists made by a
            // cut need not end with their first vertex, and then nothing is removed.
            if (list[list.Count - 1] == list[0])
            {
                list.RemoveAt(list.Count - 1);
            }
            polyList.Add(new Polygon2D(list));
        }
    }



    /// <summary>
    /// 检查该多边形是否与另一个多边形碰撞
    /// </summary>
    /// <param name="polygon">另一个多边形</param>
    /// <returns>碰撞返回true</returns>
    public bool CheckCollision(Polygon2D polygon)
    {
        // Uses short-circuit mode, so the first crossing or contained vertex ends the check.
        return CheckCollision(polygon, new CollisionStateInfo(true));
    }

    /// <summary>
    /// 检查该多边形是否与另一个多边形碰撞
    /// </summary>
    /// <param name="polygon">另一个多边形</param>
    /// <param name="collisionInfo">碰撞信息</param>
    /// <returns>碰撞返回true</returns>
    public bool CheckCollision(Polygon2D polygon, CollisionStateInfo collisionInfo)
    {
        if (collisionInfo == null)
        {
            // A null info is replaced by a full-recording one that the caller never sees; the
            // returned bool is still valid.
            collisionInfo = new CollisionStateInfo();
        }
        // If the bounding boxes do not overlap, no edge or vertex tests run.
        if (rect.CheckCollision(polygon.rect))
        {
            List<Point> list1 = new List<Point>(pointList);
            // Both vertex lists get their first point appended so that the closing edges are
            // tested as well.
            list1.Add(list1[0]);
            List<Point> list2 = new List<Point>(polygon.pointList);
            list2.Add(list2[0]);
            for (int i = 0; i < list1.Count - 1; i++)
            {
                Line line1 = new Line(list1[i], list1[i + 1], Line.LineType.Line);
                Point point1 = list1[i];
                bool status = false;
                for (int j = 0; j < list2.Count - 1; j++)
                {
                    Line line2 = new Line(list2[j], list2[j + 1], Line.LineType.Line);
                    Point ip = new Point();
                    if (line1.CheckCollision(line2, ref ip))
                    {
                        if (collisionInfo.onlyState)
                        {
                            return true;
                        }
                        // In full mode every crossing is recorded, so one point where edges meet
                        // at a vertex can be recorded by several edge pairs.
                        collisionInfo.AddIntersectionPoint(ip);
                    }

                    // Even-odd test for point1: only edges that straddle the horizontal line
                    // y=point1.y count, with one end strictly below and one at or above, so a
                    // vertex on the line is counted once. Each such edge whose crossing lies left
                    // of point1 flips status. Example: square (0,0),(2,0),(2,2),(0,2) and point
                    // (1,1): only edge (0,2)-(0,0) crosses left at x=0, one flip, so the point is
                    // inside.
                    if (line2.a.y < point1.y && line2.b.y >= point1.y || line2.b.y < point1.y && line2.a.y >= point1.y)
                    {
                        if (line2.a.x <= point1.x || line2.b.x <= point1.x)
                        {
                            //  射线法判断 由点的交点穿过该平面交点数为奇数则点在该平面内，为偶数则相反
                            float fenmu = line2.b.y - line2.a.y;
                            if (fenmu != 0)
                            {
                                status ^= (line2.a.x + (point1.y - line2.a.y) / fenmu * (line2.b.x - line2.a.x)) < point1.x;
                            }
                        }
                    }
                }
                if (status)
                {
                    if (collisionInfo.onlyState)
                    {
                        return true;
                    }
                    // Records a vertex of this polygon that lies inside the other one.
                    collisionInfo.AddContainsPoint(point1);
                }
            }
        }
        //  另一个多边形更窄时 它可能整个在该多边形内 由它的顶点判断
        return collisionInfo.inrPointList.Count > 0 || collisionInfo.conPointList.Count > 0 ||
            polygon.rect.w < rect.w && polygon.CheckCollision(this, collisionInfo);
    }

}
