/*
 * Gives every pooled object an integer ID from one IDPool shared by all instances, taking it in
 * WillStart and returning it in WillDestroy. Freed IDs are handed out again before new ones are
 * made. poolID keeps its default of 0 until WillStart has run.
 */
using S.Net;
using System.Collections.Generic;
using UnityEngine;

namespace S.Net
{
    //对象池类
    public class PoolBase : ClassBase
    {

        /// <summary>
        /// idPool 是PoolBase类的一个静态属性，由所有PoolBase类的实例共享。
        /// poolID 是每个PoolBase实例的一个属性，用于唯一标识该实例。
        /// WillStart 方法用于在PoolBase实例开始使用时为其分配一个唯一的poolID。
        /// WillDestroy 方法用于在PoolBase实例被销毁时回收其poolID。
        /// </summary>
        private static IDPool idPool = new IDPool();
        public int poolID
        {
            get;
            set;
        }

        protected void WillStart()
        {

            poolID = idPool.GetID();
        }

        protected void WillDestroy()
        {
            // Only an ID that WillStart took goes back: a pool never started holds none.
            if (poolID != 0) idPool.RecoveryID(poolID);
        }

    }


    //ID池
    public class IDPool
    {

        private int poolId = 1;
        private List<int> idList = new List<int>();

        /// <summary>
        /// Reuses the oldest recovered ID first. Otherwise it returns the counter and advances it,
        /// so fresh IDs run 1, 2, 3 and so on.
        /// </summary>
        public int GetID()
        {
            int id = poolId;

            if (idList.Count > 0)
            {
                id = idList[0];
                idList.RemoveAt(0);
            }
            else
            {
                poolId ++;
            }
            return id;
        }

        public void RecoveryID(int id)
        {

            // Nothing checks for duplicates, so recovering the same ID twice lets GetID hand it
            // out twice.
            idList.Add(id);

        }


    }





}
