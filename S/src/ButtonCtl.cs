/*
 * Drives one menu button. Each frame it eases its scale toward a pressed, enlarged or resting
 * size, slides its anchored position to the slot given by its index in a ButtonGroupCtl, and fades
 * its image colour toward the group colour for its state. A button counts as active while the
 * pointer hovers over it or while the group's index equals its own. Create takes that index from
 * the group's current count, so the button and the list stay in step. ToDestroy starts a fade that
 * removes the button from its group and destroys it once it is nearly transparent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ButtonCtl : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Only End changes behaviour: it moves the slide target and makes the colour fade toward
    /// endColor. Start and Nomal act the same.
    /// </summary>
    enum Mode
    {
        Start,
        Nomal,
        End
    }

    public delegate void ButtonClickEvent(PointerEventData eventData);

    /// <summary>
    /// Called with the pointer data on a mouse click, but with null when fired through Chose, so
    /// handlers must accept null.
    /// </summary>
    public ButtonClickEvent buttonEvent { get; set; }

    /// <summary>
    /// Components linked in the inspector and read back by position through Get.
    /// </summary>
    [SerializeField]
    public List<MonoBehaviour> bindList = new List<MonoBehaviour>();

    UnityEngine.UI.Image image;
    UnityEngine.UI.Text buttonText;
    RectTransform rectTrs;

    ButtonGroupCtl group;
    Mode mode;
    /// <summary>
    /// The button's slot in the group. Both the slide target and isActive use it, and
    /// ButtonGroupCtl.Remove decrements it for every button after a removed one.
    /// </summary>
    public int index;
    /// <summary>
    /// True while the pointer hovers over the button.
    /// </summary>
    bool light;
    /// <summary>
    /// True while the button is pressed, or during the simulated press in Chose.
    /// </summary>
    bool down;

    public T Get<T>(int index) where T : MonoBehaviour
    {
        // This is a direct cast, so it throws if index is out of range or if the entry is not a T.
        return (T)bindList[index];
    }

    string _name = string.Empty;

    /// <summary>
    /// Hides UnityEngine.Object.name, so setting it through a ButtonCtl reference stores a
    /// language-pack key and does not rename the GameObject. Only a changed value triggers a
    /// lookup.
    /// </summary>
    public string name
    {
        get { return _name; }
        set
        {
            if (_name != value)
            {
                _name = value;
                RenewName();
            }
        }
    }

    /// <summary>
    /// If there is no "Text" child, or the key is missing from the language pack, the label keeps
    /// its current text.
    /// </summary>
    public void RenewName()
    {
        if (buttonText == null) return;
        GameManager.LGPackContentKVInfo _info = null;
        if (GameManager.languagePack.uiInfo.kvInfoDic.TryGetValue(_name, out _info))
            buttonText.text = _info.value;
    }

    float modeTimer;
    /// <summary>
    /// Set for the length of the simulated press in Chose, so repeated calls during it are ignored.
    /// </summary>
    bool lockState;

    public void ToDestroy()
    {
        mode = Mode.End;
    }

    /// <summary>
    /// Hover takes precedence over the group selection. A button with no group is active only while
    /// hovered.
    /// </summary>
    public bool isActive
    {
        get
        {
            if (light) return true;
            if (group == null) return false;
            return group.index == index;
        }
    }

    /// <summary>
    /// A multiplier on deltaTime for all easing; Chose raises it by 5 for a short time. The
    /// attribute keeps inspector values from overriding it.
    /// </summary>
    [NonSerializedAttribute]
    public float speed = 3;
    /// <summary>
    /// When false, localScale is never touched.
    /// </summary>
    public bool scale = true;

    void Awake()
    {
        Transform _text = transform.Find("Text");
        if (_text)
            buttonText = _text.GetComponent<Text>();
        image = GetComponent<UnityEngine.UI.Image>();
        rectTrs = GetComponent<RectTransform>();
    }

    void Update()
    {
        // The easing factor. For example, at 60 fps with speed 3 it is 0.05, and the hover growth
        // multiplies that by 5, so a quarter of the remaining gap closes each frame. LerpUnclamped
        // can overshoot when the factor goes past 1.
        float _delSpeed = Time.deltaTime * speed;
        bool _isActive = isActive;

        if (scale)
        {
            // With the default 0.1, the button shrinks toward 0.9 while pressed and grows toward
            // 1.1 while active.
            float _size = 0.1f;
            if (group != null)
                _size = group.scaleSize;

            if (_isActive)
            {
                if (down)
                {
                    rectTrs.localScale = Vector3.LerpUnclamped(rectTrs.localScale, Vector3.one * (1.0f - _size), _delSpeed * 10);
                }
                else
                {
                    rectTrs.localScale = Vector3.LerpUnclamped(rectTrs.localScale, Vector3.one * (1.0f + _size), _delSpeed * 5);
                }
            }
            else
            {
                rectTrs.localScale = Vector3.LerpUnclamped(rectTrs.localScale, Vector3.one, _delSpeed * 2);
            }
        }

        if (group != null)
        {
            // While ending, the target moves half a slot. For example, vertically with index 2 and
            // size.y 40 the target is y -100 instead of -80. Axis.Other never slides.
            if (mode == Mode.End)
            {
                if (group.axis == ButtonGroupCtl.Axis.Vertical)
                    rectTrs.anchoredPosition = Vector2.LerpUnclamped(rectTrs.anchoredPosition, Vector2.up * (-index - 0.5f) * group.size.y, _delSpeed * 10);
                else if (group.axis == ButtonGroupCtl.Axis.Horizontal)
                    rectTrs.anchoredPosition = Vector2.LerpUnclamped(rectTrs.anchoredPosition, Vector2.right * (index - 0.5f) * group.size.x, _delSpeed * 10);
            }
            else
            {
                if (group.axis == ButtonGroupCtl.Axis.Vertical)
                    rectTrs.anchoredPosition = Vector2.LerpUnclamped(rectTrs.anchoredPosition, Vector2.up * (-index) * group.size.y, _delSpeed * 6);
                else if (group.axis == ButtonGroupCtl.Axis.Horizontal)
                    rectTrs.anchoredPosition = Vector2.LerpUnclamped(rectTrs.anchoredPosition, Vector2.right * (index) * group.size.x, _delSpeed * 6);
            }
        }

        if (group != null)
        {
            // Starting from the current colour moves it only part of the way each frame.
            Color _aimColor = image.color;
            if (mode == Mode.Start || mode == Mode.Nomal)
            {
                if (_isActive)
                {
                    // A hovered button that is not the group's selection uses lightColor. The
                    // selected one uses activeColor.
                    if (light && group.index != index)
                        _aimColor = Color.LerpUnclamped(_aimColor, group.lightColor, _delSpeed * 5);
                    else
                        _aimColor = Color.LerpUnclamped(_aimColor, group.activeColor, _delSpeed * 5);
                }
                else
                {
                    _aimColor = Color.LerpUnclamped(_aimColor, group.nomalColor, _delSpeed * 5);
                }
            }
            else if (mode == Mode.End)
            {
                _aimColor = Color.LerpUnclamped(_aimColor, group.endColor, _delSpeed * 5);
                // With the default endColor alpha of 0, the fade ends here. Removing the button
                // from the group shifts the indices of later buttons before the GameObject is
                // destroyed.
                if (_aimColor.a <= 0.1f)
                {
                    group.Remove(this);
                    Destroy(gameObject);
                }
            }
            image.color = _aimColor;
        }
    }

    /// <summary>
    /// Instantiates the prefab, stores the name key and registers the button with the group. It
    /// places the button half a slot away from its final slot and sets the image to startColor,
    /// which is transparent by default, so Update slides it in and fades it up. Without a group,
    /// the alpha is forced to 1 and the button stays where it was placed.
    /// </summary>
    public static ButtonCtl Create(ButtonCtl.ButtonClickEvent buttonEvent, ButtonGroupCtl group = null, string buttonName = "Button", Transform parent = null, string prefab = "Button")
    {
        ButtonCtl _ctl = Game.Instantiate<ButtonCtl>(Game.UIObj(prefab));

        _ctl.name = buttonName;
        if (parent != null)
            GameHelp.SetAbsParent(_ctl.transform, parent);

        if (group != null)
        {
            _ctl.index = group.Count;

            if (group.axis == ButtonGroupCtl.Axis.Vertical)
            {
                // For example, index 1 with size.y 40 starts at y -20 and eases down to -40.
                _ctl.rectTrs.anchoredPosition = Vector2.up * (-_ctl.index + 0.5f) * group.size.y;
            }
            else if (group.axis == ButtonGroupCtl.Axis.Horizontal)
            {
                _ctl.rectTrs.anchoredPosition = Vector2.right * (_ctl.index + 0.5f) * group.size.x;
            }

            // The index is read before Add, so it equals the button's position in the list.
            group.Add(_ctl);
            _ctl.image.color = group.startColor;
        }
        else
        {
            _ctl.image.color = GameHelp.SetAlpha(_ctl.image.color, 1.0f);
        }

        _ctl.buttonEvent = buttonEvent;
        _ctl.group = group;

        return _ctl;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (buttonEvent != null)
            buttonEvent(eventData);
    }

    /// <summary>
    /// Simulates a press. down stays true for 0.05 s, then the delegate fires with null, and 0.05 s
    /// later the speed boost and lock are undone. The extra speed makes the press-in visible within
    /// that short window.
    /// </summary>
    public void Chose()
    {
        if (lockState) return;
        lockState = true;

        down = true;

        speed += 5;
        GameManager.AddTask(0.05f, new EventInfo(delegate
        {
            down = false;

            if (buttonEvent != null)
                buttonEvent(null);

            GameManager.AddTask(0.05f, new EventInfo(delegate
            {
                speed -= 5;
                lockState = false;
            }), true);
        }), true);

        Game.PlaySound("BtnChose", "wav", 0.2f, 1.0f);
    }

    /// <summary>
    /// Hovering lights the button without changing the group's keyboard selection.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        light = true;
        Game.PlaySound("BtnSwap", "wav", 0.1f, 1.0f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        light = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        down = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        down = false;
    }
}
