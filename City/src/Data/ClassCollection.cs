using System;
using System.Collections.Generic;

namespace City.Data
{
    /// <summary>
    /// Base for dataset wrappers; holds the class list plus separate name lookups for feature
    /// classes and annotation classes.
    /// </summary>
    public class ClassCollection
    {
        protected string _name;
        protected List<SpaceClass> _clsList;
        protected bool _isValid;
        //key为Sfcls对象名，value为对象SpaceClass,对象名区分大小写
        protected Dictionary<string, SpaceClass> _dicSFClsNameAndCls;
        //key为Acls对象名，value为对象AnnoClass,对象名区分大小写
        protected Dictionary<string, SpaceClass> _dicAClsNameAndCls;

        public ClassCollection()
        {
            _clsList = new List<SpaceClass>();
            _dicSFClsNameAndCls = new Dictionary<string, SpaceClass>();
            _dicAClsNameAndCls = new Dictionary<string, SpaceClass>();
        }
        /// <summary>
        /// Cache shared by every subclass, keyed by dataset or database URL; it is created lazily
        /// by the GetInstance methods.
        /// </summary>
        protected static Dictionary<string, ClassCollection> _dicDatabase = null;
        public virtual void Reload()
        {

        }
        public override string ToString()
        {
            return this._name;
        }
        public virtual string Name { get { return this._name; } set { throw new Exception("Database::Name::set(String^ value): No implement"); } }
        public List<SpaceClass> ClsList { get { return _clsList; } }
        /// <summary>
        /// Exact, case-sensitive lookup; returns null when the name is not present.
        /// </summary>
        public SpaceClass get_SFClass(string clsName)
        {
            if (_dicSFClsNameAndCls == null)
                return null;
           SpaceClass retCls = null;
            _dicSFClsNameAndCls.TryGetValue(clsName, out retCls);
            return retCls;
        }
        /// <summary>
        /// Indexer exposed as AClass; it searches only the annotation-class dictionary, not the
        /// feature classes.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("AClass")]
        public SpaceClass this[string clsName]
        {
           get
            {
                
                if (_dicAClsNameAndCls == null)
                    return null;
                SpaceClass retCls = null;
                _dicAClsNameAndCls.TryGetValue(clsName, out retCls);
                return retCls;
            }
        }
        /// <summary>
        /// Closes every class before emptying the list, so the list never keeps closed entries.
        /// </summary>
        protected void ReleaseClsList()
        {
            if (_clsList == null)
                return;
            for (int i = 0; i < _clsList.Count; i++) _clsList[i].Close();
            _clsList.Clear();
        }
        /// <summary>
        /// Replaces the class list and both name maps by the count classes of arrCls (native
        /// CObjectSpace pointers): annotation classes go to the AClass map, all others to the
        /// SFClass map. newClass wraps each pointer (a SpaceClass when null); a null array leaves
        /// the collection empty and not valid.
        /// </summary>
        protected unsafe void FillClsList(CObjectSpace** arrCls, int count, Converter<IntPtr, SpaceClass> newClass)
        {
            ReleaseClsList();
            _dicSFClsNameAndCls.Clear();
            _dicAClsNameAndCls.Clear();
            _isValid = arrCls != null;
            if (arrCls == null)
                return;
            for (int i = 0; i < count; i++)
            {
                IntPtr pCObjectSpace = new IntPtr(arrCls[i]);
                SpaceClass cls = newClass != null ? newClass(pCObjectSpace) : new SpaceClass(pCObjectSpace);
                _clsList.Add(cls);
                // A later class of the same name replaces the earlier one in its map.
                if (cls.Type == SpaceType.AnnotationCls)
                    _dicAClsNameAndCls[cls.Name] = cls;
                else
                    _dicSFClsNameAndCls[cls.Name] = cls;
            }
        }
    }
}
