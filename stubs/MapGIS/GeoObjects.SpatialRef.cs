// Stand-in for the SDK: namespace MapGIS.GeoObjects.SpatialRef. Spatial references and the
// reference manager of a database. Each database starts with a default set: geographic WGS84,
// Xi'an 80 and China 2000, and their Gauss-Kruger projections in 3 degree zones 25-45 and
// 6 degree zones 13-23; references appended later are kept in the database file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace MapGIS.GeoObjects.SpatialRef
{
    /// <summary>
    /// 空间参照系管理（数据库的参照系表，ID从1开始）
    /// </summary>
    public class SpatialRefMng
    {
        private readonly SortedDictionary<int, SRefData> m_refs = new SortedDictionary<int, SRefData>();

        internal SpatialRefMng()
        {
            foreach (SRefData sref in SRefData.Defaults())
            {
                m_refs.Add(m_refs.Count + 1, sref);
            }
        }

        /// <summary>
        /// 参照系变化时通知数据库（需要保存）
        /// </summary>
        internal Action Changed;

        /// <summary>
        /// 追加参照系，返回新ID
        /// </summary>
        public int Append(SRefData sref)
        {
            if (sref == null)
            {
                return 0;
            }
            int nId = m_refs.Count == 0 ? 1 : m_refs.Keys.Max() + 1;
            m_refs.Add(nId, sref.Clone());
            if (Changed != null)
            {
                Changed();
            }
            return nId;
        }

        /// <summary>
        /// 已有相同参照系时返回其ID，否则追加
        /// </summary>
        public int AppendEx(SRefData sref)
        {
            if (sref == null)
            {
                return 0;
            }
            foreach (KeyValuePair<int, SRefData> item in m_refs)
            {
                if (item.Value.SameAs(sref))
                {
                    return item.Key;
                }
            }
            return Append(sref);
        }

        /// <summary>
        /// ID对应参照系的副本；没有时返回null
        /// </summary>
        public SRefData Get(int nId)
        {
            SRefData sref;
            return m_refs.TryGetValue(nId, out sref) ? sref.Clone() : null;
        }

        /// <summary>
        /// 按名称（不区分大小写）取ID；没有时返回0
        /// </summary>
        public int GetID(string strName)
        {
            foreach (KeyValuePair<int, SRefData> item in m_refs)
            {
                if (string.Compare(item.Value.SRSName, strName, true) == 0)
                {
                    return item.Key;
                }
            }
            return 0;
        }

        internal XElement ToXml()
        {
            return new XElement("srefs", m_refs.Select(item => item.Value.ToXml(item.Key)));
        }

        internal void Load(XElement xe)
        {
            m_refs.Clear();
            foreach (XElement xeRef in xe.Elements("sref"))
            {
                m_refs.Add((int)xeRef.Attribute("id"), SRefData.FromXml(xeRef));
            }
        }
    }

    /// <summary>
    /// 空间参照系：地理坐标系（椭球），或其上的高斯-克吕格投影（中央经线、带号、带宽）
    /// </summary>
    public class SRefData
    {
        public SRefData()
        {
            SRSName = "";
            GCSName = "";
            PCSName = "";
        }

        /// <summary>
        /// 参照系名称
        /// </summary>
        public string SRSName { get; internal set; }

        /// <summary>
        /// 地理坐标系名称
        /// </summary>
        public string GCSName { get; internal set; }

        /// <summary>
        /// 投影坐标系名称（地理坐标系为空串）
        /// </summary>
        public string PCSName { get; internal set; }

        /// <summary>
        /// 中央经线，DDDMMSS形式（如117°为1170000）
        /// </summary>
        public double Lon { get; internal set; }

        /// <summary>
        /// 带号（地理坐标系为0）
        /// </summary>
        public int Zone { get; internal set; }

        /// <summary>
        /// 带宽：3或6度（地理坐标系为0）
        /// </summary>
        public int ZoneType { get; internal set; }

        /// <summary>
        /// 椭球长半轴（米）
        /// </summary>
        internal double SemiMajor { get; set; }

        /// <summary>
        /// 椭球扁率的倒数
        /// </summary>
        internal double InvFlattening { get; set; }

        /// <summary>
        /// 东伪偏移（米，含带号）
        /// </summary>
        internal double FalseEasting { get; set; }

        public SRefData Clone()
        {
            return (SRefData)MemberwiseClone();
        }

        public void Dispose() { }

        internal bool SameAs(SRefData sref)
        {
            return SRSName == sref.SRSName && GCSName == sref.GCSName && PCSName == sref.PCSName && Lon == sref.Lon
                && Zone == sref.Zone && ZoneType == sref.ZoneType && SemiMajor == sref.SemiMajor
                && InvFlattening == sref.InvFlattening && FalseEasting == sref.FalseEasting;
        }

        internal XElement ToXml(int nId)
        {
            return new XElement("sref", new XAttribute("id", nId), new XAttribute("name", SRSName), new XAttribute("gcs", GCSName),
                new XAttribute("pcs", PCSName), new XAttribute("lon", Lon), new XAttribute("zone", Zone), new XAttribute("zonetype", ZoneType),
                new XAttribute("a", SemiMajor), new XAttribute("invf", InvFlattening), new XAttribute("fe", FalseEasting));
        }

        internal static SRefData FromXml(XElement xe)
        {
            return new SRefData
            {
                SRSName = (string)xe.Attribute("name"),
                GCSName = (string)xe.Attribute("gcs"),
                PCSName = (string)xe.Attribute("pcs"),
                Lon = (double)xe.Attribute("lon"),
                Zone = (int)xe.Attribute("zone"),
                ZoneType = (int)xe.Attribute("zonetype"),
                SemiMajor = (double)xe.Attribute("a"),
                InvFlattening = (double)xe.Attribute("invf"),
                FalseEasting = (double)xe.Attribute("fe"),
            };
        }

        /// <summary>
        /// 数据库初始的参照系：三个地理坐标系，及西安80和中国2000的3度带25-45带、6度带13-23带高斯-克吕格投影。
        /// 投影的名称如"中国2000_3度带_38"，东伪偏移为带号乘10^6加500000米
        /// </summary>
        internal static IEnumerable<SRefData> Defaults()
        {
            var gcses = new[]
            {
                new { Short = "WGS84", Name = "WGS84坐标系", A = 6378137.0, InvF = 298.257223563 },
                new { Short = "西安80", Name = "西安80坐标系", A = 6378140.0, InvF = 298.257 },
                new { Short = "中国2000", Name = "中国2000坐标系", A = 6378137.0, InvF = 298.257222101 },
            };
            foreach (var gcs in gcses)
            {
                yield return new SRefData { SRSName = gcs.Short, GCSName = gcs.Name, SemiMajor = gcs.A, InvFlattening = gcs.InvF };
            }
            foreach (var gcs in gcses.Skip(1))
            {
                foreach (int nZoneType in new[] { 3, 6 })
                {
                    int nFirst = nZoneType == 3 ? 25 : 13;
                    int nLast = nZoneType == 3 ? 45 : 23;
                    for (int nZone = nFirst; nZone <= nLast; nZone++)
                    {
                        int nLon = nZoneType == 3 ? nZone * 3 : nZone * 6 - 3;
                        string strName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}度带_{2}", gcs.Short, nZoneType, nZone);
                        yield return new SRefData
                        {
                            SRSName = strName,
                            GCSName = gcs.Name,
                            PCSName = strName,
                            Lon = nLon * 10000,
                            Zone = nZone,
                            ZoneType = nZoneType,
                            SemiMajor = gcs.A,
                            InvFlattening = gcs.InvF,
                            FalseEasting = nZone * 1000000.0 + 500000,
                        };
                    }
                }
            }
        }
    }
}
