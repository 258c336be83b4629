/*
 * Shows a character intro banner. Create instantiates the prefab, fills two text fields from the
 * localised character name and parents the banner to the UI. Once the SerializeAnimationPlayer
 * reports that playback has ended, Update queues an "end" event. That event invokes the caller's
 * endEventInfo and then destroys the banner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharaDebutUICtl : MonoBehaviour
{
    UnityEngine.UI.Image line;
    UnityEngine.UI.Image bgDown;
    UnityEngine.UI.Image bgUp;
    UnityEngine.UI.Text name;
    UnityEngine.UI.Text name2;

    void Awake()
    {
        line = transform.Find("Line").GetComponent<UnityEngine.UI.Image>();
        bgDown = transform.Find("BGDown").GetComponent<UnityEngine.UI.Image>();
        bgUp = transform.Find("BGUp").GetComponent<UnityEngine.UI.Image>();
        name = transform.Find("Name").GetComponent<UnityEngine.UI.Text>();
        name2 = transform.Find("Name2").GetComponent<UnityEngine.UI.Text>();
        aniPlayer = GetComponent<SerializeAnimationPlayer>();
        aniPlayer.timeScale = false;
    }

    public EventInfo endEventInfo { get; set; }

    void Update()
    {
        if (aniPlayer.isEndPlay)
        {
            aniPlayer.AddEvent(new EventInfo(delegate (EventInfo e)
            {
                if (endEventInfo != null) endEventInfo.Invoke();
                Destroy(gameObject);
            }, "end"));
        }
    }

    SerializeAnimationPlayer aniPlayer;

    public static void Create(CharaCtl charaCtl, EventInfo endEventInfo)
    {
        CharaDebutUICtl _ctl = Game.Instantiate<CharaDebutUICtl>(Game.UIObj("CharaDebutUI"));
        var _content = GameManager.languagePack.charaNameInfo.kvInfoDic[charaCtl.info.name];
        // The localised name is split on the middle dot. For example, "A·B" puts "A" in name and
        // "B" in name2. With no separator, both texts keep the prefab's contents.
        string[] split = _content.value.Split('·');
        if (split.Length > 1)
        {
            _ctl.name.text = split[0];
            _ctl.name2.text = split[1];
        }
        _ctl.endEventInfo = endEventInfo;
        GameManager.SetUIParent(_ctl, false);
    }
}
