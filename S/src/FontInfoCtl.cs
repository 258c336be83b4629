/*
 * Holds an inspector-editable list that pairs string keys with sprites; the component's Start and
 * Update do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class FontInfoCtl : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    [System.Serializable]
    public struct StrSpriteInfo
    {
        public string key;
        public Sprite sprite;

        public StrSpriteInfo(string key, Sprite sprite)
        {
            this.key = key;
            this.sprite = sprite;
        }
    }

    [SerializeField]
    public List<StrSpriteInfo> infoList = new List<StrSpriteInfo>();
}
