using System;
using System.Collections.Generic;

using City.Data;
using City.Data.Mobile;
using City.Common;
using System.Data.SQLite;

namespace City.Data.Convert.Mobile
{
    /// <summary>
    /// 图层配置。
    /// </summary>
    public class MobileConvertLayerOption
    {
        /// <summary>
        /// 初始化配置。
        /// </summary>
        /// <param name="mapLayer">地图图层。</param>
        public MobileConvertLayerOption(MapLayer mapLayer)
        {
            // The layer is stored as given and the field is readonly, so one option always belongs
            // to one layer.
            MapLayer = mapLayer;
        }

        #region 对外属性。

        /// <summary>
        /// 地图图层。
        /// </summary>
        public readonly MapLayer MapLayer;

        /// <summary>
        /// 图层编号。
        /// </summary>
        public short LayerId = 0;

        /// <summary>
        /// 符号比例换算尺。
        /// </summary>
        public double SymbolScale;

        /// <summary>
        /// 需要输出属性。
        /// </summary>
        public bool NeedAtt = false;

        /// <summary>
        /// 输出属性的字段名称。
        /// 把需要输出的字段名称用 , 分开。
        /// 如果为空，输出所有字段。
        /// </summary>
        public string IncludeFields = null;
        
        #endregion

        #region 内部变量。

        /// <summary>
        /// Per-layer working state lives on the option itself, so the same instance should not be
        /// shared by two conversions running at once.
        /// </summary>
        internal string attributeTableName;
        /// <summary>
        /// Stays null until filled in; code reading these fields must allow for null as well as
        /// empty arrays.
        /// </summary>
        internal string[] attributeFieldNames = null;
        internal int[] attributeFieldIndexs = null;
        internal List<MobileModel> relatedModels = null;
        internal List<short> relatedLevels = null;
        internal string[] labelFields = null;
        internal DynamicLabelItem[] labelItems = null;

        #endregion
    }

    /// <summary>
    /// 转换配置。
    /// </summary>
    public class MobileConvertOption
    {
        /// <summary>
        /// 初始化配置。
        /// </summary>
        /// <param name="map">地图。</param>
        public MobileConvertOption(Map map)
        {
            // The map reference is stored as given; a null map is accepted here and not checked.
            Map = map;
        }

        /// <summary>
        /// 图层配置。
        /// </summary>
        public readonly List<MobileConvertLayerOption> LayerOptions = new List<MobileConvertLayerOption>();

        /// <summary>
        /// 地图路径。
        /// </summary>
        public string MapPath = null;

        /// <summary>
        /// 保存路径。
        /// </summary>
        public string SavePath = null;

        /// <summary>
        /// 生成地图压缩包。
        /// </summary>
        public bool NeedCompress = false;

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name = null;

        /// <summary>
        /// 级别数量。
        /// </summary>
        public short Level = 15;


        #region 内部变量。

        /// <summary>
        /// Set only through the constructor and never reassigned here, so a converter reading
        /// LayerOptions always sees the map passed when the option was created.
        /// </summary>
        internal readonly Map Map = null;

        #endregion
    }

    /// <summary>
    /// 生成日志的处理函数。
    /// </summary>
    /// <param name="logItem">日志项。</param>
    public delegate void MobileConverterLog(MobileConverterLogItem logItem);

    /// <summary>
    /// 生成结束后调用的代理。
    /// </summary>
    /// <param name="succeed">是否成功。</param>
    public delegate void MobileConverterDone(bool succeed);

    /// <summary>
    /// 日志等级。
    /// </summary>
    public enum MobileConverterLogLevel
    {
        /// <summary>
        /// 普通信息。
        /// </summary>
        Log,

        /// <summary>
        /// 状态信息。
        /// </summary>
        Status,

        /// <summary>
        /// 警告信息。
        /// </summary>
        Warning,

        /// <summary>
        /// 异常信息。
        /// </summary>
        Error,
    }
}
