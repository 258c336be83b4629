/*
 * Holds an ordered list of ButtonCtl, the selected index used for keyboard navigation, and the
 * layout size, axis and colours that each button reads every frame. An index of -1 means nothing
 * in this group is selected. Next and Last wrap within the list, or hand the selection to a linked
 * group by setting that group's index and clearing their own. Each button keeps its own index, and
 * Remove keeps that index equal to the button's list position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonGroupCtl
{
    public enum Axis
    {
        Horizontal,
        Vertical,
        Other
    }

    public List<ButtonCtl> group = new List<ButtonCtl>();

    public Vector2 size;
    /// <summary>
    /// -1 means no selection; Add sets it to 0 when the first button arrives.
    /// </summary>
    public int index = -1;

    /// <summary>
    /// Neighbour groups that receive the selection when navigation runs past either end.
    /// </summary>
    public ButtonGroupCtl nextBind;
    public ButtonGroupCtl lastBind;

    public Axis axis = Axis.Vertical;

    public Color startColor = new Color(1, 1, 1, 0);
    public Color nomalColor = new Color(0.8f, 0.8f, 0.8f, 1);
    public Color endColor = new Color(1, 1, 1, 0);
    public Color activeColor = new Color(1, 1, 1, 1);
    public Color lightColor = new Color(1, 1, 1, 1);
    internal float scaleSize = 0.1f;

    public void Chose()
    {
        // Has no effect when nothing is selected.
        if (index == -1) return;
        group[index].Chose();
        Game.PlaySound("BtnChose", "wav", 0.2f, 1.0f);
    }

    public void RenewLanguage()
    {
        for(int i = 0; i < group.Count; i++)
            group[i].RenewName();
    }

    public void Next()
    {
        if (index == -1) return;

        index++;
        // Example: with 3 buttons at index 2, Next makes it 3. If nextBind has buttons, that group
        // gets index 0 and this one becomes -1; otherwise the index wraps to 0.
        if (index > group.Count - 1)
        {
            if (nextBind != null && nextBind.Count > 0)
            {
                nextBind.index = 0;
                index = -1;
            }
            else
            {
                index = 0;
            }
        }

        Game.PlaySound("BtnSwap", "wav", 0.2f, 1.0f);
    }

    public void Last()
    {
        if (index == -1) return;

        index--;
        // Example: from index 0, Last gives -1. A non-empty lastBind then takes the selection at
        // its last button; otherwise the index wraps to Count - 1.
        if (group.Count > 0 && index < 0)
        {
            if (lastBind != null && lastBind.Count > 0)
            {
                lastBind.index = lastBind.Count - 1;
                index = -1;
            }
            else
            {
                index = group.Count - 1;
            }
        }

        Game.PlaySound("BtnSwap", "wav", 0.2f, 1.0f);
    }

    public int Count
    {
        get
        {
            return group.Count;
        }
    }

    public void Add(ButtonCtl buttonCtl)
    {
        if (index == -1) index = 0;
        group.Add(buttonCtl);
    }

    /// <summary>
    /// Later buttons shift down by one. The selection is not moved, except that it falls back to the
    /// new last button when it was on the removed last one, and is cleared when the list becomes empty.
    /// </summary>
    public void Remove(int index)
    {
        group.RemoveAt(index);

        for (int i = index; i < group.Count; i++)
            group[i].index--;

        if (this.index > group.Count - 1)
            this.index = group.Count - 1;
    }

    public void Remove(ButtonCtl buttonCtl)
    {
        Remove(buttonCtl.index);
    }

    /// <summary>
    /// With fast, buttons are destroyed at once and the list is cleared. Otherwise each button
    /// fades out and removes itself through Remove.
    /// </summary>
    public void ClearAndDestroy(bool fast = false)
    {
        for (int i = 0; i < group.Count; i++)
        {
            if (fast)
            {
                MonoBehaviour.Destroy(group[i].gameObject);
            }
            else
            {
                group[i].ToDestroy();
            }
        }

        if (fast)
            group.Clear();

        index = -1;
    }
}
