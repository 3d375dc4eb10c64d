using System;

namespace City.Common
{
    /// <summary>
    /// City.Common.GarnebexFontLib类的实现.
    /// 与CityMedia 中字体相关的操作在此类中完成.
    /// </summary>
    public partial class GarnebexFontLib : IDisposable
    {
        #region 类成员

        #region 构造函数

        /// <summary>
        /// 创建指定类型的字体库，句柄由本对象托管
        /// </summary>
        /// <param name="type">字体库类型</param>
        public unsafe GarnebexFontLib(FontLibType type)
        {
            this.handle = Module1.FontLib_Create((int)type);
            this.Init();
        }

        #endregion 构造函数

        #region 特有成员方法

        public unsafe void Open()
        {
            // Open and Close act directly on the native font library handle; they do nothing about
            // ownership or disposal state.
            Module1.dnu(this.handle);
        }

        public unsafe void Close()
        {
            Module1.dnt(this.handle);
        }

        #endregion //特有成员方法

        #endregion 类成员

        #region 内部声明

        #region  变量

        /// <summary>
        /// C++中 CMapFontLib* 变量句柄
        /// </summary>
        protected unsafe CMapFontLib* handle = null;

        /// <summary>
        /// handle是否被托管对象托管
        /// </summary>
        protected bool handleNeedFree;

        /// <summary>
        /// 资源是否被释放
        /// </summary>
        protected bool disposed;

        #endregion 变量

	    #region 析构函数

        #region 资源释放

        protected void Init()
        {
            // New instances own their handle until disposal; disposed starts false.
            this.handleNeedFree = true;
            this.disposed = false;
        }

        /// <summary>
        /// Releases the native font library when this object owns it; later calls do nothing.
        /// </summary>
        protected unsafe void DisposeFinalize(bool disposing)
        {
            if (!this.disposed)
            {
                if (this.handleNeedFree && this.handle != null)
                {
                    Module1.FontLib_Release(this.handle);
                }
                this.handle = null;
                this.disposed = true;
            }
        }

        /// <summary>
        /// 释放所占有的非托管资源
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is inverted before it reaches DisposeFinalize, which releases the
            // library the same way whichever value it gets.
            if (disposing)
            {
                DisposeFinalize(false);
            }
            else
            {
                DisposeFinalize(true);
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // Called after Dispose(true) so the finalizer does not release the native font library
            // again.
            System.GC.SuppressFinalize(this);
        }

        #endregion 资源释放

        #endregion 析构函数

        #endregion 内部声明
    }
}
