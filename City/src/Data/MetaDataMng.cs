/*
 * Gives access to the metadata the native layer keeps for feature classes. The constructor runs
 * the native global setup and Dispose runs its release; GetInstance keeps one shared instance
 * until it is disposed. Each method that takes a SpaceClass casts the class's ObjectClsHandle to a
 * feature class pointer and calls Module1 for the category and data type, the character flags or
 * the field codes. GetPriparativeCode lists the labels that FieldCodeItem.Code turns into
 * expressions.
 */
using System;
using City;

namespace City.Data
{
    public partial class MetaDataMng : IDisposable
    {
        protected static MetaDataMng _sMetaDataMng = null;
        
        public MetaDataMng()
        {
            // Runs on every construction, so an instance made with new rather than GetInstance
            // also sets up the global state.
            Module1.AptGlobalInit();
        }

        public static MetaDataMng GetInstance()
        {
            
            // Creates the instance on the first call, and again after Dispose has cleared it.
            if (_sMetaDataMng == null)
                _sMetaDataMng = new MetaDataMng();
            return _sMetaDataMng;
        }
        #region IDisposable 成员

        /// <summary>
        /// Releases the native global state; the next GetInstance makes a new instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Module1.AptGlobalRelease();
            // Only the stored instance is cleared; disposing any other instance still releases the
            // global state.
            if (_sMetaDataMng == this)
                _sMetaDataMng = null;
        }
        public void Dispose()
        {
            Dispose(true);
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

     
        #endregion

        #region special process
        public string GetCategory(SpaceClass cls)
        {
            // cls must be non-null; this overload and the next two pass the class's handle to the
            // IntPtr versions.
            IntPtr handel = cls.ObjectClsHandle;
            return GetCategory(handel);
        }
        public string GetDataType(SpaceClass cls)
        {
            IntPtr handel = cls.ObjectClsHandle;
            return GetDataType(handel);
        }
        public void SetDataType(SpaceClass cls, string category, string type)
        {
            IntPtr handel = cls.ObjectClsHandle;
             SetDataType(handel, category, type);
        }
        /// <summary>
        /// The category the class's metadata files it under; handel is the native object class
        /// (SpaceClass.ObjectClsHandle).
        /// </summary>
        public unsafe string GetCategory(IntPtr handel)
        {
            return Module1.CSFeatureCls_GetCategory((CSFeatureCls*)handel.ToPointer());
        }
        public unsafe string GetDataType(IntPtr handel)
        {
            return Module1.CSFeatureCls_GetDataType((CSFeatureCls*)handel.ToPointer());
        }
        /// <summary>
        /// Files the class under category and type; a native failure is reported as an exception,
        /// since the SpaceClass overload returns nothing.
        /// </summary>
        public unsafe void SetDataType(IntPtr handel, string category, string type)
        {
            // Any result of zero or less counts as failure.
            if (Module1.CSFeatureCls_SetDataType((CSFeatureCls*)handel.ToPointer(), category, type) <= 0)
                throw new Exception("SetDataType failed");
        }
       
        #endregion

        #region  特征信息管理 — 请在函数实现质检确保输入数据有效
        public unsafe Character[] GetCharacter(SpaceClass cls)
        {
            IntPtr handel = cls.ObjectClsHandle;
            // Reads the class's native property value and returns it as an array of characters.
            return Module1.GetCharacterArr(Module1.CMGetProp((CSFeatureCls*)handel.ToPointer()));
        }

        /// <summary>
        /// 添加特征
        /// </summary>
        /// <param name="cls">对象实体类</param>
        /// <param name="character">特征类型</param>
        /// <returns>是否添加成功</returns>
        public unsafe bool AddCharacter(SpaceClass cls, Character character)
        {
            IntPtr handel = cls.ObjectClsHandle;
            // True only when the native call returns a positive value.
            return Module1.CMAttachProp((CSFeatureCls*)handel.ToPointer(), (int)character) > 0;
        }

        public bool SetCaracter(SpaceClass cls, Character[] arrCharacter)
        {
            // A null array returns false and leaves the class unchanged; an empty array sets
            // Character.Null.
            if (arrCharacter == null)
                return false;
            Character combined = Character.Null;
            int i = 0;
            for (i = 0; i < arrCharacter.Length; i++)
                combined = combined | arrCharacter[i];
            return SetCaracter(cls, combined);
        }
        public unsafe bool SetCaracter(SpaceClass cls, Character character)
        {
            IntPtr handel = cls.ObjectClsHandle;
            return Module1.CMSetProp((CSFeatureCls*)handel.ToPointer(), (int)character) > 0;
        }
        #endregion
        #region  code 定义
        public string[] GetPriparativeCode(ClassGeomType geomType)
        {
            string[] arrPriparativeCode = null;
            arrPriparativeCode = null;
            // Both lists share their first five labels; points add the two coordinate labels and
            // lines add the two length labels. A new array is built on each call.
            if (geomType == ClassGeomType.Point)
            {
                arrPriparativeCode = new string[7];
                arrPriparativeCode[0] = "登录名";
                arrPriparativeCode[1] = "用户名";
                arrPriparativeCode[2] = "时间";
                arrPriparativeCode[3] = "日期";
                arrPriparativeCode[4] = "实体号";
                arrPriparativeCode[5] = "点X坐标";
                arrPriparativeCode[6] = "点Y坐标";
                return arrPriparativeCode;
            }
            else if (geomType == ClassGeomType.Line)
            {

                arrPriparativeCode = new string[7];
                arrPriparativeCode[0] = "登录名";
                arrPriparativeCode[1] = "用户名";
                arrPriparativeCode[2] = "时间";
                arrPriparativeCode[3] = "日期";
                arrPriparativeCode[4] = "实体号";
                arrPriparativeCode[5] = "二维线长";
                arrPriparativeCode[6] = "三维线长";
                return arrPriparativeCode;
            }
            else
                throw new Exception("geomType must be City::Data::ClassGeomType::Point or City::Data::ClassGeomType::Line");
        }
        #endregion
        #region fieldCode处理
        /// <summary>
        /// One item per field code the class's metadata holds, in the native order; the code is
        /// kept in its stored form (such as "=ObjID()"), which FieldCodeItem.Code shows as its label.
        /// </summary>
        public unsafe FieldCodeItem[] GetFieldCode(SpaceClass cls)
        {
            IntPtr handel = cls.ObjectClsHandle;
            CSFeatureCls* pCls = (CSFeatureCls*)handel.ToPointer();
            int count = Module1.CSFeatureCls_GetFieldCodeNum(pCls);
            // A zero or negative count gives an empty array.
            FieldCodeItem[] arrItem = new FieldCodeItem[count > 0 ? count : 0];
            for (int i = 0; i < arrItem.Length; i++)
            {
                string code = null;
                int type = 0, unique = 0, auto = 0;
                // The native call returns the field name and fills in the other values. Writing
                // the fields directly skips the Code setter, which would otherwise choose the type
                // itself.
                arrItem[i] = new FieldCodeItem(Module1.CSFeatureCls_GetFieldCode(pCls, i, out code, out type, out unique, out auto));
                arrItem[i]._code = code;
                // The native int is cast to FieldCodeType without a range check.
                arrItem[i]._type = (FieldCodeType)type;
                // Nonzero native flags become true.
                arrItem[i]._unique = unique != 0;
                arrItem[i]._auto = auto != 0;
            }
            return arrItem;
        }
        public FieldCodeItem GetFieldCodeItem(SpaceClass cls, string fieldName)
        {
            int i = 0;
            FieldCodeItem[] arrItem = null;
            // Reads every field code from the native class on each call. The first item whose name
            // matches exactly (ordinal, case-sensitive) is returned, and null means no match.
            arrItem = GetFieldCode(cls);
            for (i = 0; i < arrItem.Length; i++)
            {
                if (arrItem[i].FieldName == fieldName)
                    return arrItem[i];
            }
            return null;
        }
     
        #endregion
    }
}
