/*
 * Provides a registry for tasks. Create builds a task subclass by name through reflection, calling
 * its (CharaCtl, ItemCtl) constructor, and keeps the result in taskList. CreatePool fills
 * taskNamePool with the names of direct Task subclasses in the S.Item assembly. Update drops tasks
 * whose complete flag is set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace S.Item
{
    public class Task
    {
        public static List<Task> taskList = new List<Task>();
        public static ObjectPool<string> taskNamePool = new ObjectPool<string>();
        public static Assembly assembly = Assembly.Load("S.Item");

        public bool complete;

        public static void Create(CharaCtl charaCtl, ItemCtl itemCtl, string taskName)
        {
            // taskName is the class name without the namespace, for example TaskFirstGuide.
            Task task = assembly.GetType("S.Item." + taskName).GetConstructor(new Type[] { typeof(CharaCtl), typeof(ItemCtl) }).Invoke(new object[] { charaCtl, itemCtl }) as Task;
            if (task != null)
            {
                taskList.Add(task);
            }
        }

        public static void CreatePool()
        {
            foreach (var item in assembly.GetTypes())
            {
                // Only direct subclasses are matched, by their base type's name.
                if (item.BaseType.Name == "Task" && item.Name != "Task")
                {
                    taskNamePool.Add(item.Name, 1);
                }
            }
        }

        public static void Update()
        {
            for (int i = 0; i < taskList.Count; i++)
            {
                if (taskList[i].complete)
                {
                    taskList.RemoveAt(i);
                    // Steps the index back after RemoveAt so the element that shifted into slot i
                    // is checked as well.
                    i--;
                }
            }
        }
    }
}
