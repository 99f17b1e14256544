/*
 * Holds one process-wide IApplication that any code can set and read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using MapGIS.PluginEngine;

namespace Bridador.BasePluginEngine
{
    public static class BridadorPluginEngine
    {
        public static IApplication m_app { get; set; }
    }
}
