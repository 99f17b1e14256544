// Stand-in for the SDK: the content of a geodatabase (feature datasets, classes with their
// fields and records, spatial references) and its file. A database created or attached at a path
// is written to that file as plain XML whenever it has changed and a class or the database is
// closed, a batch ends, it is detached, or the process exits; attaching reads it back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;

namespace MapGIS.GeoDataBase
{
    /// <summary>
    /// 一条记录：几何、属性值（按类的字段顺序）、图形参数
    /// </summary>
    internal class GdbRow
    {
        internal IGeometry Geom;
        internal object[] Vals;
        internal GeomInfo Info;
    }

    /// <summary>
    /// 要素数据集
    /// </summary>
    internal class GdbFds
    {
        internal int Id;
        internal string Name;
        internal int SrId;
    }

    /// <summary>
    /// 一个类（简单要素类、注记类、对象类、CAD类）的定义和记录
    /// </summary>
    internal class GdbCls
    {
        internal GdbStore Store;
        internal XClsType Kind;
        internal int Id;
        internal string Name;
        internal string AliasName = "";
        internal int DsId;
        internal int SrId;
        internal GeomType GeomType;
        internal AnnType AnnType;
        internal string Owner = "";
        internal string ModelName = "";
        internal object ScaleX = 1.0;
        internal object ScaleY = 1.0;
        internal Fields Fields = new Fields();
        internal readonly SortedDictionary<long, GdbRow> Rows = new SortedDictionary<long, GdbRow>();
        internal long LastOid;
        internal readonly HashSet<SIndexType> Indexes = new HashSet<SIndexType>();

        internal void Changed()
        {
            Store.Dirty = true;
        }

        internal GdbRow Row(long oid)
        {
            GdbRow row;
            return Rows.TryGetValue(oid, out row) ? row : null;
        }

        /// <summary>
        /// 换字段结构：每个字段按其标识保留原值（别的类的字段按名称），新字段为空，类型变了的值转换，转换不了为空
        /// </summary>
        internal void SetFields(Fields flds)
        {
            Fields fldsNew = flds.Clone();
            int[] map = new int[fldsNew.Count];
            for (int i = 0; i < map.Length; i++)
            {
                Field fld = fldsNew.Items[i];
                map[i] = fld.Slot == 0 ? -1 : Fields.Items.FindIndex(old => old.Slot == fld.Slot);
                if (map[i] < 0 && fld.Slot != 0)
                {
                    map[i] = Fields.IndexOf(fld.FieldName);
                }
                if (map[i] < 0 || fld.Slot != Fields.Items[map[i]].Slot)
                {
                    fld.Slot = Field.NewSlot();
                }
            }
            foreach (GdbRow row in Rows.Values)
            {
                object[] vals = new object[map.Length];
                for (int i = 0; i < map.Length; i++)
                {
                    vals[i] = map[i] < 0 ? null : TryConvert(fldsNew.Items[i].FieldType, row.Vals[map[i]]);
                }
                row.Vals = vals;
            }
            Fields = fldsNew;
            Changed();
        }

        /// <summary>
        /// 把记录的值写入vals：按字段标识对应，找不到时按字段名
        /// </summary>
        internal void MapValues(Record rcd, object[] vals)
        {
            for (int i = 0; i < vals.Length; i++)
            {
                Field fld = Fields.Items[i];
                int j = rcd.Flds.Items.FindIndex(other => other.Slot == fld.Slot);
                if (j < 0)
                {
                    j = rcd.Flds.IndexOf(fld.FieldName);
                }
                if (j >= 0)
                {
                    vals[i] = TryConvert(fld.FieldType, rcd.Vals[j]);
                }
            }
        }

        private static object TryConvert(FieldType type, object value)
        {
            try
            {
                return FieldValue.Convert(type, value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 类是否接受此几何：点类取点，线类取线，区类取区，注记类取文本注记；对象类不存几何
        /// </summary>
        internal bool Accepts(IGeometry geom)
        {
            switch (Kind)
            {
                case XClsType.SFCls:
                    if (GeomType == GeomType.Pnt || GeomType == GeomType.Anno)
                    {
                        return geom is GeoPoints || geom is GeoPoint;
                    }
                    if (GeomType == GeomType.Lin)
                    {
                        return geom is IGeoLine || geom is GeoLines;
                    }
                    return geom is GeoPolygon || geom is GeoPolygons;
                case XClsType.ACls:
                    return geom is TextAnno;
                case XClsType.OCls:
                    return true;
                default:
                    return geom != null;
            }
        }

        /// <summary>
        /// 追加一条记录（存几何、属性、参数的副本），返回新ID；几何不合本类时返回0。
        /// 没有参数时取本类几何的默认参数
        /// </summary>
        internal long Append(IGeometry geom, Record rcd, GeomInfo info)
        {
            if (!Accepts(geom))
            {
                return 0;
            }
            GdbRow row = new GdbRow();
            row.Geom = Kind == XClsType.OCls || geom == null ? null : GeomXml.Clone(geom);
            row.Vals = new object[Fields.Count];
            if (rcd != null)
            {
                MapValues(rcd, row.Vals);
            }
            row.Info = info != null ? info.Clone() : DefaultInfo(geom);
            Rows.Add(++LastOid, row);
            Changed();
            return LastOid;
        }

        private GeomInfo DefaultInfo(IGeometry geom)
        {
            switch (Kind)
            {
                case XClsType.SFCls:
                    if (GeomType == GeomType.Pnt || GeomType == GeomType.Anno)
                    {
                        return new PntInfo();
                    }
                    return GeomType == GeomType.Lin ? (GeomInfo)new LinInfo() : new RegInfo();
                case XClsType.ACls:
                    TextAnno anno = geom as TextAnno;
                    return anno.Info != null ? anno.Info.Clone() : new TextAnnInfo { Width = anno.Width, Height = anno.Height, IsHzpl = true };
                default:
                    return null;
            }
        }

        /// <summary>
        /// 追加另一类的记录，返回是否都已追加
        /// </summary>
        internal bool AppendFrom(GdbCls src, IEnumerable<long> ids)
        {
            bool bAll = true;
            foreach (long oid in ids.ToList())
            {
                GdbRow row = src.Row(oid);
                if (row == null || Append(row.Geom, new Record(src.Fields, row.Vals), row.Info) <= 0)
                {
                    bAll = false;
                }
            }
            return bAll;
        }

        /// <summary>
        /// 类的范围：所有几何的外包矩形；空类为全0
        /// </summary>
        internal Rect Range()
        {
            NetTopologySuite.Geometries.Envelope env = new NetTopologySuite.Geometries.Envelope();
            foreach (GdbRow row in Rows.Values)
            {
                if (row.Geom != null)
                {
                    env.ExpandToInclude(NtsGeom.ToNts(row.Geom).EnvelopeInternal);
                }
            }
            return env.IsNull ? new Rect() : new Rect(env.MinX, env.MinY, env.MaxX, env.MaxY);
        }

        /// <summary>
        /// 类的URL：数据库URL[/ds/数据集]/类型/类名
        /// </summary>
        internal string Url(DataBase db)
        {
            string strDs = "";
            GdbFds fds = Store.Fdses.Find(item => item.Id == DsId);
            if (fds != null)
            {
                strDs = "/ds/" + fds.Name;
            }
            return db.URL + strDs + "/" + KindSegment(Kind) + "/" + Name;
        }

        internal static string KindSegment(XClsType kind)
        {
            switch (kind)
            {
                case XClsType.SFCls:
                    return "sfcls";
                case XClsType.ACls:
                    return "acls";
                case XClsType.OCls:
                    return "ocls";
                default:
                    return "cadcls";
            }
        }

        internal IXClsInfo Info()
        {
            switch (Kind)
            {
                case XClsType.SFCls:
                    return new SFClsInfo(DsId, Name, Owner, ModelName);
                case XClsType.ACls:
                    return new AClsInfo(DsId, Name, Owner, AnnType, SrId);
                default:
                    return new XClsInfo(DsId, Name, Owner);
            }
        }

        internal XElement ToXml()
        {
            return new XElement("cls",
                new XAttribute("kind", (int)Kind), new XAttribute("id", Id), new XAttribute("name", Name),
                new XAttribute("alias", AliasName), new XAttribute("ds", DsId), new XAttribute("srid", SrId),
                new XAttribute("geom", (int)GeomType), new XAttribute("ann", (int)AnnType), new XAttribute("owner", Owner),
                new XAttribute("model", ModelName), new XAttribute("scalex", FieldValue.ToText(ScaleX)),
                new XAttribute("scaley", FieldValue.ToText(ScaleY)), new XAttribute("last", LastOid),
                Fields.Items.Select(FieldXml),
                Indexes.Select(idx => new XElement("idx", new XAttribute("type", (int)idx))),
                Rows.Select(item => new XElement("rec", new XAttribute("id", item.Key),
                    GeomXml.Write(item.Value.Geom),
                    item.Value.Info == null ? null : item.Value.Info.ToXml(),
                    item.Value.Vals.Select(val => val == null ? new XElement("v", new XAttribute("nil", 1)) : new XElement("v", FieldValue.ToText(val))))));
        }

        internal static GdbCls FromXml(XElement xe, GdbStore store)
        {
            GdbCls cls = new GdbCls
            {
                Store = store,
                Kind = (XClsType)(int)xe.Attribute("kind"),
                Id = (int)xe.Attribute("id"),
                Name = (string)xe.Attribute("name"),
                AliasName = (string)xe.Attribute("alias"),
                DsId = (int)xe.Attribute("ds"),
                SrId = (int)xe.Attribute("srid"),
                GeomType = (GeomType)(int)xe.Attribute("geom"),
                AnnType = (AnnType)(int)xe.Attribute("ann"),
                Owner = (string)xe.Attribute("owner"),
                ModelName = (string)xe.Attribute("model"),
                ScaleX = (double)xe.Attribute("scalex"),
                ScaleY = (double)xe.Attribute("scaley"),
                LastOid = (long)xe.Attribute("last"),
            };
            foreach (XElement xeFld in xe.Elements("fld"))
            {
                Field fld = FieldFromXml(xeFld);
                fld.Slot = Field.NewSlot();
                cls.Fields.Items.Add(fld);
            }
            foreach (XElement xeIdx in xe.Elements("idx"))
            {
                cls.Indexes.Add((SIndexType)(int)xeIdx.Attribute("type"));
            }
            foreach (XElement xeRec in xe.Elements("rec"))
            {
                GdbRow row = new GdbRow();
                row.Geom = GeomXml.Read(xeRec.Elements().FirstOrDefault(item => item.Name != "v" && item.Name != "info"));
                row.Info = GeomInfo.FromXml(xeRec.Element("info"));
                row.Vals = xeRec.Elements("v").Select((xeVal, i) => xeVal.Attribute("nil") != null ? null
                    : FieldValue.Convert(cls.Fields.Items[i].FieldType, xeVal.Value)).ToArray();
                cls.Rows.Add((long)xeRec.Attribute("id"), row);
            }
            return cls;
        }

        private static XElement FieldXml(Field fld)
        {
            XElement xe = new XElement("fld", new XAttribute("name", fld.FieldName), new XAttribute("type", (int)fld.FieldType),
                new XAttribute("len", fld.FieldLength), new XAttribute("msk", fld.MskLength), new XAttribute("pt", fld.PointLength),
                new XAttribute("ptc", fld.PtcPosition), new XAttribute("edit", fld.Editable));
            ExtField ext = fld.GetExtField();
            if (ext != null)
            {
                xe.Add(new XAttribute("isnull", FieldValue.ToText(ext.IsNull)));
                if (ext.Alias != null)
                {
                    xe.Add(new XAttribute("alias", ext.Alias));
                }
                if (ext.DefVal != null)
                {
                    xe.Add(new XAttribute("def", FieldValue.ToText(ext.DefVal)));
                }
            }
            return xe;
        }

        private static Field FieldFromXml(XElement xe)
        {
            Field fld = new Field
            {
                FieldName = (string)xe.Attribute("name"),
                FieldType = (FieldType)(int)xe.Attribute("type"),
                FieldLength = (int)xe.Attribute("len"),
                MskLength = (int)xe.Attribute("msk"),
                PointLength = (int)xe.Attribute("pt"),
                PtcPosition = (int)xe.Attribute("ptc"),
                Editable = (int)xe.Attribute("edit"),
            };
            if (xe.Attribute("isnull") != null)
            {
                ExtField ext = new ExtField(fld.FieldType, (int)xe.Attribute("isnull"));
                ext.Alias = (string)xe.Attribute("alias");
                ext.DefVal = (string)xe.Attribute("def");
                fld.SetExtField(ext);
            }
            return fld;
        }
    }

    /// <summary>
    /// 一个地理数据库的内容；有文件路径的库写到该文件
    /// </summary>
    internal class GdbStore
    {
        internal readonly string Path;
        internal readonly SpatialRefMng SRefs = new SpatialRefMng();
        internal readonly List<GdbFds> Fdses = new List<GdbFds>();
        internal readonly List<GdbCls> Classes = new List<GdbCls>();
        private readonly Dictionary<XClsType, int> m_lastIds = new Dictionary<XClsType, int>();
        internal bool Dirty;

        /// <summary>
        /// 是否仍附加在服务器上（分离后不再写文件）
        /// </summary>
        internal bool Attached = true;

        internal GdbStore(string strPath)
        {
            Path = strPath;
            SRefs.Changed = () => Dirty = true;
        }

        /// <summary>
        /// 某种类（或数据集）的新ID：每种各自编号，从1起，不重用
        /// </summary>
        internal int NewId(XClsType kind)
        {
            int nId;
            m_lastIds.TryGetValue(kind, out nId);
            m_lastIds[kind] = ++nId;
            return nId;
        }

        internal GdbCls Find(XClsType kind, int nId)
        {
            return Classes.Find(cls => cls.Kind == kind && cls.Id == nId);
        }

        internal GdbCls Find(XClsType kind, string strName)
        {
            return Classes.Find(cls => cls.Kind == kind && string.Compare(cls.Name, strName, true) == 0);
        }

        /// <summary>
        /// 有改动时写文件（临时库和已分离的库不写）
        /// </summary>
        internal void Save()
        {
            if (Path == null || !Dirty || !Attached)
            {
                return;
            }
            XElement xe = new XElement("gdb",
                m_lastIds.Select(item => new XElement("lastid", new XAttribute("kind", (int)item.Key), new XAttribute("id", item.Value))),
                SRefs.ToXml(),
                Fdses.Select(fds => new XElement("fds", new XAttribute("id", fds.Id), new XAttribute("name", fds.Name), new XAttribute("srid", fds.SrId))),
                Classes.Select(cls => cls.ToXml()));
            xe.Save(Path);
            Dirty = false;
        }

        internal static GdbStore Load(string strPath)
        {
            XElement xe = XElement.Load(strPath);
            GdbStore store = new GdbStore(strPath);
            foreach (XElement xeId in xe.Elements("lastid"))
            {
                store.m_lastIds[(XClsType)(int)xeId.Attribute("kind")] = (int)xeId.Attribute("id");
            }
            store.SRefs.Load(xe.Element("srefs"));
            foreach (XElement xeFds in xe.Elements("fds"))
            {
                store.Fdses.Add(new GdbFds { Id = (int)xeFds.Attribute("id"), Name = (string)xeFds.Attribute("name"), SrId = (int)xeFds.Attribute("srid") });
            }
            foreach (XElement xeCls in xe.Elements("cls"))
            {
                store.Classes.Add(GdbCls.FromXml(xeCls, store));
            }
            return store;
        }
    }
}
