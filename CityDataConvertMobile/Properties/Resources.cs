namespace City.Data.Convert.Mobile.Properties
{
    using System;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// 强类型资源类，用于查找本地化的字符串等。
    /// Holds the SQL scripts that create the mobile database's main tables.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// 返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("City.Data.Convert.Mobile.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// 使用此强类型资源类，为所有资源查找重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// 创建 mpdb_dispinfo 表，并插入点、线、区符号缓冲的 1、2、3 行。
        /// </summary>
        internal static string mpdb_dispinfo
        {
            get { return ResourceManager.GetString("mpdb_dispinfo", resourceCulture); }
        }

        /// <summary>
        /// 创建 mpdb_fcls 表 (图层)。
        /// </summary>
        internal static string mpdb_fcls
        {
            get { return ResourceManager.GetString("mpdb_fcls", resourceCulture); }
        }

        /// <summary>
        /// 创建 mpdb_fldinf 表 (字段)。
        /// </summary>
        internal static string mpdb_fldinf
        {
            get { return ResourceManager.GetString("mpdb_fldinf", resourceCulture); }
        }

        /// <summary>
        /// 创建 mpdb_gdbinfo 表 (级数、范围)。
        /// </summary>
        internal static string mpdb_gdbinfo
        {
            get { return ResourceManager.GetString("mpdb_gdbinfo", resourceCulture); }
        }

        /// <summary>
        /// 创建 mpdb_geodata 表 (矢量瓦片)。
        /// </summary>
        internal static string mpdb_geodata
        {
            get { return ResourceManager.GetString("mpdb_geodata", resourceCulture); }
        }

        /// <summary>
        /// 创建 mpdb_geodata1 表。
        /// </summary>
        internal static string mpdb_geodata1
        {
            get { return ResourceManager.GetString("mpdb_geodata1", resourceCulture); }
        }
    }
}
