/*
 * Holds one field's code setting. Code shows each stored expression (such as "=ObjID()") as its
 * label. On set, Code maps a label back to its expression and chooses the type: Expression for a
 * known label, Device for any other non-empty text, Unknown for null or empty. The public fields
 * skip this mapping, which is how MetaDataMng.GetFieldCode keeps the stored form and the native
 * type.
 */
using System;
using City;

namespace City.Data
{
    public class FieldCodeItem
    {
        /// <summary>
        /// Code stays null and Type stays Unknown until Code or the fields are set; the other
        /// constructor also leaves the field name null.
        /// </summary>
        public FieldCodeItem(string fldName)
        {
            _fldName = fldName;
            _auto = false;
            _unique = false;
            _type = FieldCodeType.Unknown;
        }

        public FieldCodeItem()
        {
            _auto = false;
            _unique = false;
            _type = FieldCodeType.Unknown;
        }
        public string _fldName;
        public bool _unique;
        public string _code;
        public bool _auto;
        public FieldCodeType _type; 

        public string FieldName { get { return _fldName; } set { _fldName = value; } }
        public bool Unique { get { return _unique; } set { _unique = value; } }
        public string Code
        {
            get
            {
                // Comparison is exact and ordinal; any code that is not one of these nine
                // expressions comes back unchanged.
                if (_code == "=LogUser()")
                    return "登录名";
                else if (_code == "=UserName()")
                    return "用户名";
                else if (_code == "=SysDate()")
                    return "时间";
                else if (_code == "=Date()")
                    return "日期";
                else if (_code == "=ObjID()")
                    return "实体号";
                else if (_code == "=Pnt_X()")
                    return "点X坐标";
                else if (_code == "=Pnt_Y()")
                    return "点Y坐标";
                else if (_code == "=Line_Len()")
                    return "二维线长";
                else if (_code == "=Line_3DLen()")
                    return "三维线长";
                return _code;
            }
            set
            {
                // Expression is set first and kept only for the nine labels. For example, setting
                // "实体号" stores "=ObjID()" as Expression, "ABC" stores "ABC" as Device, and ""
                // stores "" as Unknown.
                _type = FieldCodeType.Expression;
                if (value == "登录名")
                    _code = "=LogUser()";
                else if (value == "用户名")
                    _code = "=UserName()";
                else if (value == "时间")
                    _code = "=SysDate()";
                else if (value == "日期")
                    _code = "=Date()";
                else if (value == "实体号")
                    _code = "=ObjID()";
                else if (value == "点X坐标")
                    _code = "=Pnt_X()";
                else if (value == "点Y坐标")
                    _code = "=Pnt_Y()";
                else if (value == "二维线长")
                    _code = "=Line_Len()";
                else if (value == "三维线长")
                    _code = "=Line_3DLen()";
                else if (!string.IsNullOrEmpty(value))
                {
                    _code = value;
                    _type = FieldCodeType.Device;
                }
                else
                {
                    _code = value;
                    _type = FieldCodeType.Unknown;
                }
            }
        }
        public bool Auto { get { return _auto; } set { _auto = value; } }
        public FieldCodeType Type { get { return _type; } set { _type = value; } }

    }
}
