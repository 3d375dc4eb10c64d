/*
 * Treats a space class as a device identified by its URL. Equality, the hash code and ordering all
 * compare Url, and ToString shows NameWithoutSuffix. The constructors only pass their arguments to
 * SpaceClass.
 */
using System;

namespace City.Data
{
    public class Device : SpaceClass
    {
        //private 新建构造返回空的Device时不行，因此使用public
        public Device(string url) : base(url)
        {
        }

        public Device(IntPtr pCObjectSpace)
            : base(pCObjectSpace)
        {
        }

        public Device(GDataBase gdb, SpaceType clstype, string name)
            : base(gdb, clstype, name)
        {
        }

        public Device(GDataBase gdb, int clsID)
            : base(gdb, clsID)
        {
        }

        public Device()
            : base()
        {
        }

        public override string ToString()
        {
            return this.NameWithoutSuffix;
        }

        #region equality impl
        public static bool Equals(Device devA, Device devB)
        {
            // Two nulls are equal; otherwise the non-null side does the comparing, so a single
            // null gives false.
            if (devA==null && devB==null)
                return true;
            if (devA != null)
                return devA.Equals(devB);
            return devB.Equals(devA);
        }
        public virtual bool Equals(Device dev)
        {
            if (dev == null)
                return false;
            return this.Url.Equals(dev.Url);
        }
        /// <summary>
        /// False for null and for any argument whose exact type is not Device, subclasses included.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if(obj == null || String.CompareOrdinal(obj.GetType().FullName, "City.Data.Device") != 0)
                return false;
            return this.Equals((Device)obj);
        }

        public override int GetHashCode()
        {
            // Hashes Url to match Equals, so equal devices share a hash code in dictionaries and
            // sets.
            return this.Url.GetHashCode();
        }
        #endregion
        #region compare impl
        public virtual int CompareTo(Device cls)
        {
            // A null argument gives -1, so this device sorts before null.
            if (cls == null)
                return -1;
            return this.Url.CompareTo(cls.Url);
        }
        public override int CompareTo(Object obj)
        {
            // Only a non-null argument that is not a Device throws; null reaches CompareTo(Device)
            // and gives -1.
            if (obj != null && !(obj is Device))
                throw new ArgumentException("object is not a City::Data::Device");
            return this.CompareTo((Device)obj);
        }
        #endregion

    }
}
