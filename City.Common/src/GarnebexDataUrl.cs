/*
 * Wraps a native URL object reached through a pointer handle, and exposes its checks, parsed parts
 * and formatted forms through calls into Module1. The string constructor creates the native object
 * and marks it as owned. AttachHandle swaps in a pointer from elsewhere and gives up ownership.
 * Equality, hashing and string conversion all go through the Url text, compared without regard to
 * case under the current culture. Dispose releases the native object once, and only when this
 * wrapper owns it.
 */
using System;

namespace City.Common
{
    // 摘要:
    //     City.Common.GarnebexDataUrl 类的实现.
    public class GarnebexDataUrl : IDisposable
    {
        #region 赋值运算符重载

        /// <summary>
        /// 赋值运算符重载，将对象引用赋值给字符串
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static implicit operator string(GarnebexDataUrl url)
        {
            // A null wrapper converts to null rather than throwing, so a null reference can still
            // be assigned to a string.
            if (url == null)
                return null;
            else
                return url.ToString();
        }

        #endregion 赋值运算符重载

        #region 等号运算符重载

        /// <summary>
        /// 判断两个CivDataUrl对象是否相等
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(GarnebexDataUrl left, GarnebexDataUrl right)
        {
            // Object.Equals returns true for the same reference or two nulls. It returns false
            // when only one side is null, and otherwise calls the Equals override below, so
            // comparing with null never reaches a handle.
            return Object.Equals(left, right);
        }

        /// <summary>
        /// 判断两个CivDataUrl对象是否不相等
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(GarnebexDataUrl left, GarnebexDataUrl right)
        {
            return !(left == right);
        }

        #endregion 等号运算符重载

        #region Object 成员重载

        /// <summary>
        /// 若传入参数与当前URL相等返回 true
        /// </summary>
        /// <param name="obj">该参数代表的是被比较的对象</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // An exact type match is required, so an instance of a derived class never equals a
            // base instance, even with the same URL.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            GarnebexDataUrl cur = (GarnebexDataUrl)obj;
            // Both sides pass through the implicit string operator to their Url text and are
            // compared ignoring case, so "A/B" equals "a/b".
            if (System.String.Compare(this, cur, true) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 与 Equals 一致：忽略大小写
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.Url);
        }

        /// <summary>
        /// 返回URL字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Url;
        }

        #endregion Object 成员重载

        #region 类成员

        #region 构造函数

        /// <summary>
        /// 创建空URL
        /// </summary>
        public GarnebexDataUrl()
            : this(null)
        {
        }

        /// <summary>
        /// 由URL字符串创建，句柄由本对象托管
        /// </summary>
        /// <param name="url">URL字符串</param>
        public unsafe GarnebexDataUrl(String url)
        {
            // Pinning the string gives the native constructor a fixed pointer to its characters. A
            // null url, as passed by the parameterless constructor, pins to a null pointer.
            fixed (char* text = url)
            {
                this.handle = Module1.DataUrl_Create(text);
            }
            // Init runs only after the handle exists and marks it as owned, so Dispose will
            // release it.
            this.Init();
        }

        #endregion 构造函数

        #region 特有成员方法

        /// <summary>
        /// 关联外部句柄
        /// </summary>
        /// <param name="handle"></param>
        public unsafe void AttachHandle(Int32 handle)
        {
            // The old handle is released whenever this object owns it, attaching zero included.
            if (this.handleNeedFree)
            {
                if (this.handle != null)
                    Module1.cni(this.handle, 1);
            }
            // The integer is reinterpreted directly as the native pointer, so it must be the
            // address of an existing native URL object; zero stores a null handle.
            this.handle = (CGarnebexDataUrl*)handle;

            // From here the caller keeps ownership: Dispose and later attaches leave this pointer
            // alone, so its lifetime must cover every use of this wrapper.
            this.handleNeedFree = false;
        }

        /// <summary>
        /// 对当前URL（包括server投影链接信息）格式有效性检查(不会检查其物理连接有效性)，
        /// </summary>
        /// <returns></returns>
        public unsafe bool FormatUrl()
        {
            // The native result counts as success only when positive; zero or a negative value
            // yields false.
            if (Module1.dmu(this.handle) > 0)
                return true;
            return false;
        }

        /// <summary>
        /// 拆分当前URL的各组成部分
        /// </summary>
        /// <returns></returns>
        public unsafe bool SplitUrl()
        {
            if (Module1.dmv(this.handle) > 0)
                return true;
            return false;
        }

        #endregion //特有成员方法

        #region 特有成员属性

        /// <summary>
        /// Like the other Is properties, this maps a positive native result to true and anything
        /// else to false.
        /// </summary>
        public unsafe bool IsGDBServer
        {
            get
            {
                if (Module1.dnm(this.handle) > 0)
                    return true;
                return false;
            }
        }

        public unsafe bool IsGDataBase
        {
            get
            {
                if (Module1.dnl(this.handle) > 0)
                    return true;
                return false;
            }
        }

        public unsafe bool IsGDataBaseOrDs
        {
            get
            {
                if (Module1.dnk(this.handle) > 0)
                    return true;
                return false;
            }
        }

        public unsafe bool IsDs
        {
            get
            {
                if (Module1.dnj(this.handle) > 0)
                    return true;
                return false;
            }
        }

        public unsafe bool IsXCls
        {
            get
            {
                if (Module1.dni(this.handle) > 0)
                    return true;
                return false;
            }
        }

        public unsafe bool IsExist
        {
            get
            {
                if (Module1.dnh(this.handle) > 0)
                    return true;
                return false;
            }
        }

        public unsafe bool IsEmpty
        {
            get
            {
                if (Module1.dng(this.handle) > 0)
                    return true;
                return false;
            }
        }

        public unsafe bool IsValid
        {
            get
            {
                if (Module1.dnf(this.handle) > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// The type code passes to and from the native object unchanged.
        /// </summary>
        public unsafe Int32 XClsType
        {
            get
            {
                return Module1.dne(this.handle);
            }
            set
            {
                Module1.dnd(this.handle, value);
            }
        }

        public unsafe String Url
        {
            get
            {
                // The native text at the start of the object is copied into a new managed string,
                // so later native changes do not alter a value already returned.
                return new String(Module1.djn((UrlText*)this.handle));
            }
        }

        public unsafe String GDBServer
        {
            get
            {
                // This and the string properties after it read further text slots at byte offsets
                // 4 through 28 from the handle, four bytes apart, each passed to djn the same way
                // as Url.
                return new String(Module1.djn((UrlText*)((byte*)this.handle + 4)));
            }
        }

        public unsafe String User
        {
            get
            {
                return new String(Module1.djn((UrlText*)((byte*)this.handle + 8)));
            }
        }

        public unsafe String PassWord
        {
            get
            {
                return new String(Module1.djn((UrlText*)((byte*)this.handle + 12)));
            }
        }

        public unsafe String GDataBase
        {
            get
            {
                return new String(Module1.djn((UrlText*)((byte*)this.handle + 16)));
            }
        }

        public unsafe String DsName
        {
            get
            {
                return new String(Module1.djn((UrlText*)((byte*)this.handle + 20)));
            }
        }

        public unsafe String XClsName
        {
            get
            {
                return new String(Module1.djn((UrlText*)((byte*)this.handle + 24)));
            }
        }

        public unsafe String StrXClsType
        {
            get
            {
                return new String(Module1.djn((UrlText*)((byte*)this.handle + 28)));
            }
        }

        public unsafe String FormatGDBServer(bool noPsw)
        {
            // noPsw becomes 1 or 0 for the native call, and each call copies the returned text
            // into a new string; the other Format methods follow the same pattern.
            return new String(Module1.dns(this.handle, noPsw ? 1 : 0));
        }

        public unsafe String FormatGDataBase(bool noPsw)
        {
            return new String(Module1.dnr(this.handle, noPsw ? 1 : 0));
        }

        public unsafe String FormatGDataBaseOrDs(bool noPsw)
        {
            return new String(Module1.dnq(this.handle, noPsw ? 1 : 0));
        }

        public unsafe String FormatDs(bool noPsw)
        {
            return new String(Module1.dnp(this.handle, noPsw ? 1 : 0));
        }

        public unsafe String FormatXCls(bool noPsw)
        {
            return new String(Module1.dno(this.handle, noPsw ? 1 : 0));
        }

        public unsafe String Format(bool bNoPsw)
        {
            return new String(Module1.dnn(this.handle, bNoPsw ? 1 : 0));
        }

        #endregion //特有成员属性

        #endregion 类成员

        #region 内部声明

        #region  变量

        /// <summary>
        /// C++中 CGarnebexDataUrl* 变量句柄
        /// </summary>
        protected unsafe CGarnebexDataUrl* handle = null;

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

        /// <summary>
        /// Both flags start here: the wrapper owns its handle and has not released it yet.
        /// </summary>
        protected void Init()
        {
            this.handleNeedFree = true;
            this.disposed = false;
        }

        /// <summary>
        /// 资源释放的实现函数
        /// </summary>
        /// <param name="disposing">
        /// 为true时说明是资源释放是由IDispose接口供系统主动释放的（System.GC.SuppressFinalize(this) 既
        ///  显式用dispose方法）,这时需要释放所有托管和非托管的资源，   
        ///  为false时是释放非托管资源，这里又是把它转给GC去做的，即这个托管对象被垃圾回收后它会自动调用消
        ///  构函数，这时只需要释放非托管资源</param>
        protected unsafe void DisposeFinalize(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing, so the release below happens at
            // most once.
            if (!this.disposed)
            {
                // Only an owned, non-null handle is released; after AttachHandle the pointer
                // belongs to the caller and is left alone. The disposing argument is not read.
                if (this.handleNeedFree && this.handle != null)
                {
                    // This is the same release call that AttachHandle uses for an owned handle it
                    // replaces.
                    Module1.cni(this.handle, 1);
                }
                this.disposed = true;
            }
        }

        /// <summary>
        /// 释放所占有的非托管资源
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
           
            // The flag is inverted on the way to DisposeFinalize, which ignores it, so both
            // branches release the same way; only the false branch also suppresses finalization
            // here.
            if (disposing)
            {
                DisposeFinalize(false);
            }
            else
            {
                DisposeFinalize(true);
                GC.SuppressFinalize(this);
            }
        }

        #endregion 资源释放

        /// <summary>
        /// 资源释放
        /// </summary>
        public void  Dispose()
        {
            // Dispose(true) takes the branch that does not suppress finalization, so the next line
            // does that step.
            this.Dispose(true);

            System.GC.SuppressFinalize(this);
        }

        #endregion 析构函数

        #endregion 内部声明
    }
}
