/*
 * Matches replies to callbacks registered under a recall ID and defers those callbacks to the main
 * loop. CreateRecalEvent registers a callback. When a reply arrives, CheckRecalEvent either tells
 * the caller to handle it or queues it. Each frame, CheckExecuteEvent runs one queued callback and
 * removes its registration. The dictionary and the queue are shared between threads that take
 * replies and the main loop, which is why they are locked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace S.Net
{
    public static class NetDelegateEventManager
    {
        /// <summary>
        /// Holds one callback per recall ID, and registering an existing ID replaces the earlier
        /// callback.
        /// </summary>
        static Dictionary<long, DelegateEventBase> recallEventDic = new Dictionary<long, DelegateEventBase>();
        public class DelegateEventInfo
        {
            public long recallID;
            public object[] objs;
            public DelegateEventBase eventBase;
            public DelegateEventInfo ( DelegateEventBase eventBase, long recallID, object[] objs )
            {
                this.recallID = recallID;
                this.objs = objs;
                this.eventBase = eventBase;
            }
        }

        static List<DelegateEventInfo> delegateEventInfoList = new List<DelegateEventInfo>();

        public static void AddInfoToRecalEventList(DelegateEventInfo eventInfo)
        {
            lock (delegateEventInfoList)
            {
                delegateEventInfoList.Add(eventInfo);
            }
        }

        /// <summary>
        /// Runs at most one queued callback per call, oldest first. It then drops that callback's
        /// registration, so a recall ID fires only once.
        /// </summary>
        public static void CheckExecuteEvent ()
        {
            if(delegateEventInfoList.Count > 0)
            {
                DelegateEventInfo eventInfo = delegateEventInfoList [ 0 ];
                lock(delegateEventInfoList)
                {
                    delegateEventInfoList.RemoveAt ( 0 );
                }

                eventInfo.eventBase.Execute ( eventInfo.objs );
                lock ( recallEventDic )
                {
                    recallEventDic.Remove ( eventInfo.recallID );
                }
            }
        }

        public static DelegateEventBase CreateRecalEvent(EventInfo eventInfo, long recallID, int poolID = -1)
        {
            DelegateEventBase eventBase = new DelegateEventBase ( eventInfo, recallID,poolID);
            lock ( recallEventDic )
            {
                recallEventDic [ recallID ] = eventBase;
            }
            return eventBase;
        }

        public static DelegateEventBase FindDelegateEventBase(long recallID)
        {
            DelegateEventBase eventBase = null;
            // Returns null when the recall ID is not registered.
            lock ( recallEventDic )
            {
                if(recallEventDic.TryGetValue(recallID,out eventBase))
                { }
            }
            return eventBase;
        }

        /// <summary>
        /// Returns true when the caller should handle the reply itself and false when the callback
        /// has been queued for the main loop. A recall ID of -1, an unknown ID, or a poolID
        /// mismatch all return true. For example, a callback registered with poolID 7 and a reply
        /// carrying poolID 3 returns true and queues nothing, while a reply poolID of -1 matches
        /// any callback.
        /// </summary>
        public static bool CheckRecalEvent (long recallID, int poolID, params object [] objs)
        {
            if ( recallID == -1 )
                return true;

            lock ( recallEventDic )
            {
                DelegateEventBase recallEvent = null;
                if ( recallEventDic.TryGetValue ( recallID, out recallEvent ) )
                {
                    if( recallEvent.poolID == poolID || poolID == -1)
                    {
                        if ( recallEvent.selfActive )
                        {
                            return true;
                        }else
                        {
                            AddInfoToRecalEventList ( new DelegateEventInfo ( recallEvent, recallID, objs ) );
                            return false;
                        }
                        
                    }
                }
            }

            return true;
        }


        public class DelegateEventBase
        {
            public long recallID;
            public int poolID;
            /// <summary>
            /// Starts false, so a registered callback goes through the main-loop queue unless this
            /// is set.
            /// </summary>
            public bool selfActive = false;
            protected EventInfo eventInfo;
            public DelegateEventBase ( EventInfo eventInfo, long recallID, int poolID )
            {
                this.eventInfo = eventInfo;
                this.recallID = recallID;
                this.poolID = poolID;
            }

            public object Execute( params object[] objs)
            {
                // The arguments are passed on unchanged to EventInfo.Invoke.
                return eventInfo.Invoke(objs);
            }
        }
    }


}
