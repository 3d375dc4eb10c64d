/*
 * Represents a double-precision width and height held in native memory through m_pSize. Addition
 * and subtraction work component by component and return new instances. A SizeD converts
 * explicitly to a PointD, with width as X and height as Y. Equality compares both values, so
 * IsEmpty holds for any zero size, and Dispose frees the native memory once.
 */
using System;
using System.ComponentModel;

namespace City.Common
{
    /// <summary>
    /// City.Common.SizeD 类的实现.
    /// </summary>
    public partial class SizeD : IDisposable
    {
        #region 变量声明

        /// <summary>
        /// A shared zero size that IsEmpty uses for a value comparison.
        /// </summary>
        public static readonly SizeD Empty = new SizeD(0, 0);

        #endregion 变量声明

        #region 等号运算符重载

        /// <summary>
        /// 判断两个SizeD对象是否相等
        /// </summary>
        /// <param name="sz1"></param>
        /// <param name="sz2"></param>
        /// <returns></returns>
        public static bool operator ==(SizeD sz1, SizeD sz2)
        {
            // Routed through Object.Equals, so null equals only null, and two instances with the
            // same width and height are equal.
            return object.Equals(sz1, sz2);
        }

        /// <summary>
        /// 判断两个SizeD对象是否不相等
        /// </summary>
        /// <param name="sz1"></param>
        /// <param name="sz2"></param>
        /// <returns></returns>
        public static bool operator !=(SizeD sz1, SizeD sz2)
        {
            return !(sz1 == sz2);
        }

        #endregion 等号运算符重载

        #region 构造函数

        /// <summary>
        /// 由宽高创建尺寸, 尺寸保存在新分配的本地内存中
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public unsafe SizeD(double width, double height)
        {
            // Allocates one native CSizeD per instance, which Dispose frees, and writes both
            // values into it.
            m_pSize = (CSizeD*)Module1.@new((uint)sizeof(CSizeD));
            m_pSize->Width = width;
            m_pSize->Height = height;
        }

        #endregion 构造函数

        #region 类成员

        public static SizeD operator -(SizeD sz1, SizeD sz2)
        {
            // Example: (5, 3) minus (2, 1) gives a new SizeD of (3, 2), and neither operand
            // changes.
            return new SizeD(sz1.Width - sz2.Width, sz1.Height - sz2.Height);
        }

        public static SizeD operator +(SizeD sz1, SizeD sz2)
        {
            return new SizeD(sz1.Width + sz2.Width, sz1.Height + sz2.Height);
        }

        public static explicit operator PointD(SizeD size)
        {
            // Width becomes X and height becomes Y in a new point with its own native memory.
            return new PointD(size.Width, size.Height);
        }

        #region 特有成员属性

        [Browsable(false)]
        public bool IsEmpty
        {
            get { return this == Empty; }
        }

        public unsafe double Height
        {
            get
            {
                return m_pSize->Height;
            }
            set
            {
                m_pSize->Height = value;
            }
        }

        public unsafe double Width
        {
            get
            {
                // Reads native memory directly; after Dispose m_pSize is null, so Width and Height
                // must not be used.
                return m_pSize->Width;
            }
            set
            {
                m_pSize->Width = value;
            }
        }

        #endregion  特有成员属性

        #region 特有成员方法

        public static SizeD Add(SizeD sz1, SizeD sz2)
        {
            return sz1 + sz2;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // An exact type match is required, so a derived instance never equals a SizeD.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            SizeD cur = (SizeD)obj;
            return ((this.Width == cur.Width) && (this.Height == cur.Height));
        }

        public override int GetHashCode()
        {
            // Only Width feeds the hash; equal sizes still hash alike because Equals also requires
            // equal Width.
            return this.Width.GetHashCode();
        }

        public static SizeD Subtract(SizeD sz1, SizeD sz2)
        {
            return sz1 - sz2;
        }

        public PointD ToPointD()
        {
            // Uses the explicit conversion above, so it returns a new PointD.
            return (PointD)this;
        }

        public override string ToString()
        {
            return string.Format("Width={0}, Height={1}", this.Width, this.Height);
        }

        #endregion 特有成员方法

        #endregion 类成员

        #region 内部声明

        #region 变量

        internal unsafe CSizeD* m_pSize;

        #endregion 变量

        #region 析构函数

        /// <summary>
        /// 判作需要释放所占有资源的实现函数
        /// </summary>
        /// <param name="disposing">
        /// 为true时说明是资源释放是由IDispose接口供系统主动释放的（System.GC.SuppressFinalize(this) 既
        ///  显式用dispose方法）,这时需要释放所有托管和非托管的资源，   
        ///  为false时是释放非托管资源，这里又是把它转给GC去做的，即这个托管对象被垃圾回收后它会自动调用消
        ///  构函数，这时只需要释放非托管资源</param>
        protected unsafe virtual void Dispose(bool disposing)
        {
            // Both branches reach FreeSize, which nulls m_pSize, so a second Dispose frees
            // nothing.
            if (disposing)
            {
                ReleaseSize();
            }
            else
            {
                FreeSize();
            }
        }

        /// <summary>
        /// 释放尺寸所占资源
        /// </summary>
        private void ReleaseSize()
        {
            FreeSize();
        }

        /// <summary>
        /// 释放所占有的非托管资源
        /// </summary>
        private unsafe void FreeSize()
        {
            if (m_pSize != null)
            {
                Module1.delete(m_pSize);
                m_pSize = null;
            }
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            System.GC.SuppressFinalize(this);
        }

        #endregion 析构函数

        #endregion 内部声明
    }
}
