/*
 * Represents a double-precision point whose X and Y live in natively allocated memory reached
 * through m_pPoint, which RectangleD also reads directly. Offsets from System.Drawing Size or
 * SizeF shift the point and return a new instance, leaving the original untouched. Equality
 * compares coordinates by value, so IsEmpty is true for any point at the origin. Dispose frees the
 * native memory once.
 */
using System;
using System.ComponentModel;

namespace City.Common
{
    /// <summary>
    /// City.Common.PointD 类的实现.
    /// </summary>
    public partial class PointD : IDisposable
    {
        #region 变量声明

        /// <summary>
        /// One shared instance at the origin; IsEmpty compares against it by value, not by
        /// reference.
        /// </summary>
        public static readonly PointD Empty = new PointD(0, 0);

        #endregion 变量声明

        #region 等号运算符重载

        /// <summary>
        /// 判断两个PointD对象是否相等
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(PointD left, PointD right)
        {
            // This goes through Equals, so two distinct points with the same coordinates compare
            // equal, and null equals only null.
            return object.Equals(left, right);
        }

        /// <summary>
        /// 判断两个PointD对象是否不相等
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(PointD left, PointD right)
        {
            return !(left == right);
        }

        #endregion 等号运算符重载


        #region 构造函数

        /// <summary>
        /// 由坐标创建点, 点保存在新分配的本地内存中
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public unsafe PointD(double x, double y)
        {
            // Each instance allocates native memory for one CPointD, which Dispose frees; its two
            // fields are then set in place.
            m_pPoint = (CPointD*)Module1.@new((uint)sizeof(CPointD));
            m_pPoint->X = x;
            m_pPoint->Y = y;
        }

        #endregion 构造函数

        #region 加减运算符重载

        /// <summary>
        /// 点加偏移量, sz 为 System.Drawing.Size 或 SizeF
        /// </summary>
        public static PointD operator +(PointD pt, ValueType sz)
        {
            double width, height;
            // Example: the point (1, 2) plus Size(3, 4) gives width 3 and height 4 here, and a new
            // point (4, 6).
            GetOffset(sz, out width, out height);
            return new PointD(pt.X + width, pt.Y + height);
        }

        /// <summary>
        /// 点减偏移量, sz 为 System.Drawing.Size 或 SizeF
        /// </summary>
        public static PointD operator -(PointD pt, ValueType sz)
        {
            double width, height;
            GetOffset(sz, out width, out height);
            return new PointD(pt.X - width, pt.Y - height);
        }

        /// <summary>
        /// Accepts the boxed struct as either SizeF or Size and widens its width and height to
        /// double; any other value, including null, throws ArgumentException.
        /// </summary>
        private static void GetOffset(ValueType sz, out double width, out double height)
        {
            if (sz is System.Drawing.SizeF)
            {
                System.Drawing.SizeF sizeF = (System.Drawing.SizeF)sz;
                width = sizeF.Width;
                height = sizeF.Height;
            }
            else if (sz is System.Drawing.Size)
            {
                System.Drawing.Size size = (System.Drawing.Size)sz;
                width = size.Width;
                height = size.Height;
            }
            else
            {
                throw new ArgumentException("偏移量应为 Size 或 SizeF", "sz");
            }
        }

        #endregion 加减运算符重载
        #region 类成员

        #region 特有成员属性

        [Browsable(false)]
        public bool IsEmpty
        {
            // Uses ==, which compares coordinates, so a separately created point at (0, 0) also
            // reports empty.
            get { return this == Empty; }
        }

        public unsafe double X
        {
            get
            {
                // Reads straight from native memory; after Dispose the pointer is null, so X and Y
                // must not be used.
                return m_pPoint->X;
            }
            set
            {
                m_pPoint->X = value;
            }
        }

        public unsafe double Y
        {
            get
            {
                return m_pPoint->Y;
            }
            set
            {
                m_pPoint->Y = value;
            }
        }

        #endregion  特有成员属性

        #region 特有成员方法

        /// <summary>
        /// Add and AddOffset, like Subtract and SubtractOffset, are named forms of the operators
        /// and give the same result.
        /// </summary>
        public static PointD Add(PointD pt, ValueType sz)
        {
            return pt + sz;
        }

        public static PointD AddOffset(PointD pt, ValueType sz)
        {
            return pt + sz;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // An exact type match is required, so a derived instance never equals a PointD.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            PointD cur = (PointD)obj;
            return (this.X == cur.X) && (this.Y == cur.Y);
        }

        public override int GetHashCode()
        {
            // Only X feeds the hash; equal points still hash alike because Equals also requires
            // equal X.
            return this.X.GetHashCode();
        }

        public static PointD Subtract(PointD pt, ValueType sz)
        {
            return pt - sz;
        }

        public static PointD SubtractOffset(PointD pt, ValueType sz)
        {
            return pt - sz;
        }

        public override string ToString()
        {
            return string.Format("X={0}, Y={1}", this.X, this.Y);
        }

        #endregion 特有成员方法

        #endregion 类成员

        #region 内部声明

        #region 变量

        /// <summary>
        /// This field is internal so that RectangleD can pass this native point to its containment
        /// check.
        /// </summary>
        internal unsafe CPointD* m_pPoint;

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
            // Both branches end in FreePoint, which nulls the pointer, so disposing a second time
            // frees nothing.
            if (disposing)
            {
                ReleasePoint();
            }
            else
            {
                FreePoint();
            }
        }

        /// <summary>
        /// 释放点所占资源
        /// </summary>
        private void ReleasePoint()
        {
            FreePoint();
        }

        /// <summary>
        /// 释放所占有的非托管资源
        /// </summary>
        private unsafe void FreePoint()
        {
            if (m_pPoint != null)
            {
                Module1.delete(m_pPoint);
                m_pPoint = null;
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
