/*
 * Writes a throwaway publish XML file and checks how map entries and tile entries are saved into
 * it, listed, read back and deleted. Save, read and delete take the file path on each call, so the
 * tests follow one file through the whole sequence. The result codes are compared exactly, and the
 * codes differ between calls: repeating a map save returns 0, while repeating a tile save returns
 * -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Bridador.BaseGisOper;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    public class MapPublishTests
    {
        static string NewPublishXml()
        {
            // Each call gets its own directory named with a fresh GUID, so tests never share a
            // file.
            string dir = Path.Combine(Path.GetTempPath(), "bgo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "publish.xml");
            // A minimal skeleton whose subnode named Map holds the entries; the refusal test
            // overwrites it without that node.
            File.WriteAllText(path, "<datacenter><root><subnode name=\"Map\"/></root></datacenter>");
            return path;
        }

        [Fact]
        public void MapAndTileEntriesAreSavedListedAndDeleted()
        {
            string xml = NewPublishXml();
            CMapConfig cfg = new CMapConfig { isLocalData = false, serverName = "svr", userName = "u", password = "p" };
            List<string> maps = new List<string> { @"D:\pub\city.mapx", @"D:\pub\town.mapx" };
            // Returns 1 when entries are added; the repeated call below adds nothing and returns
            // 0.
            Assert.Equal(1, BaseMapOper.PublishMap_SaveXmlConfigMap(cfg, xml, maps));
            // entries already present are not added again
            Assert.Equal(0, BaseMapOper.PublishMap_SaveXmlConfigMap(cfg, xml, maps));
            Assert.Equal(1, BaseMapOper.PublishMap_SaveXmlConfigHDF(xml, new List<string> { @"D:\tiles\city" }));
            // Saving the same tile directory again returns -1, unlike the 0 for a repeated map
            // save.
            Assert.Equal(-1, BaseMapOper.PublishMap_SaveXmlConfigHDF(xml, new List<string> { @"D:\tiles\city" }));

            XmlNodeList nodes = BaseMapOper.PublishMap_ReadXmlConfigMapNode(xml);
            // Both maps and the tile entry come back in one list, in the order they were saved.
            Assert.Equal(3, nodes.Count);
            Assert.Equal("city.mapx", nodes[0].Attributes["name"].Value);
            // The entry keeps a path of the form /Map/ plus the file name, and its config is
            // stored as JSON text.
            Assert.Equal("/Map/town.mapx", nodes[1].SelectSingleNode("Path").InnerText);
            Assert.Contains("\"isLocalData\":false", nodes[1].SelectSingleNode("MapCfgAtt").InnerText);
            // A tile entry is named after the last directory segment, and its tilePath is the
            // parent directory.
            Assert.Equal("city", nodes[2].Attributes["name"].Value);
            Assert.Equal(@"D:\tiles", nodes[2].SelectSingleNode("tilePath").InnerText);
            // The map list gives back the full paths that were saved, in the same order.
            Assert.Equal(maps, BaseMapOper.PublishMap_GetMap(xml));

            Assert.Equal(1, BaseMapOper.PublishMap_DeleteMapNode(xml, "city.mapx"));
            // Deleting a name that is already gone returns -1.
            Assert.Equal(-1, BaseMapOper.PublishMap_DeleteMapNode(xml, "city.mapx"));
            Assert.Equal(new List<string> { @"D:\pub\town.mapx" }, BaseMapOper.PublishMap_GetMap(xml));
        }

        [Fact]
        public void MissingFileOrMapNodeIsRefused()
        {
            string xml = NewPublishXml();
            // Leaves a root without the Map subnode, so every call that needs that node is
            // refused.
            File.WriteAllText(xml, "<datacenter><root/></datacenter>");
            List<string> maps = new List<string> { @"D:\pub\city.mapx" };
            Assert.Equal(-1, BaseMapOper.PublishMap_SaveXmlConfigMap(new CMapConfig(), xml, maps));
            // A path that does not exist gives -1 from a save and null from a read.
            Assert.Equal(-1, BaseMapOper.PublishMap_SaveXmlConfigHDF(xml + ".none", maps));
            Assert.Null(BaseMapOper.PublishMap_ReadXmlConfigMapNode(xml));
            Assert.Null(BaseMapOper.PublishMap_GetMap(xml + ".none"));
            Assert.Equal(-1, BaseMapOper.PublishMap_DeleteMapNode(xml, "city.mapx"));
        }
    }
}
