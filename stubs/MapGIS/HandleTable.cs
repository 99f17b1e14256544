// Stand-in for the SDK: the handles of classes and geometries. A handle is an IntPtr that the
// replacement of the maker's native libraries hands back, and that turns back into the object.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MapGIS
{
    /// <summary>
    /// 对象句柄表：对象与IntPtr句柄互相转换
    /// </summary>
    public static class HandleTable
    {
        private class Id
        {
            public long Value;
        }

        private static readonly ConditionalWeakTable<object, Id> m_ids = new ConditionalWeakTable<object, Id>();
        private static readonly Dictionary<long, WeakReference> m_objects = new Dictionary<long, WeakReference>();
        private static long m_lastId;

        // 点句柄常是调用方唯一持有之物（IsDotInReg传的是点的副本），故点留到读取它的原生调用为止
        private static readonly List<object> m_held = new List<object>();

        /// <summary>
        /// 首个句柄给出之前，向原生库替身登记托管实现
        /// </summary>
        static HandleTable()
        {
            NativeBridge.Register();
        }

        /// <summary>
        /// 对象的句柄，同一对象总是同一句柄
        /// </summary>
        public static IntPtr Of(object obj)
        {
            lock (m_objects)
            {
                Id id = m_ids.GetValue(obj, o => new Id { Value = ++m_lastId });
                m_objects[id.Value] = new WeakReference(obj);
                if (obj is GeoObjects.Geometry.Dot)
                {
                    m_held.Add(obj);
                }
                return new IntPtr(id.Value);
            }
        }

        /// <summary>
        /// 句柄对应的对象；无效句柄返回null
        /// </summary>
        public static T Get<T>(IntPtr handle) where T : class
        {
            lock (m_objects)
            {
                WeakReference weak;
                if (!m_objects.TryGetValue(handle.ToInt64(), out weak))
                {
                    return null;
                }
                return weak.Target as T;
            }
        }

        /// <summary>
        /// 原生调用已读完点句柄：放开留下的点，删去其句柄（再取Handle时重新登记）
        /// </summary>
        internal static void ReleaseHeld()
        {
            lock (m_objects)
            {
                foreach (object obj in m_held)
                {
                    Id id;
                    if (m_ids.TryGetValue(obj, out id))
                    {
                        m_objects.Remove(id.Value);
                    }
                }
                m_held.Clear();
            }
        }
    }
}
