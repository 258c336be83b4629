/*
 * Defines the message types that travel over the network, all built on SerializeBase. Each type
 * has a constructor that takes its fields and one that takes bytes and calls GetValue to fill the
 * fields from serialized data. PublicObjectMsg carries a message ID and a list of call arguments
 * that are read back by position. ObjectInfo pairs an object with its full type name, and
 * ObjectInfoList wraps several of them.
 */
using S.Serialize;
using System.Collections.Generic;
using UnityEngine;

namespace S.Net
{
    //消息基类
    public class MsgBase : SerializeBase
    {
    }

    //数据块
    public class BufferMsgData : MsgBase
    {
        public long timeStamp ;
        public List<byte> buffer = new List<byte>();
        public BufferMsgData(long timeStamp, List<byte> buffer)
        {
            this.timeStamp = timeStamp;
            this.buffer = buffer;
        }
        public BufferMsgData(byte [] data)
        {
            GetValue(data);
        }
    }

    //消息块
    public class BufferMsgBase : MsgBase
    {
        public long timeStamp;
        public int msgID;

        public BufferMsgBase(long timeStamp, EUM eum)
        {
            this.timeStamp = timeStamp;
            // Stores the enum value as its underlying int.
            msgID = (int)eum;
        }
        public BufferMsgBase(byte[] data)
        {
            GetValue(data);
        }

    }

    //自定义消息体
    public class PublicObjectMsg : MsgBase
    {
        public int msgID;
        public List<object> invokeObjList = new List<object>();

        public PublicObjectMsg(int msgID, params object[] objs)
        {
            this.msgID = msgID;
            invokeObjList.AddRange(objs);
        }

        public PublicObjectMsg(byte[] data)
        {
            GetValue(data);
        }

        /// <summary>
        /// With check on, the stored object's runtime type must equal T exactly. For example, a
        /// stored int read as long logs a mismatch and returns 0, and so does a subclass read as
        /// its base type. A null entry, including an out-of-range index, goes straight to the cast,
        /// which throws NullReferenceException when T is a value type.
        /// </summary>
        public T GetInvokeParams<T>(int index = 0, bool check = true)
        {
            object obj = FirstAt(index, invokeObjList);
            if (check)
            {
                if (obj != null && obj.GetType() != typeof(T))
                {
                    Msg.Log("参数类型不统一\n" + obj.GetType () + " :" + typeof(T));
                }
                else
                {
                    return (T)obj;
                }
            }
            else
            {
                return (T)obj;
            }

            return default(T);
        }

        public object this[int index]
        {
            get
            {
                return FirstAt(index, invokeObjList);
            }
        }

        /// <summary>
        /// Logs and returns null instead of throwing. On a two-item list, index 2 logs "2/1".
        /// </summary>
        private object FirstAt(int index, List<object> list)
        {
            if (index < 0)
            {
                Msg.Log("index 不能低于0");
                return null;
            }
            if (index > list.Count - 1)
            {
                Msg.Log("index 超出上限：" + index + "/" + (list.Count - 1));
                return null;
            }
            return list[index];
        }

    }




    //信息返回
    public class RecallMsg : MsgBase
    {
        public string title;
        public string main;
        public RecallMsg(string title = "", string main = "")
        {
            this.title = title;
            this.main = main;
        }
        public RecallMsg(byte[] data)
        {
            GetValue(data);
        }
    }

    //信息模块

    public class ObjectInfo : MsgBase
    {
        public string type;
        public object obj;

        public ObjectInfo(object obj)
        {
            // A null obj throws here because GetType is called on it.
            type = obj.GetType().FullName;
            this.obj = obj;
        }

        public ObjectInfo()
        {

        }

        public ObjectInfo(byte[] data)
        {
            GetValue(data);
        }

        public T Get<T>()
        {
            return (T)obj;
        }

    }
	
    //信息列表
    public class ObjectInfoList : MsgBase
    {

        public List<ObjectInfo> objs = new List<ObjectInfo>();

        public ObjectInfoList(params object[] objs)
        {
            foreach (var obj in objs)
            {
                this.objs.Add(new ObjectInfo(obj));
            }
        }

        public ObjectInfoList(byte[] data)
        {
            GetValue(data);
        }

        public T GetObject<T>(int index)
        {

            // Indexes the list directly, so a bad index throws ArgumentOutOfRangeException, unlike
            // PublicObjectMsg's bounds-checked reads.
            var objInfo = this.objs[index];

            return (T)objInfo.obj;
        }

    }



}
