/*
 * Snapshot classes for Unity UI components. Most take a component in a constructor and copy chosen
 * settings into fields, and ReadValue writes those fields back onto a component of the same kind.
 * Asset fields such as sprites, fonts, materials and cameras hold references, so a snapshot points
 * at the same objects as its source rather than copies. Each class also has a parameterless
 * constructor and one taking a byte list, which goes to SerializeBase or, for buttons, to
 * GetValue. GraphicRaycaster's blocking mask is read and written by reflection on a non-public
 * field.
 */
using S.Serialize;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace S.Serialize
{
    /// <summary>
    /// 可序列化UIImage
    /// </summary>
    public class SerializeUIImageInfo : SerializeBase
    {
        public Sprite sprite;          /* 使用精灵图。 */
        public Material material;         /* 只读。返回应用于GUI的该元素的可渲染对象的材质。 */
        public Color color;                /* 颜色或色调应用于图形的顶点。 */
        public Image.FillMethod fillMethod;    /* 使用 Filled Image Type 如何。 */
        public Image.Type type;            /* 使用图片什么类型的映像。 */
        public bool raycastTarget;         /* 图形过滤器，光线投射目标。 */
        public bool preserveAspect;       /* 使用 Filled Image Type 。启用它来保留原始内容的宽高比。 */
        public bool fillCenter;            /* 使用 Filled Image Type 。将填充图片的中心。 */
        public bool fillClockwise;       /* 使用 Filled Image Type 。方向是否顺时针填充或逆时针方向。 */
        public int fillOrigin;           /* 使用 Filled Image Type 。填充哪一方开始。 */
        public float fillAmount;      /* 使用 Filled Image Type 。填充在这个选定方法量。 */

        /// <summary>
        /// Leaves every field at its default, for example color as transparent black and sprite as
        /// null, so ReadValue on an unfilled instance clears those settings on the target.
        /// </summary>
        public SerializeUIImageInfo()
        {

        }

        /// <summary>
        /// Every property is read from image without a null check, so the image must exist.
        /// </summary>
        public SerializeUIImageInfo(Image image)
        {
            sprite = image.sprite;
            // Graphic.material returns a default UI material when none is assigned, so the
            // snapshot can hold that default and ReadValue then assigns it explicitly.
            material = image.material;
            color = image.color;
            fillMethod = image.fillMethod;
            type = image.type;

            raycastTarget = image.raycastTarget;
            preserveAspect = image.preserveAspect;
            fillCenter = image.fillCenter;
            fillClockwise = image.fillClockwise;

            fillOrigin = image.fillOrigin;
            fillAmount = image.fillAmount;
        }

        public SerializeUIImageInfo(List<byte> byteList) : base(byteList)
        {
        }

        /// <summary>
        /// 读值
        /// </summary>
        /// <param name="image"></param>
        public void ReadValue(Image image)
        {
            image.sprite = sprite;
            image.material = material;
            image.color = color;
            image.type = type;
            image.raycastTarget = raycastTarget;
            image.preserveAspect = preserveAspect;
            // Fill settings are written even when type is not Filled; the Image keeps them, and
            // they take effect if the type is later set to Filled.
            image.fillMethod = fillMethod;
            image.fillCenter = fillCenter;
            image.fillClockwise = fillClockwise;
            image.fillOrigin = fillOrigin;
            image.fillAmount = fillAmount;
        }
    }
    public class SerializeUICanvasRendererInfo : SerializeBase
    {
        public SerializeUICanvasRendererInfo()
        {
        }

        public SerializeUICanvasRendererInfo(List<byte> byteList) : base(byteList)
        {
        }

        public SerializeUICanvasRendererInfo(CanvasRenderer render)
        {
        }


        public void ReadValue(CanvasRenderer render)
        {
        }
    }
    /// <summary>
    /// 可绘画除UI
    /// </summary>
    public class SerializeUICanvasInfo : SerializeBase
    {
        public RenderMode renderMode;       /* 使用画布模式，这个画布内的屏幕空间是屏幕坐标点。 */
        public bool pixelPerfect;           /* 你是否希望提出的任何元件实际的地方，像素出现在抗锯齿的时候这将被设置为0，因为没有充足的有效抗锯齿。 实际的屏幕像素使用的像素的完美特征，精灵的大小应完全匹配，这个画布上的设置pixelPerfect,需要到1:1的比例。 */
        public Camera worldCamera;          /* 世界相机用于屏幕空间 */
        public int sortingLayerID;        /* 返回排序图​​层ID */
        public int sortingOrder;          /* 返回排序层中的画布。 ( <0将在下面的其他图形来处理，和> = 0将在其之上的图形处理。 这是有用的叠加画布。 */
        public float planeDistance;       /* 设置渲染摄像头平面距离 */
        public bool overrideSorting;       /* 你是否希望覆盖由这个画布和上面一个画布继承的父母排序。 */

        public SerializeUICanvasInfo()
        {
        }

        public SerializeUICanvasInfo(List<byte> byteList) : base(byteList)
        {
        }
        /// <summary>
        /// worldCamera is kept as a reference to the same Camera object, not as a copy of its
        /// settings.
        /// </summary>
        public SerializeUICanvasInfo(Canvas canvas)
        {
            renderMode = canvas.renderMode;
            pixelPerfect = canvas.pixelPerfect;
            worldCamera = canvas.worldCamera;
            overrideSorting = canvas.overrideSorting;

            sortingLayerID = canvas.sortingLayerID;
            sortingOrder = canvas.sortingOrder;
            planeDistance = canvas.planeDistance;
        }

        public void ReadValue(Canvas canvas)
        {
            // worldCamera and planeDistance are written whatever renderMode is; Unity uses them
            // only in the modes that render through a camera.
            canvas.renderMode = renderMode;
            canvas.pixelPerfect = pixelPerfect;
            canvas.worldCamera = worldCamera;
            canvas.overrideSorting = overrideSorting;

            canvas.sortingLayerID = sortingLayerID;
            // Sorting layer and order are restored as raw numbers, so the ID must name a sorting
            // layer that exists where ReadValue runs.
            canvas.sortingOrder = sortingOrder;
            canvas.planeDistance = planeDistance;
        }
    }
    /// <summary>
    /// 可序列化UIMask
    /// </summary>
    public class SerializeUIMaskInfo : SerializeBase
    {
        private bool showMaskGraphic;      /* 显示遮罩图形，如果开启了遮罩图形。 应该在inspector中设置。 */
        public SerializeUIMaskInfo()
        {

        }

        public SerializeUIMaskInfo(List<byte> byteList) : base(byteList)
        {
        }

        public SerializeUIMaskInfo(Mask mask)
        {
            // Only showMaskGraphic is captured; the Mask's other state on the target is left as it
            // is.
            showMaskGraphic = mask.showMaskGraphic;
        }

        /// <summary>
        /// 读值
        /// </summary>
        /// <param name="mask"></param>
        public void ReadValue(Mask mask)
        {
            mask.showMaskGraphic = showMaskGraphic;
        }
    }


    /// <summary>
    /// 可序列RaycastUI
    /// </summary>
    public class SerializeGraphicRaycasterInfo : SerializeBase
    {
        public GraphicRaycaster.BlockingObjects blockingObjects;      /* 射线投射另一个2D可能会碰到其他组件和 3D 在前面产生的对象阻挡GraphicRaycaster正在使用这个属性来确定哪些对象是最接近的在一些射线投射的方式。 */
        public bool ignoreReversedGraphics;        /* 是否忽略反向图形应该GraphicRaycaster认为图形不再面是否该参赛。 */
        public LayerMask mask;                 /* 阻止GraphicRaycaster遮罩。 */
        public SerializeGraphicRaycasterInfo()
        {
        }

        public SerializeGraphicRaycasterInfo(List<byte> byteList) : base(byteList)
        {
        }
        public SerializeGraphicRaycasterInfo(GraphicRaycaster raycaster)
        {
            ignoreReversedGraphics = raycaster.ignoreReversedGraphics;
            blockingObjects = raycaster.blockingObjects;
            // The blocking mask is read by reflection from the non-public instance field
            // m_BlockingMask, looked up on the raycaster's runtime type, then unboxed to
            // LayerMask.
            mask = (LayerMask)raycaster.GetType().GetField("m_BlockingMask", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(raycaster);
        }

        /// <summary>
        /// 读值
        /// </summary>
        /// <param name="raycaster"></param>
        public void ReadValue(GraphicRaycaster raycaster)
        {
            raycaster.ignoreReversedGraphics = ignoreReversedGraphics;
            raycaster.blockingObjects = blockingObjects;
            // The mask goes back through the same non-public field, matching the constructor's
            // read.
            raycaster.GetType().GetField("m_BlockingMask", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(raycaster, mask);
        }
    }
    /// <summary>
    /// 可序列化UText
    /// </summary>
    public class SerializeUITextInfo : SerializeBase
    {
        public bool alignByGeometry;       /* 文本是否应该缩放与他的几何对齐吗 */
        public TextAnchor alignment;              /* 对齐方式的文本（左/右/中心上/中心/中心底，居中）。 */
        public Font font;                /* 文本使用的字体。 当字体资料是缩小像素化或低质量的字体是建议的选择。 （默认字体建议操作系统默认渲染的文本。） */
        public int fontSize;            /* 文本字体大小。 */
        public FontStyle fontStyle;          /* 应用于字体样式（正常，粗体，斜体，粗斜体）。 */
        public HorizontalWrapMode horizontalOverflow;  /* 水平溢出方式 - 文本内容进一步重叠区域。 */
        public float lineSpacing;       /* 行间距百分比。 */
        public bool resizeTextForBestFit;  /* 是否应该文本激活的矩形的大小调整最饱？ */
        public int resizeTextMaxSize;    /* 该文本的字体大小最大可能的如果调整去适应的Rect是使用。 */
        public int resizeTextMinSize;    /* 该文本的字体大小最小可能的如果调整以适应Rect使用的。 */
        public bool supportRichText;       /* 设置为true允许该文本包含带HTML标记的格式化RTF标记还是显示他们的文本原样？ 如果您需要显示什么类似于本地代码的文本。 */
        public string text;                   /* 字符串显示文本。 */
        public VerticalWrapMode verticalOverflow;    /* 垂直溢出方式 - 文本将继续编写范围之外？ */
        public bool raycastTarget;         /* 图形过滤器，光线投射目标。 */
        public Color color;                /* 颜色或色调应用于图形的顶点。 */
        public Material material;         /* 只读。返回应用于GUI的该元素的可渲染对象的材质。 */
        public SerializeUITextInfo()
        {
        }

        public SerializeUITextInfo(List<byte> byteList) : base(byteList)
        {
        }
        public SerializeUITextInfo(Text text)
        {
            alignment = text.alignment;
            font = text.font;
            fontSize = text.fontSize;
            fontStyle = text.fontStyle;
            horizontalOverflow = text.horizontalOverflow;
            lineSpacing = text.lineSpacing;
            resizeTextForBestFit = text.resizeTextForBestFit;
            resizeTextMaxSize = text.resizeTextMaxSize;
            resizeTextMinSize = text.resizeTextMinSize;
            supportRichText = text.supportRichText;
            this.text = text.text;
            verticalOverflow = text.verticalOverflow;

            raycastTarget = text.raycastTarget;
            color = text.color;
            material = text.material;
        }
        /// <summary>
        /// 读值
        /// </summary>
        /// <param name="text"></param>
        public void ReadValue(Text text)
        {
            text.alignment = alignment;
            text.font = font;
            text.fontSize = fontSize;
            text.fontStyle = fontStyle;
            text.horizontalOverflow = horizontalOverflow;
            text.lineSpacing = lineSpacing;
            // Best fit uses resizeTextMinSize and resizeTextMaxSize as its bounds; when it is off,
            // fontSize is used as set.
            text.resizeTextForBestFit = resizeTextForBestFit;
            text.resizeTextMaxSize = resizeTextMaxSize;
            text.resizeTextMinSize = resizeTextMinSize;
            text.supportRichText = supportRichText;
            // The captured string replaces the target's text, and any rich-text tags in it are
            // parsed only if supportRichText, set just before, is true.
            text.text = this.text;
            text.verticalOverflow = verticalOverflow;

            text.raycastTarget = raycastTarget;
            text.color = color;
            text.material = material;
        }
    }


    /// <summary>
    /// 可序列化按钮
    /// </summary>
    public class SerializeUIButtonInfo : SerializeBase
    {
        public bool interactable;                                                  /* 是否应该在此元素使用。 */
        /// <summary>
        /// transition and navigationMode hold enum values as ints; ReadValue casts them back to
        /// Selectable.Transition and Navigation.Mode.
        /// </summary>
        public int transition;                                                     /* 过渡类型使用。 */
        public int navigationMode;                                                 /* 导航模式。 */
        /// <summary>
        /// colors, spriteState and animationTriggers are nested snapshot objects built from the
        /// button's matching values.
        /// </summary>
        public SerializeColorBlockInfo colors;                                  /* 在切换过程中颜色使用。 */
        public SerializeSpriteStateInfo spriteState;                        /* 切换时的SPRITE用于切换到声名时status. */
        public SerializeAnimationTriggersInfo animationTriggers;     /* 触发器使用的动画是。 */

        public SerializeUIButtonInfo()
        {
        }

        public SerializeUIButtonInfo(Button button)
        {
            interactable = button.interactable;
            transition = (int)button.transition;
            colors = new SerializeColorBlockInfo(button.colors);
            spriteState = new SerializeSpriteStateInfo(button.spriteState);
            navigationMode = (int)button.navigation.mode;
            animationTriggers = new SerializeAnimationTriggersInfo(button.animationTriggers);
        }

        /// <summary>
        /// The byte list goes to GetValue rather than to the SerializeBase byte-list constructor.
        /// </summary>
        public SerializeUIButtonInfo(List<byte> byteList)
        {
            GetValue(byteList);
        }

        public void ReadValue(Button button)
        {
            button.interactable = interactable;
            button.transition = (Selectable.Transition)transition;
            colors.ReadValue(button);
            // SpriteState is a struct and the property returns a copy, so the result of
            // spriteState.ReadValue has to be assigned back for the button to change.
            button.spriteState = spriteState.ReadValue(button.spriteState);
            // A fresh Navigation replaces the button's whole navigation, so only the mode is
            // restored and any explicit neighbour targets on the button are cleared to null.
            Navigation nav = new Navigation();
            nav.mode = (Navigation.Mode)navigationMode;
            button.navigation = nav;
            animationTriggers.ReadValue(button.animationTriggers);
        }
    }
}
