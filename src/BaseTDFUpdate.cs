/*
 * Regenerates the tiles in a tile file from the first map of a map document, over a given
 * rectangle and level range, using the MapGIS tile cache. The tile file and the document must both
 * open with a positive result before anything is rendered. On every exit path the tile file is
 * closed, and the document is closed with Close(false) whenever it was used. Progress and failure
 * details go to TDFUpdateLog.
 */
using System;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects;
using MapGIS.GeoMap;


namespace Bridador.BaseGisOper
{
    public class BaseTDFUpdate
    {

        /// <summary>
        /// Returns true only when UpdateTile reports a positive result. A failed open, a document
        /// with no first map, or a non-positive tile result all return false. The levels default to
        /// 0 through 14 and are passed through unchanged.
        /// </summary>
        static public bool UpdateTDF(String strTDFPath, String strMapPath, Rect rect,int nStartLevel = 0,int nEndLevel = 14)
        {
            bool blResult = false;
            MapGIS.GeoMap.Map map = null;
            Document doc = new Document();
            int iRes = -1;
            GeoTileHDF geoTileHDF = new GeoTileHDF();
            // The && short-circuits, so the document is not opened when the tile file fails to
            // open.
            if (geoTileHDF.Open(strTDFPath) > 0 && doc.Open(strMapPath) > 0)
            {
                TDFUpdateLog.writeLogS("底层接口调用开始!");
                // Only map index 0 is rendered into the tiles.
                map = doc.GetMaps().GetMap(0);
                if (map == null)
                {
                    geoTileHDF.Close();
                    doc.Close(false);
                    return blResult;
                }

                MapGIS.GeoMap.GeoGCachDisplayInfo cachDisplayInfo = new GeoGCachDisplayInfo();
                // Tiles are rendered with the forced display hint and with symbols not shown.
                cachDisplayInfo.DisplayHit = MapGIS.GeoMap.DisplayHint.DISPHINT_FORCE;
                cachDisplayInfo.IsShowSymbol = false;

                MapGIS.GeoMap.GeoGTileCache tileCache = new GeoGTileCache();
                // Suppresses the progress display during the tile update.
                tileCache.ShowProgress(false);
                iRes = tileCache.UpdateTile(map, geoTileHDF, cachDisplayInfo, rect, nStartLevel, nEndLevel);
                if (iRes > 0)
                {
                    TDFUpdateLog.writeLogS("底层接口调用成功!");
                    blResult = true;
                }
                else
                {
                    // On failure every input is logged one value per line, in the order tile path,
                    // map path, XMax, XMin, YMax, YMin, start level, end level, so the log must be
                    // read by position.
                    TDFUpdateLog.writeLogS("底层接口调用失败!");
                    TDFUpdateLog.writeLogS(strTDFPath);
                    TDFUpdateLog.writeLogS(strMapPath);
                    TDFUpdateLog.writeLogS(rect.XMax.ToString());
                    TDFUpdateLog.writeLogS(rect.XMin.ToString());
                    TDFUpdateLog.writeLogS(rect.YMax.ToString());
                    TDFUpdateLog.writeLogS(rect.YMin.ToString());
                    TDFUpdateLog.writeLogS(nStartLevel.ToString());
                    TDFUpdateLog.writeLogS(nEndLevel.ToString());
                }
                geoTileHDF.Close();
                doc.Close(false);
            }
            else
            {
                // The tile file is closed here even when its own Open failed.
                geoTileHDF.Close();
            }
            return blResult;
        }
    }


}
