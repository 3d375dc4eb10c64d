/*
 * Holds one preset entry, a title and a value, with four internal hooks that a
 * FieldPresetValueCollection attaches while the entry belongs to it. Each setter fires its
 * changing hook before storing, so a throw there leaves the old title or value in place, and fires
 * its changed hook after storing.
 */
using System;

namespace City.Data
{
    /// <summary>
    /// 封装字段预设值项的类
    /// </summary>
    public class FieldPresetValue : IDisposable
    {
        /// <summary>
        /// 构造一个字段预设值项
        /// </summary>
        /// <param name="name">标题</param>
        /// <param name="val">值</param>
        public FieldPresetValue(string name, object val)
        {
            // Fields are set directly; no hooks are attached yet, so nothing is checked.
            _title = name;
            _value = val;
        }

        /// <summary>
        /// 构造一个字段预设值项
        /// </summary>
        public FieldPresetValue()
        {
        }

        /// <summary>
        /// Both stay null when the parameterless constructor is used.
        /// </summary>
        internal string _title;
        internal object _value;

        internal EventValueChanging _valueChanging;
        internal EventValueChanged _valueChanged;
        internal EventTitleChanging _titleChanging;
        internal EventTitleChanged _titleChanged;

        /// <summary>
        /// 取得或设置预设值的标题
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // A duplicate check in the collection throws here, before _title changes.
                if (_titleChanging != null)
                {
                    _titleChanging(this, value);
                }

                _title = value;

                if (_titleChanged != null)
                {
                    _titleChanged(this);
                }
            }
        }

        /// <summary>
        /// 取得或设置预设值，其类型为.NET Framework中的简单类型
        /// </summary>
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Same order as Title: the check runs before _value is replaced.
                if (_valueChanging != null)
                {
                    _valueChanging(this, value);
                }

                _value = value;

                if (_valueChanged != null)
                {
                    _valueChanged(this);
                }
            }
        }

        /// <summary>
        /// Hook signatures; the changing ones receive the proposed value.
        /// </summary>
        internal delegate void EventValueChanging(FieldPresetValue item, object val);
        internal delegate void EventValueChanged(FieldPresetValue item);
        internal delegate void EventTitleChanging(FieldPresetValue item, string val);
        internal delegate void EventTitleChanged(FieldPresetValue item);

        #region 实现IDisposable 接口

        private void ReleaseManagedResources()
        {
        }

        //将当前实例所使用的资源释放。
        //disposing   bool 值

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManagedResources();
            }
        }

        //释放当前实例使用的所有资源。

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
