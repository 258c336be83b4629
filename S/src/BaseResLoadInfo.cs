/*
 * Serializable record of resource paths and a string-to-int map, built on SerializeBase, with a
 * fixed save file under Game.persistentDataPath; the byte-array constructor passes stored data to
 * the base.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using S.Serialize;

public class BaseResLoadInfo : SerializeBase
{
	public List<string> resRevetivePathList = new List<string>();
	public Dictionary<string, int> resDic = new Dictionary<string, int>();

    public static readonly string baseResLoadPath = Game.persistentDataPath + "/Save/System/BaseResLoad.data";

	public BaseResLoadInfo()
	{ 
	}

	public BaseResLoadInfo(byte[] bytes) : base(bytes)
	{
	}

    /// <summary>
    /// 添加引用,传入对象
    /// </summary>
    /// <param name="obj"></param>
    public void AddResForObject(UnityEngine.Object obj)
    {

    }
}
