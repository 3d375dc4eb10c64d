/*
 * Represents a double-precision rectangle stored in native memory through m_pRect. Position and
 * size are read and written in place, while edges, containment, equality, inflation, intersection
 * and union come from native calls. The static Inflate and Intersect copy their first input and
 * work on the copy, while the instance forms change this rectangle. FromLTRB and the D_RECT and
 * envelope conversions translate between edge coordinates and position plus size, and the
 * finalizer releases the native memory.
 */
using System;
using System.ComponentModel;

namespace City.Common
{
    /// <summary>
    /// City.Common.RectangleD 类的实现.
    /// </summary>
    public partial class RectangleD
    {
        #region 变量声明

        /// <summary>
        /// A shared zero rectangle; IsEmpty compares against it through the native equality check.
        /// </summary>
        public static readonly RectangleD Empty = new RectangleD(0, 0, 0, 0);

        #endregion 变量声明

        #region 等号运算符重载

        /// <summary>
        /// 判断两个RectangleD对象是否相等
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(RectangleD left, RectangleD right)
        {
            return object.Equals(left, right);
        }

        /// <summary>
        /// 判断两个RectangleD对象是否不相等
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(RectangleD left, RectangleD right)
        {
            return !(left == right);
        }

        #endregion 等号运算符重载

        #region 构造函数

        /// <summary>
        /// 由位置和尺寸创建矩形, 矩形保存在新分配的本地内存中
        /// </summary>
        public unsafe RectangleD(double x, double y, double width, double height)
        {
            // Each instance owns one natively allocated CRectD, which the finalizer below frees.
            m_pRect = (CRectD*)Module1.@new((uint)sizeof(CRectD));
            m_pRect->X = x;
            m_pRect->Y = y;
            m_pRect->Width = width;
            m_pRect->Height = height;
        }

        /// <summary>
        /// 复制矩形
        /// </summary>
        public RectangleD(RectangleD rect)
            : this(rect.X, rect.Y, rect.Width, rect.Height)
        {
        }

        /// <summary>
        /// 释放矩形所占的本地内存
        /// </summary>
        unsafe ~RectangleD()
        {
            // This runs when the garbage collector finalizes the object, and returns the native
            // rectangle through the same delete that PointD and SizeD use.
            Module1.delete(m_pRect);
            m_pRect = null;
        }

        #endregion 构造函数

        #region 类成员

        #region 特有成员属性

        [Browsable(false)]
        public unsafe double Bottom
        {
            // Bottom, Left, Right and Top are read-only and computed by native calls from the
            // stored rectangle; ToDRECT and ToEnvelope rely on them.
            get { return Module1.dti(m_pRect); }
        }

        public unsafe double Height
        {
            get
            {
                return m_pRect->Height;
            }
            set
            {
                m_pRect->Height = value;
            }
        }

        [Browsable(false)]
        public bool IsEmpty
        {
            get { return this == Empty; }
        }

        [Browsable(false)]
        public unsafe double Left
        {
            get { return Module1.dth(m_pRect); }
        }

        [Browsable(false)]
        public PointD Location
        {
            // Each read returns a fresh PointD, so changing the returned point's X or Y does not
            // move the rectangle; assign Location to move it.
            get { return new PointD(this.X, this.Y); }
            set
            {
                this.X = value.X;
                this.Y = value.Y;
            }
        }

        [Browsable(false)]
        public unsafe double Right
        {
            get { return Module1.dtg(m_pRect); }
        }

        [Browsable(false)]
        public SizeD Size
        {
            // As with Location, each read returns a fresh SizeD, and assignment copies the width
            // and height in.
            get { return new SizeD(this.Width, this.Height); }
            set
            {
                this.Width = value.Width;
                this.Height = value.Height;
            }
        }

        [Browsable(false)]
        public unsafe double Top
        {
            get { return Module1.dtf(m_pRect); }
        }

        public unsafe double Width
        {
            get
            {
                return m_pRect->Width;
            }
            set
            {
                m_pRect->Width = value;
            }
        }

        public unsafe double X
        {
            get
            {
                return m_pRect->X;
            }
            set
            {
                m_pRect->X = value;
            }
        }

        public unsafe double Y
        {
            get
            {
                return m_pRect->Y;
            }
            set
            {
                m_pRect->Y = value;
            }
        }

        #endregion 特有成员属性

        #region 特有成员方法

        public unsafe bool Contains(double x, double y)
        {
            // Each Contains overload passes its argument to the native check and maps any nonzero
            // result to true.
            if (Module1.dte(m_pRect, x, y) != 0)
            {
                return true;
            }
            return false;
        }

        public unsafe bool Contains(RectangleD rect)
        {
            // The argument's own native pointer is passed, so a null rectangle throws
            // NullReferenceException before the native call.
            if (Module1.dte(m_pRect, rect.m_pRect) != 0)
            {
                return true;
            }
            return false;
        }

        public unsafe bool Contains(PointD pt)
        {
            if (Module1.dte(m_pRect, pt.m_pPoint) != 0)
            {
                return true;
            }
            return false;
        }

        public override unsafe bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            RectangleD cur = (RectangleD)obj;
            // The native comparison of the two rectangles decides equality, not a comparison of
            // the four properties here.
            if (Module1.dtd(this.m_pRect, cur.m_pRect) != 0)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return this.X.GetHashCode();
        }

        public static RectangleD Inflate(RectangleD rect, double x, double y)
        {
            RectangleD destRect = null;
            // The copy constructor allocates new native memory, so inflating destRect leaves rect
            // as it was.
            destRect = new RectangleD(rect);

            destRect.Inflate(x, y);

            return destRect;
        }

        public unsafe void Inflate(double x, double y)
        {
            Module1.dtc(m_pRect, x, y);
        }

        public void Inflate(SizeD size)
        {
            // Width is used as the x amount and height as the y amount.
            this.Inflate(size.Width, size.Height);
        }

        public static RectangleD Intersect(RectangleD a, RectangleD b)
        {
            RectangleD destRect = null;
            // a is copied and the copy is intersected with b, so a is left as it was and a new
            // rectangle is returned.
            destRect = new RectangleD(a);

            destRect.Intersect(b);

            return destRect;
        }

        public unsafe void Intersect(RectangleD rect)
        {
            // Changes this rectangle in place through the native call; the static Intersect works
            // on a copy instead.
            Module1.dtb(m_pRect, rect.m_pRect);
        }

        public unsafe bool IntersectsWith(RectangleD rect)
        {
            if (Module1.dta(m_pRect, rect.m_pRect) != 0)
            {
                return true;
            }
            return false;
        }

        public void Offset(double x, double y)
        {
            // Moves the position only and keeps width and height. Example: X=1, Y=2 offset by (3,
            // 4) gives X=4, Y=6.
            this.X = this.X + x;
            this.Y = this.Y + y;
        }

        public void Offset(PointD pos)
        {
            Offset(pos.X, pos.Y);
        }

        public override string ToString()
        {
            return string.Format("X={0}, Y={1}, Width={2}, Height={3}", new object[] { this.X, this.Y, this.Width, this.Height });
        }

        public static unsafe RectangleD Union(RectangleD a, RectangleD b)
        {
            RectangleD destRect = null;
            destRect = new RectangleD(a);
            // destRect, a copy of a, is passed first to the native call with a and b after it, and
            // it is the rectangle returned.
            Module1.dsz(destRect.m_pRect, a.m_pRect, b.m_pRect);

            return destRect;
        }

        #endregion 特有成员方法

        #region

        /// <summary>
        /// 由D_RECT创建对象
        /// </summary>
        /// <param name="rc"></param>
        /// <returns></returns>
        public static unsafe RectangleD FromDRECT(D_RECT* rc)
        {
            return RectangleD.FromLTRB(rc->Left, rc->Top, rc->Right, rc->Bottom);
        }

        /// <summary>
        /// 由RectEnvelope创建对象
        /// </summary>
        /// <param name="envelope"></param>
        /// <returns></returns>
        public static unsafe RectangleD FromEnvelope(RectEnvelope* envelope)
        {
            // MinX and MinY serve as left and top, and MaxX and MaxY as right and bottom.
            return RectangleD.FromLTRB(envelope->MinX, envelope->MinY,
                envelope->MaxX, envelope->MaxY);
        }

        public static RectangleD FromLTRB(double left, double top, double right, double bottom)
        {
            // Width and height are the edge differences. Example: left 1, top 2, right 4, bottom 6
            // gives X=1, Y=2, Width=3, Height=4; a right edge below left gives a negative width.
            return new RectangleD(left, top, right - left, bottom - top);
        }

        public unsafe void ToDRECT(D_RECT* rc)
        {
            // The edges come from the natively computed Left, Right, Top and Bottom; the caller
            // supplies a writable D_RECT.
            rc->Left = this.Left;
            rc->Right = this.Right;
            rc->Top = this.Top;
            rc->Bottom = this.Bottom;
        }

        public unsafe void ToEnvelope(RectEnvelope* envelope)
        {
            // MinX and MaxX take Left and Right, and MinY and MaxY take Top and Bottom, mirroring
            // FromEnvelope.
            envelope->MinX = this.Left;
            envelope->MaxX = this.Right;
            envelope->MinY = this.Top;
            envelope->MaxY = this.Bottom;
        }

        #endregion

        #endregion 类成员

        #region 内部声明

        #region 变量

        /// <summary>
        /// This field is internal so another rectangle's native pointer can be passed in Contains,
        /// Intersect, IntersectsWith, Equals and Union.
        /// </summary>
        internal unsafe CRectD* m_pRect;

        #endregion 变量

        #endregion 内部声明
    }
}
