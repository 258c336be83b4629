/*
 * Provides socket helpers: zero-padding, timestamps, turning endpoints into numbers, finding and
 * caching local addresses, and framing messages. A frame starts with a 4-byte total length that
 * counts itself, followed by an 8-byte recall ID and a 4-byte message ID, all written with
 * BitConverter in machine byte order, and then the serialized payload. GetMsgByteArray builds
 * frames. ByteBuffer collects received bytes, and SplitAllBuffer cuts one complete frame off its
 * front as a MsgPack. BufferMsgPack holds a byte stream that is sent in chunks through
 * GetNextBuffer and RemoveLastBuffer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using S.Serialize;
using System.Diagnostics;

namespace S.Net
{
    #region SocketHelp

    static public class SocketHelp
    {

        public static IPAddress _localIP = null;
        static public IPAddress [ ] _localIPArray = null;
        static System.Random random = new System.Random ();

        public static int bufferSize = 1024;
        /// <summary>
        /// 通信器绑定的本地地址 (runs and tests set IPAddress.Loopback)
        /// </summary>
        public static IPAddress bindAddress = IPAddress.Any;

        /// <summary>
        /// Caches IsLocalIP results, including false ones, by address text. It is never cleared, so
        /// later network changes are not seen.
        /// </summary>
        public static Dictionary<string, bool> checkLocalIPResDic = new Dictionary<string, bool>();

        #region 字符转换

        //字符串不满足给定长度则添加0
        public static string ResizeStrForZero ( string str, int length )
        {
            // Left-pads with zeros, so "7" at length 3 becomes "007". Strings already at or past
            // the length come back unchanged.
            int add = length - str.Length;
            if ( add <= 0 )
            {
                return str;
            }
            for ( int i = 0 ; i < add ; i ++ )
            {
                str = "0" + str;
            }
            return str;
        }

        public static string PadWithZero ( string str, int length )
        {
            return ResizeStrForZero ( str, length );
        }

        /// <summary>
        /// Pads the text form of num, so -5 at length 3 becomes "0-5".
        /// </summary>
        public static string PadWithZero ( int num, int length )
        {
            return ResizeStrForZero ( num.ToString (), length );
        }
        #endregion

        #region 时间戳间隔相关

        static Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// 获取时间戳
        /// </summary>
        public static long NewTimeStamp
        {
            get
            {
                // Takes whole milliseconds since the epoch set on this line, using f0 rounding,
                // and appends three random digits from 100 to 998. For example, 1000 ms with a
                // random 457 gives 1000457. Two reads in the same millisecond differ only in those
                // digits and can be equal.
                TimeSpan ts = DateTime.UtcNow - new DateTime ( 2000, 1, 1, 0, 0, 0, 0 );
                double mticks = ts.TotalMilliseconds;

                int rand = random.Next ( 100, 999 );

                string stamp = mticks.ToString ( "f0" ) + rand.ToString ();
                return Convert.ToInt64 ( stamp );
            }
        }
        #endregion

        #region IP相关

        /// <summary>
        /// IP+端口转换为ulong
        /// </summary>
        public static ulong IPToULong ( IPEndPoint endPoint )
        {

            // Pads each dotted part to three digits and appends the port without padding. A part
            // of 7 becomes 007, so the result is twelve address digits followed by the port
            // digits. An IPv6 address has no dots, so its colons reach ulong.Parse and it throws
            // FormatException.
            string ipStr = endPoint.Address.ToString ();

            var strList = ipStr.Split ( '.' );

            string uIp = string.Empty;

            for ( int i = 0 ; i < strList.Length ; i ++ )
            {
                uIp += PadWithZero ( strList [ i ], 3 );
            }
            uIp += endPoint.Port.ToString ();

            return ulong.Parse ( uIp );
        }

        /// <summary>
        /// 获得本机ip
        /// </summary>
        public static IPAddress GetLocalIP( int i = 0)
        {
            // An index past the end is clamped to the last address. An empty list makes the index
            // -1, and the read throws IndexOutOfRangeException. A negative i is not clamped.
            IPAddress [ ] addressList = GetLocalIPList ();
            if ( i > addressList.Length - 1 )
            {
                i = addressList.Length - 1;
            }

            return addressList [ i ];

        }

        public static IPAddress localIP
        {
            get
            {
                // Looks up the address once, and later reads return the cached value.
                if(_localIP == null)
                {
                    _localIP = GetLocalIP ();
                }
                return _localIP;
            }
        }

        public static IPAddress [ ] localIPArray
        {
            get
            {
                if ( _localIPArray == null )
                {
                    _localIPArray = GetLocalIPList ();
                }
                return _localIPArray;
            }

        }



        /// <summary>
        /// 判断是不是本地地址
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static bool IsLocalIP ( IPAddress address )
        {
            bool res = false;

            var addressStr = address.ToString ();

            if(checkLocalIPResDic.TryGetValue(addressStr,out res))
            {
                return res;
            }

            if ( addressStr.ToLower () == @"localhost" || addressStr == @"127.0.0.1" )
            {
                checkLocalIPResDic[addressStr] = true;
                return true;
            }

            var localIPList = localIPArray;
            for ( int i = 0 ; i < localIPList.Length ; i ++ )
            {
                if ( localIPList [ i ].ToString () == addressStr )
                {
                    checkLocalIPResDic[addressStr] = true;
                    return true;
                }
            }

            checkLocalIPResDic[addressStr] = false;
            return false;
        }

        public static IPAddress [ ] GetLocalIPList ()
        {
            //获取本地机器名  
            return Dns.GetHostAddresses ( System.Net.Dns.GetHostName () );
        }




        public static string ToString(IPEndPoint endPoint)
        {
            var ip = endPoint.Address.ToString ();
            return ip + ":" + endPoint.Port;
        }

        #endregion

        public static string GetTimeStamp ( bool bflag = true )
        {
            // Measures from the Unix epoch, in seconds when bflag is true and in milliseconds
            // otherwise. Convert.ToInt64 rounds the double to the nearest integer, with ties going
            // to the even value.
            TimeSpan ts = DateTime.UtcNow - new DateTime ( 1970, 1, 1, 0, 0, 0, 0 );
            string ret = string.Empty;
            if ( bflag )
            {
                ret = Convert.ToInt64 ( ts.TotalSeconds ).ToString ();
            }
            else
            {
                ret = Convert.ToInt64 ( ts.TotalMilliseconds ).ToString ();
            }

            return ret;
        }

        public static int GetTimeStampToSeed ()
        {
            // Draws from the shared Random, not from the clock. Because the upper bound is
            // exclusive, int.MaxValue is never returned.
            return random.Next ( int.MinValue, int.MaxValue );
        }


        public static byte [ ] GetMsgByteArray ( long callID, int msgID, object obj )
        {
            
            byte [ ] dataBytes_MsgId = BitConverter.GetBytes ( msgID );
            byte [ ] dataBytes_CallId = BitConverter.GetBytes ( callID );
            byte [ ] dataBytes_Obj = SerializeHelp.GetBytes ( obj );
            // The length counts its own 4 bytes plus the 8-byte recall ID and the 4-byte message
            // ID. A 10-byte payload gives 26, which is the full array size.
            int length = dataBytes_Obj.Length + dataBytes_CallId.Length + dataBytes_MsgId.Length + sizeof ( int );
            byte [ ] dataBytes_Length = BitConverter.GetBytes ( length );

            List<byte > bytes = new List<byte>();
            // This field order must match what SplitAllBuffer reads back.
            bytes.AddRange ( dataBytes_Length );
            bytes.AddRange ( dataBytes_CallId );
            bytes.AddRange ( dataBytes_MsgId );
            bytes.AddRange ( dataBytes_Obj );

            return bytes.ToArray ();
        }

        static public bool IsSocketConnected ( Socket s )
        {
            if ( s == null )
                return false;
            // Poll waits up to 1000 microseconds. A socket that is readable with nothing available
            // means the peer has closed, and a false Connected also counts as disconnected.
            return ! ( s.Poll ( 1000, SelectMode.SelectRead ) && ( s.Available == 0 ) || ! s.Connected );
        }

    }


    #endregion

    #region ClientInfo

    /// <summary>
    /// Holds an accepted socket, its remote endpoint and its own receive buffer. IPEndPoint is null
    /// when the remote endpoint is not an IP endpoint.
    /// </summary>
    public class ClientInfo
    {
        public IPEndPoint IPEndPoint;
        public EndPoint endPoint;
        public Socket client;
        public ByteBuffer allBuffer = new ByteBuffer();
        public float pollTimer = 0;
        public ClientInfo ( Socket client )
        {
            this.client = client;
            endPoint = client.RemoteEndPoint;
            IPEndPoint = endPoint as IPEndPoint;
        }

    }
    #endregion 

    #region ByteBuffer
    /// <summary>
    /// Stores bytes in a growable list. Reads leave the bytes in place, and RemoveRange drops bytes
    /// from the front.
    /// </summary>
    public class ByteBuffer
    {

        List<byte> buffer = new List<byte>();

        public ByteBuffer ()
        { }

        public ByteBuffer ( byte [ ] buffer )
        {
            Add ( buffer );
        }

        /// <summary>
        /// Copies only the first size bytes when size is smaller than the array, and otherwise adds
        /// the whole array. Only this overload locks the list.
        /// </summary>
        public void Add ( byte [ ] item, int size )
        {
            lock ( buffer )
            {
                if ( size < item.Length)
                {
                    byte [ ] temp = new byte [ size ];
                    Array.Copy ( item, 0, temp, 0, size );
                    buffer.AddRange ( temp );
                }
                else
                {
                    buffer.AddRange ( item );
                }
            }
        }

        public void Add ( byte [ ] item )
        {
            buffer.AddRange ( item );
        }

        public void Print ()
        {
            for ( int i = 0 ; i < buffer.Count ; i ++ )
            {
                Msg.Log ( "byte[" + i + "] = " + buffer [ i ] );
            }
        }

        /// <summary>
        /// Reads from index without removing anything. It clamps size to what remains and advances
        /// index by the number of bytes returned. It returns null once index is at or past the end.
        /// For example, with Count 10, index 8 and size 4, it returns 2 bytes and index becomes 10.
        /// </summary>
        public byte [ ] GetBuffer ( ref int index, int size )
        {
            if ( index >=buffer.Count )
            {
                return null;
            }

            if ( size > buffer.Count - index )
            {
                size = buffer.Count - index;
            }

            var arr = buffer.GetRange ( index, size ).ToArray ();
            index = index + size;

            return arr;
        }


        public int Count
        {
            get
            {
                return buffer.Count;
            }
        }

        public void Clear()
        {
            buffer.Clear ();
        }

        public void RemoveRange( int size)
        {
            // Throws ArgumentOutOfRangeException if size is larger than Count.
            buffer.RemoveRange ( 0, size );
        }

        public int lastPackAllLength = 0;


        /// <summary>
        /// Needs the full 16-byte header before it tries anything. It returns null and keeps the
        /// bytes until the whole declared length has arrived. For example, a header saying 26 with
        /// 20 bytes buffered gives null. With 30 bytes it returns a 10-byte payload and leaves 4
        /// bytes behind. dataState is passed to MsgPack to decide whether the payload is
        /// deserialized.
        /// </summary>
        public MsgPack SplitAllBuffer(bool dataState)
        {
            if(Count >= (sizeof(int) + sizeof(long) + sizeof(int)))
            {
                MsgPack msgPack = null;
                int index = 0;
                byte [ ] lengthBytes = GetBuffer(ref index,sizeof(int));
                if ( lengthBytes != null )
                {
                    int allLength = BitConverter.ToInt32 ( lengthBytes, 0 );

                    // A declared length shorter than the header cannot be a real frame, so
                    // everything buffered is thrown away.
                    if ( allLength < (sizeof(int) + sizeof(long) + sizeof(int)) )
                    {
                        lock ( buffer )
                        {
                            this.Clear ();
                        }
                        return null;
                    }

                    // The payload size is the declared length minus the 16 header bytes.
                    int dataSize = allLength - (sizeof(int) + sizeof(long) + sizeof(int));

                    byte [ ] timerBytes = GetBuffer ( ref index, sizeof ( long ) );

                    if ( Count >= allLength && timerBytes != null )
                    {
                        long recallID = BitConverter.ToInt64 ( timerBytes,0 );


                        byte [ ] msgIDBytes = GetBuffer ( ref index, sizeof ( int ) );


                        if ( msgIDBytes != null )
                        {
                            int msgID = BitConverter.ToInt32 ( msgIDBytes, 0 );

                            byte [ ] msgData = dataSize == 0 ? new byte [ 0 ] : GetBuffer ( ref index, dataSize );


                            if ( msgData != null )
                            {
                                msgPack = new MsgPack ( recallID, msgID, dataSize, msgData, dataState );

                                lock ( buffer )
                                {
                                    // Removes exactly one frame, so bytes of the next frame stay
                                    // for the next call.
                                    this.RemoveRange ( allLength );
                                }
                                return msgPack;
                            }
                        }
                    }
                }



            }
            return null;
        }


    }//Class_bottom
    #endregion

    #region IPInfo,MsgPack

    /// <summary>
    /// Each overload casts to IPEndPoint, so an endpoint of another kind throws
    /// InvalidCastException.
    /// </summary>
    public static class IPInfoHelp
    {
        public static IPInfo ToIPInfo(this Socket socket)
        {
            return new IPInfo ( (IPEndPoint)socket.RemoteEndPoint );
        }
        public static IPInfo ToIPInfo ( this IPEndPoint ipEndPoint )
        {
            return new IPInfo ( ipEndPoint );
        }
        public static IPInfo ToIPInfo ( this EndPoint endPoint )
        {
            return new IPInfo ( ( IPEndPoint ) endPoint );

        }
    }


    /// <summary>
    /// Stores an endpoint as address text and a port so it can be serialized.
    /// </summary>
    [Serializable]
    public class IPInfo
    {
        public string ipAddress;
        public int port;

        public IPInfo(string ipAddress, int port)
        {
            this.ipAddress = ipAddress;
            this.port = port;
        }
        public IPInfo(IPEndPoint ipEndPoint)
        {
            this.ipAddress = ipEndPoint.Address.ToString();
            this.port = ipEndPoint.Port;
        }

        public override string ToString ()
        {
            return ipAddress + ":" + port;
        }


        public IPEndPoint ipEndPoint
        {
            get
            {
                // Parses the text on every read, so invalid text throws FormatException here.
                IPAddress ip = IPAddress.Parse ( ipAddress );

                return new IPEndPoint ( ip, port );
            }
        }


        /// <summary>
        /// Compares address text and port. Two nulls are equal, and null differs from any IPInfo.
        /// Equals and GetHashCode are not overridden, so collections still compare IPInfo by
        /// reference.
        /// </summary>
        public static bool operator == (IPInfo lhs, IPInfo rhs)
        {
            if ( ReferenceEquals ( lhs, null ) || ReferenceEquals ( rhs, null ) ) return ReferenceEquals ( lhs, rhs );
            return lhs.ipAddress == rhs.ipAddress && lhs.port == rhs.port;
        }

        public static bool operator !=(IPInfo lhs, IPInfo rhs)
        {
            return !( lhs == rhs );
        }
    }

    /// <summary>
    /// Holds one frame's recall ID, message ID, length and raw payload, and optionally the payload
    /// as a PublicObjectMsg.
    /// </summary>
    public class MsgPack
    {
        public int msgID = 0;
        public int length = 0;
        public long recallID = 0;
        public bool selfActive = false;
        public byte[] data;
        public PublicObjectMsg obj;

        public MsgPack(long recallID, int msgID,int length, byte [] data, bool dataState)
        {
            SetValue ( recallID, msgID, length, data, dataState );
        }

        public MsgPack(long recallID, PublicObjectMsg msgBase)
        {
            var data = msgBase.GetBytes ();
            // Adds 16 bytes to the length to match the frame header; obj is the given msgBase.
            SetValue ( recallID, msgBase.msgID,data.Length+16, data, false);
            obj = msgBase;
        }

        public T ToObject<T>()
        {
            return SerializeHelp.ReadObjectData<T> ( data, SerializeHelp.FindType.Nomal );
        }

        private void SetValue(long recallID, int msgID, int length, byte[] data, bool dataState)
        {
            this.recallID = recallID;
            this.msgID = msgID;
            this.length = length;
            this.data = data;

            // The payload is deserialized into obj only when dataState is true.
            if(dataState)
            {
                obj = SerializeHelp.ReadObjectData<PublicObjectMsg> ( data, SerializeHelp.FindType.Nomal );

            }
        }

    
    }

    public class ClientInfoList
    {
        public List<ClientInfo> clientInfo = new List<ClientInfo>();
    }

    /// <summary>
    /// Holds a byte stream for one endpoint, read out in chunks. It also tracks whether sending has
    /// finished, the resend mode and the time the pack was created.
    /// </summary>
    public class BufferMsgPack
    {
        public PublicObjectMsg obj;
        public bool safe = false;
        public ReSendType  reSendType = ReSendType.Msg;
        public long recallID;

        SendState sendState = SendState.Begin;
        public DateTime awaitTimer;
        public static int awaitTimeOut = 2;

        public ByteBuffer allBuffer = new ByteBuffer();

        public void SendBegin()
        {
            this.sendState = SendState.Begin;
        }
        public void SendEnd()
        {
            this.sendState = SendState.End;
        }

        public bool WasSendEnd
        {
            get
            {
                return this.sendState == SendState.End;
            }
        }


        public IPEndPoint endPoint;

        private int index = 0;

        int lastBufferSize = 0;
        /// <summary>
        /// Reads the next bufferSize bytes from the current index without removing them. It
        /// remembers how many were returned so RemoveLastBuffer can drop them.
        /// </summary>
        public List<byte> GetNextBuffer(int bufferSize)
        {
            var data = this.allBuffer.GetBuffer(ref index, bufferSize);
            if(data == null)
            {
                lastBufferSize = 0;
                return null;
            }

            var list = new List<byte>(data);

            if(list == null)
            {
                lastBufferSize = 0;
            }
            else
            {
                lastBufferSize = list.Count;
            }

            

            return list;
        }
        /// <summary>
        /// Drops the last chunk's length from the front and restarts reading at 0. For example,
        /// with 3000 bytes, a 1024-byte read and then this call leave 1976 bytes with index 0. Two
        /// reads before one call drop only the second chunk's count.
        /// </summary>
        public void RemoveLastBuffer ()
        {
            this.allBuffer.RemoveRange ( lastBufferSize );
            index = 0;
        }

        public void AddBuffer(List<byte> bytes)
        {
            this.allBuffer.Add ( bytes.ToArray () );
        }

        /// <summary>
        /// True once index is at or past the end. After RemoveLastBuffer resets index, this is true
        /// only when the buffer is empty.
        /// </summary>
        public bool WasEnd()
        {
            return index >= this.allBuffer.Count;
        }

        public EUM msgEum;
        public EventInfo eventInfo;
        public long timeStamp = 0;

        /// <summary>
        /// Marks the pack as a BufferMsgStart message and gives it a fresh NewTimeStamp.
        /// </summary>
        public BufferMsgPack(IPEndPoint endPoint, byte [] data)
        {

            this.allBuffer.Add ( data );
            this.endPoint = endPoint;
            msgEum = EUM.BufferMsgStart;
            timeStamp = SocketHelp.NewTimeStamp;
            awaitTimer = DateTime.Now;
        }

        public BufferMsgPack(IPEndPoint endPoint, EUM eum, long timeStamp)
        {

            this.endPoint = endPoint;
            this.msgEum = eum;
            this.timeStamp = timeStamp;
            awaitTimer = DateTime.Now;
        }

        public MsgPack SplitPack()
        {

            // Passes true, so the payload of the framed data is deserialized as a PublicObjectMsg.
            return allBuffer.SplitAllBuffer(true);
        }


        public enum ReSendType : int
        {
            Msg,
            Data
        }

        enum SendState : int
        {
            Begin,
            End
        }
    }
    #endregion

}
