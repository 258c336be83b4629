/*
 * Strips asset references out of a prefab's components into an ordered list of relative paths and
 * later restores them in that order. The write pass walks every component, appends a
 * PrefabValueInfo to infoList for each resource-typed field or property, nulls that reference, and
 * stores each resource list's length in resKeyTempList. The read pass resets both cursors, repeats
 * the walk and consumes entries through GetNextKeyResInfoObject and GetNextTempObject. Entries are
 * matched to members only by position, so both walks must visit members in the same order or every
 * later entry lands on the wrong member.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using UnityEngine;
using S.Serialize;
using UnityEngine.UI;

/// <summary>
/// 预制件的引用资源信息
/// </summary>
public class PrefabResInfo : SerializeBase
{
    public struct PrefabKeyInfo
    {
        /// <summary>
        /// 存储key
        /// </summary>
        public string trsPath;
        
        /// <summary>
        /// key值
        /// </summary>
        public int comID;

        public PrefabKeyInfo(string trsPath, int comID)
        {
            this.trsPath = trsPath;
            this.comID = comID;
        }
    }

    /// <summary>
    /// One recorded reference, holding the asset's relative path and type; an empty resPath reads
    /// back as null.
    /// </summary>
    public class PrefabValueInfo
    {
        /// <summary>
        /// 存储的资源路径
        /// </summary>
        public string resPath;

        /// <summary>
        /// 存储的资源类型
        /// </summary>
        public Type type;

        public PrefabValueInfo()
        {
        }

        public PrefabValueInfo(System.Object obj, Type type)
        {
            //存取类型
            this.type = type;

            //存取路径   
            UnityEngine.Object resObj = obj as UnityEngine.Object;

            // Unity's overloaded == also treats destroyed objects as null, so null or destroyed
            // references take this branch and end with an empty path unless the declared type is
            // SerializeAnimationClipInfo.
            if (resObj == null)
            {
                if (type == typeof(SerializeAnimationClipInfo))
                {
                    SerializeAnimationClipInfo animationClip = obj as SerializeAnimationClipInfo;
                    // For SerializeAnimationClipInfo the path of its clipBind clip is stored
                    // instead.
                    resObj = animationClip.clipBind;
                    resPath = SerializeHelp.GetResObjectRelativePath(resObj);
                }
                else
                {
                    resPath = string.Empty;
                }
            }
            else
            {
                resPath = SerializeHelp.GetResObjectRelativePath(resObj);

                // Built-in Unity resources have no project path, so the asset's name is stored in
                // its place.
                if (resPath == "y/unity default resources" || resPath.Contains("/unity_builtin_extra"))
                {
                    resPath = resObj.name;
                }

                if (resPath != string.Empty)
                {               
                    // The recorded type becomes the runtime type, so a Texture member holding a
                    // Texture2D records Texture2D, and the read pass logs a type mismatch for it
                    // while still looking it up.
                    this.type = type = obj.GetType();

                    if (type == typeof(Sprite))
                    {
                        var sprite = obj as Sprite;
                    }
                    else if (type == typeof(Texture2D) || type == typeof(Texture))
                    {
                        // Texture paths get their suffix replaced with "tex" before they are
                        // stored.
                        resPath = GameHelp.ReplaceSuffixName(resPath, "tex");
                    }
                }
            }
        }
    }

    /// <summary>
    /// 关键key,组装时进行读取,以后递增读取
    /// </summary>
    int index;
    /// <summary>
    /// Cursor into resKeyTempList for the read pass, as index is into infoList; ReadPrefabResInfo
    /// is the only place that resets either one.
    /// </summary>
    int tempIndex;

    /// <summary>
    /// 路径使用的临时静态对象
    /// </summary>
    public List<object> resKeyTempList = new List<object>();

    /// <summary>
    /// 路径列表
    /// </summary>
    public List<PrefabValueInfo> infoList = new List<PrefabValueInfo>();

    public PrefabResInfo()
    { 
    }
        
    public PrefabResInfo(byte[] bytes) : base(bytes)
    {
    }

    /// <summary>
    /// The write side stores each resource collection's length here, boxed as int.
    /// </summary>
    public void AddTempObject(System.Object obj)
    {
        resKeyTempList.Add(obj);
    }
    
    public T GetNextTempObject<T>()
    {
        // Unboxes the next stored object as T, so list lengths must be read as int; reading past
        // the end throws.
        var obj = resKeyTempList[tempIndex];
        tempIndex++;
        return (T)obj;
    }

    /// <summary>
    /// 编辑设置新信息
    /// </summary>
    /// <param name="go"></param>
    public void WritePrefabResInfo(GameObject go)
    {
        // Does not clear infoList or resKeyTempList, so a second call appends after the first
        // prefab's entries.
        ChosePrefabResInfo(go, true);
    }

    /// <summary>
    /// 编辑读取信息
    /// </summary>
    /// <param name="go"></param>
    public void ReadPrefabResInfo(GameObject go)
    {
        // Reset the cursors so the walk reads entries from the first one.
        index = 0;
        tempIndex = 0;
        ChosePrefabResInfo(go, false);
    }

    /// <summary>
    /// 获取下一个key
    /// </summary>
    /// <returns></returns>
    public T GetNextKeyResInfoObject<T>() where T : UnityEngine.Object
    {
        // This overload has no end-of-list check, so reading past the last entry throws
        // ArgumentOutOfRangeException.
        var valueInfo = infoList[index];

        if (valueInfo.type != typeof(T))
        {
            // A type mismatch is only logged; the entry is still consumed and cast to T.
            Msg.Log("分配类型不同:\n" + valueInfo.type.ToString() + "/" + typeof(T).ToString());
        }

        // The cursor advances before the empty-path check, so null references still use up their
        // slot and keep later entries aligned.
        index++;

        if (valueInfo.resPath == string.Empty)
        {
            return null;
        }
        
        // The asset is looked up by path and T's full name; the as T cast yields null if the
        // result is not a T.
        return SerializeHelp.GetResObject(valueInfo.resPath, typeof(T).FullName) as T;
    }

    /// <summary>
    /// 获取下一个key
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public System.Object GetNextKeyResInfoObject(Type type)
    {
        // Past the end it logs and returns null without advancing the cursor.
        if (index > infoList.Count - 1)
        {
            Msg.Log("ResInfoObject 超出下标!\nindex : " + index + "/" + (infoList.Count - 1) + "\n" + infoList[infoList.Count - 1].type + "\n");
            return null;
        }

        var valueInfo = infoList[index];

        if (valueInfo.type != type)
        {
            Msg.Log("分配类型不同:\n" + valueInfo.type.ToString() + "/" + type.ToString());
        }

        index++;

        if (valueInfo.resPath == string.Empty)
        {
            return null;
        }

        // Same lookup as the generic overload, by path and the requested type's full name.
        return SerializeHelp.GetResObject(valueInfo.resPath, type.FullName);
    }

    /// <summary>
    /// 获取Prefab引用资源信息
    /// </summary>
    /// <param name="go"></param>
    public void ChosePrefabResInfo(GameObject go, bool writeState)
    {
        // The component order returned here fixes the entry order, so the prefab must have the
        // same components on both passes.
        var comList = GameHelp.GetAllComponentList(go.transform);

        for (int i = 0; i < comList.Count; i++)
        {
            var com = comList[i];

            if (com != null)
            {
                var type = com.GetType();

                if (type == typeof(Animator))
                {
                    // Animators are destroyed on both passes, so they never produce entries.
                    UnityEngine.Object.DestroyImmediate(com);
                }
                else if (SerializeHelp.HasRootType(type, typeof(UnityEngine.EventSystems.UIBehaviour)))
                {
                    // UIBehaviour is checked before MonoBehaviour because UI components derive
                    // from MonoBehaviour and would otherwise have their fields walked instead of
                    // the property whitelist.
                    ChoseComponetPropertyInfo(writeState, com, type);
                }                
                else if (SerializeHelp.HasRootType(type, typeof(MonoBehaviour)))
                {
                    // Other scripts have their public fields walked recursively.
                    GetFieldInfo(writeState, type, com);
                }
                else
                {
                    // The remaining built-in components go through the property whitelist; types
                    // with no whitelist entry record nothing.
                    ChoseComponetPropertyInfo(writeState, com, type);
                }
            }
        }
    }

    /// <summary>
    /// 根据属性类型,进行分类解析
    /// </summary>
    /// <param name="writeState">是否是写入</param>
    /// <param name="com"></param>
    /// <param name="type"></param>
    public void ChoseComponetPropertyInfo(bool writeState, Component com
                            , Type type)
    {
        // The list is passed on even when empty, and an empty non-null list makes GetPropertyInfo
        // visit no properties rather than all of them.
        List<PropertyInfo> proInfoLst = new List<PropertyInfo>();

        if (type == typeof(SpriteRenderer))
        {
            proInfoLst.Add(type.GetProperty("sharedMaterial"));
            proInfoLst.Add(type.GetProperty("sprite"));
        }
        else if (type == typeof(Image))
        {
            proInfoLst.Add(type.GetProperty("material"));
            proInfoLst.Add(type.GetProperty("sprite"));
        }
        else if (type == typeof(Text))
        {
            proInfoLst.Add(type.GetProperty("material"));
            proInfoLst.Add(type.GetProperty("font"));
        }
        else if (type == typeof(MeshFilter))
        {
            // The write pass reads and clears sharedMesh, while the read pass assigns through
            // mesh.
            if (writeState)
            {
                proInfoLst.Add(type.GetProperty("sharedMesh"));
            }
            else
            {
                proInfoLst.Add(type.GetProperty("mesh"));
            }
        }
        else if (type == typeof(ParticleRenderer))
        {
            proInfoLst.Add(type.GetProperty("sharedMaterial"));
        }
        else if (SerializeHelp.HasRootType(type, typeof(Renderer)))
        {
            // Any other Renderer records sharedMaterials and then sharedMaterial, in that order on
            // both passes.
            proInfoLst.Add(type.GetProperty("sharedMaterials"));
            proInfoLst.Add(type.GetProperty("sharedMaterial"));
        }
        
        GetPropertyInfo(writeState, type, com, proInfoLst);
    }

    /// <summary>
    /// 是否是引用资源类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsResType(Type type)
    {
        // Matching is by exact type, so subclasses of these types, such as RenderTexture, are not
        // treated as resources.
        return type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D) ||
               type == typeof(Material) || type == typeof(Font) || type == typeof(FontData) ||
               type == typeof(TextAsset) || type == typeof(AnimationClip) || type == typeof(SerializeAnimationClipInfo) ||
               type == typeof(AudioClip);
    }

    /// <summary>
    /// 根据字段类型，解析字段列表
    /// </summary>
    /// <param name="type"></param>
    /// <param name="obj"></param>
    private void GetFieldInfo(bool writeState, Type type, System.Object obj)
    {
        // Null nested objects or types are skipped and record nothing.
        if (type == null || obj == null)
        { 
            return;
        }

        // Only public instance fields declared on this exact type are visited; inherited fields
        // are not.
        var fInfoList = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        
        foreach (var fInfo in fInfoList)
        {
            Type fType = fInfo.FieldType;
            System.Object fieldObj = fInfo.GetValue(obj);

            if (IsResType(fType))
			{   
                if (writeState)
                {
                    AddKeyInfo(new PrefabValueInfo(fieldObj, fType));
                    // Clearing the field after recording leaves the prefab without the reference;
                    // the read pass puts the loaded asset back.
                    fInfo.SetValue(obj, null);
                }
                else
                {
                    fInfo.SetValue(obj, GetNextKeyResInfoObject(fType));
                }
			}
            else if (!fType.IsValueType && fType != typeof(string) && fType.IsSerializable && !fType.IsInterface)
            {
                if ((fType.IsGenericType && fType.Name == "List`1") || fType.IsArray)
                {
                    Type eType = fType.IsGenericType ? fType.GetGenericArguments()[0] : fType.GetElementType();
                    var eList = (System.Collections.IList)fieldObj;

                    bool isEType = IsResType(eType);

                    if (isEType)
                    {
                        if (writeState)
                        {
                            // Only collections of resource types store a length; collections of
                            // other objects are walked in place, so on read their length is
                            // whatever the prefab holds.
                            AddTempObject(eList.Count);
                        }
                        else
                        {
                            // Worked example: a List<Sprite> of 3 recorded 3 here plus 3 entries;
                            // the read pass builds a new list of 3 placeholder items, the loop
                            // below replaces each with the loaded sprite, and the new list is
                            // assigned back.
                            int numTemp = GetNextTempObject<int>();

                            if (fType.IsGenericType)
                            {
                                eList = (System.Collections.IList)SerializeHelp.CreateGeneric(typeof(List<>), eType);

                                for (int j = 0; j < numTemp; j++)
                                {
                                    eList.Add(SerializeHelp.CreateInstanceObject(eType));
                                }
                            }
                            else
                            {
                                // Arrays are created at the stored length with empty slots, which
                                // the loop below fills.
                                eList = System.Array.CreateInstance(eType, numTemp);
                            }
                        }
                    }

                    for (int i = 0; i < eList.Count; i++)
                    {
                        var item = eList[i];

                        if (isEType)
                        {
                            if (writeState)
                            {
                                AddKeyInfo(new PrefabValueInfo(item, eType));
                                // On write the existing collection is changed in place, so its
                                // items are cleared and no reassignment is needed.
                                eList[i] = null;
                            }
                            else
                            {
                                eList[i] = GetNextKeyResInfoObject(eType);
                            }
                        }
                        else
                        {
                            // Non-resource elements are walked using the declared element type,
                            // not each item's runtime type.
                            GetFieldInfo(writeState, eType, item);
                        }
                    }

                    if (!writeState)
                    {
                        fInfo.SetValue(obj, eList);
                    }
                }
                else
                {
                    // Nested objects are walked with the field's declared type.
                    GetFieldInfo(writeState, fInfo.FieldType, fieldObj);
                }
            }
        }
    }

    /// <summary>
    /// 根据属性进行解析
    /// </summary>
    /// <param name="type"></param>
    /// <param name="obj"></param>
    private void GetPropertyInfo(bool writeState, Type type, System.Object com
                                , List<PropertyInfo> propertyList = null)
    {
        PropertyInfo[] pInfoList = null;
        
        // A null list means every public property of the type, as used for nested objects and
        // elements; components pass their whitelist instead.
        if (propertyList == null)
        {
            pInfoList = type.GetProperties();
        }
        else
        {
            pInfoList = propertyList.ToArray();
        }

        foreach (var pInfo in pInfoList)
        {
            Type pType = pInfo.PropertyType;
            var setMed = pInfo.GetSetMethod();
            var getMed = pInfo.GetGetMethod();
            
            // Only properties with both a public getter and a public setter take part.
            if (getMed != null && setMed != null)
            {
                // Indexers take parameters and are skipped.
                if (getMed.GetParameters().Length == 0)
                {
                    if (IsResType(pType))
                    { 
                        if (writeState)
                        {
                            var obj = getMed.Invoke(com, null);
                            AddKeyInfo(new PrefabValueInfo(obj, pType));
                            pInfo.SetValue(com, null, null);
                        }
                        else
                        {
                            pInfo.SetValue(com, GetNextKeyResInfoObject(pType), null);
                        }
                    }
                    else if (!pType.IsValueType && pType != typeof(string) && pType.IsSerializable && !pType.IsInterface)
                    {
                        var obj = getMed.Invoke(com, null);

                        if ((pType.IsGenericType && pType.Name == "List`1") || pType.IsArray)
                        {
                            Type eType = pType.IsGenericType ? pType.GetGenericArguments()[0] : pType.GetElementType();
                            var eList = (System.Collections.IList)obj;

                            int numTemp = eList.Count;
                            bool isEType = IsResType(eType);

                            if (isEType)
                            {
                                if (writeState)
                                {
                                    AddTempObject(eList.Count);
                                }
                                else
                                {
                                    numTemp = GetNextTempObject<int>();

                                    if (pType.IsGenericType)
                                    {
                                        eList = (System.Collections.IList)SerializeHelp.CreateGeneric(typeof(List<>), eType);

                                        for (int j = 0; j < numTemp; j++)
                                        {
                                            eList.Add(SerializeHelp.CreateInstanceObject(eType));
                                        }
                                    }
                                    else
                                    {
                                        eList = System.Array.CreateInstance(eType, numTemp);
                                    }
                                }
                            }

                            for (int i = 0; i < eList.Count; i++)
                            {
                                var item = eList[i];

                                if (isEType)
                                {
                                    if (writeState)
                                    {
                                        AddKeyInfo(new PrefabValueInfo(item, eType));
                                        eList[i] = null;
                                    }
                                    else
                                    {
                                        eList[i] = GetNextKeyResInfoObject(eType);
                                    }
                                }
                                else
                                {
                                    // Elements are walked with all public properties of their
                                    // declared type.
                                    GetPropertyInfo(writeState, eType, item);
                                }
                            }

                            if (!writeState)
                            {
                                pInfo.SetValue(com, eList, null);
                            }
                        }
                        else
                        {
                            // Nested objects likewise use all public properties of the property's
                            // declared type.
                            GetPropertyInfo(writeState, pType, obj);
                        }
                    }
                }
            }
        }
    }

    public void AddKeyInfo(PrefabValueInfo keyInfo)
    {
        // Entries are appended in walk order, which is the only key the read pass has.
        infoList.Add(keyInfo);
    }
}
