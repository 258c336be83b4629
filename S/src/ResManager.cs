/*
 * Static loaders that build a resource path, request the object by type name from
 * SerializeHelp.GetResObject, and log the path when nothing comes back. Each typed helper puts its
 * name under a folder in LocalResources and appends an extension. GameManager.resTestMode decides
 * the texture extension, whether GetSprite loads anything at all, and whether prefab info is
 * applied after instantiation.
 */
using UnityEngine;
using S.Serialize;

/// <summary>
/// 资源管理器
/// </summary>
public class ResManager
{

    /// <summary>
    /// 获得普通资源
    /// </summary>
    /// <typeparam name="T">类型,必须继承Object</typeparam>
    /// <param name="fileAllPath">路径</param>
    /// <returns>文件</returns>
    public static T GetRes<T>(string fileAllPath) where T : UnityEngine.Object
    {
        var type = typeof(T);
        // The as cast yields null both when nothing is found and when the object has another type;
        // both cases log and return null.
        T temp = SerializeHelp.GetResObject(fileAllPath, type.FullName) as T;
        if (temp == null)
        {
            Debug.Log("找不到文件:" + fileAllPath);
        }
        return temp;
    }

    /// <summary>
    /// 获得图片
    /// </summary>
    /// <param name="filePath">路径</param>
    /// <returns>图片</returns>
    public static Sprite GetSprite(string filePath)
    {
        Sprite sprite = null;
        // With resTestMode off, null is returned without any load or log.
        if (!GameManager.resTestMode)
        {
            return sprite;
        }
        // E.g. "a/b" becomes "LocalResources/Sprite/a/b.spt".
        filePath = "LocalResources/Sprite/" + filePath + ".spt";
        sprite = SerializeHelp.GetResObject(filePath, typeof(Sprite).FullName) as Sprite;
        return sprite;
    }

    /// <summary>
    /// 获得图像
    /// </summary>
    /// <param name="filePath">路径</param>
    /// <returns>图像</returns>
    public static Texture2D GetTexture(string filePath)
    {
        // Same folder in both modes; only the extension, .tex or .png, depends on resTestMode.
        if (GameManager.resTestMode)
        {
            filePath = "LocalResources/Sprite/" + filePath + ".tex";
        }
        else
        {
            filePath = "LocalResources/Sprite/" + filePath + ".png";
        }

        var tex = SerializeHelp.GetResObject(filePath, typeof(Texture2D).FullName) as Texture2D;
        if (tex == null)
            Debug.Log("找不到文件:" + filePath);

        return tex;
    }

    /// <summary>
    /// 获得材质
    /// </summary>
    /// <param name="filePath">路径</param>
    /// <returns>材质</returns>
    public static Material GetMaterial(string filePath)
    {
        filePath = "LocalResources/Material/" + filePath + ".mat";
        Material mat = SerializeHelp.GetResObject(filePath, typeof(Material).FullName) as Material;
        if (mat == null)
            Debug.Log("找不到文件:" + filePath);

        return mat;
    }

    /// <summary>
    /// 获得网格
    /// </summary>
    /// <param name="filePath">路径</param>
    /// <returns>网格</returns>
    public static Mesh GetMesh(string filePath)
    {
        filePath = "LocalResources/Fbx/" + filePath + ".fbx";
        var mesh = SerializeHelp.GetResObject(filePath, typeof(Mesh).FullName) as Mesh;
        if (mesh == null)
            Debug.Log("找不到文件:" + filePath);

        return mesh;
    }

    /// <summary>
    /// 获得音频文件
    /// </summary>
    /// <param name="filePath">路径</param>
    /// <returns>音频文件</returns>
    public static AudioClip GetAudio(string filePath, string suffix = "wav")
    {
        // suffix is given without the dot; the default gives a ".wav" path.
        filePath = "LocalResources/Audio/" + filePath + "." + suffix;
        AudioClip audio = SerializeHelp.GetResObject(filePath, typeof(AudioClip).FullName) as AudioClip;
        if (audio == null)
            Debug.Log("找不到文件:" + filePath);
        return audio;
    }

    /// <summary>
    /// 获得预制体
    /// </summary>
    /// <param name="filePath">路径</param>
    /// <returns>预制体</returns>
    public static GameObject GetGameObject(string filePath)
    {
        GameObject go = null;
        filePath = "LocalResources/Prefab/" + filePath + ".prefab";
        go = SerializeHelp.GetResObject(filePath, typeof(GameObject).FullName) as GameObject;

        if (go != null)
        {
            // Callers get a new instance, not the loaded asset, so each call creates another copy
            // in the scene.
            go = Object.Instantiate(go);
            if (GameManager.resTestMode)
            {
                // The info entry is looked up with the full prefab path plus ".info" and applied
                // to the new instance.
                SerializeHelp.prefabInfoDic[filePath + ".info"].ReadPrefabResInfo(go);
            }
        }
        if (go == null)
            Debug.Log("找不到文件:" + filePath);

        return go;
    }
}
