// Stand-in for the SDK: namespace MapGIS.GeoObjects.Info. The graphic parameters that records
// hold (point, line, region, text annotation): plain values, copied when stored or read, and
// written to the database file.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace MapGIS.GeoObjects.Info
{
    /// <summary>
    /// 图形参数
    /// </summary>
    public class GeomInfo
    {
        public int LibID { get; internal set; }

        internal GeomInfo Clone()
        {
            return (GeomInfo)MemberwiseClone();
        }

        /// <summary>
        /// 写为XML：类型名与各个可写属性
        /// </summary>
        internal XElement ToXml()
        {
            XElement xe = new XElement("info", new XAttribute("type", GetType().Name));
            foreach (PropertyInfo prop in Props(GetType()))
            {
                object val = prop.GetValue(this);
                xe.Add(new XAttribute(prop.Name, val is float ? ((float)val).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(val, CultureInfo.InvariantCulture)));
            }
            return xe;
        }

        internal static GeomInfo FromXml(XElement xe)
        {
            if (xe == null)
            {
                return null;
            }
            Type type = typeof(GeomInfo).Assembly.GetType(typeof(GeomInfo).Namespace + "." + (string)xe.Attribute("type"));
            GeomInfo info = (GeomInfo)Activator.CreateInstance(type, true);
            foreach (PropertyInfo prop in Props(type))
            {
                XAttribute xa = xe.Attribute(prop.Name);
                if (xa != null)
                {
                    prop.SetValue(info, Convert.ChangeType(xa.Value, prop.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            return info;
        }

        private static PropertyInfo[] Props(Type type)
        {
            return type.GetProperties().Where(prop => prop.GetSetMethod(true) != null).ToArray();
        }
    }

    public class AnnInfo : GeomInfo
    {
    }

    public class LinInfo : GeomInfo
    {
        public LinInfo() { }
    }

    public class PntInfo : GeomInfo
    {
        public PntInfo() { }
    }

    public class RegInfo : GeomInfo
    {
        public int FillClr { get; set; }
        public int PatID { get; set; }
    }

    public class TextAnnInfo : AnnInfo
    {
        public TextAnnInfo() { }
        public float Angle { get; set; }
        public bool Back { get; set; }
        public int BackClr { get; set; }
        public float BackExp { get; set; }
        public bool Bold { get; set; }
        public int Chnt { get; set; }
        public int Color { get; set; }
        public float FontAngle { get; set; }
        public float Height { get; set; }
        public bool Hollow { get; set; }
        public int Ifnt { get; set; }
        public int Ifnx { get; set; }
        public bool IsFilled { get; set; }
        public bool IsHzpl { get; set; }
        public bool Italic { get; set; }
        public int ItalicType { get; set; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public bool OutLine { get; set; }
        public bool Shadow { get; set; }
        public float Space { get; set; }
        public bool StrikeOut { get; set; }
        public bool UnderLine { get; set; }
        public float Width { get; set; }
    }
}
