/*
 * Loads every class of one database, given by its URL, as a class collection cached per URL in the
 * shared ClassCollection._dicDatabase. Delete removes the classes themselves from the database and
 * then reloads.
 */
using System.Collections.Generic;

namespace City.Data
{
    public partial class TempData : ClassCollection
    {
        #region Special process
        public static TempData GetInstance(string gdbUrl)
        {
            if (ClassCollection._dicDatabase == null)

                ClassCollection._dicDatabase = new Dictionary<string, ClassCollection>();

            TempData tmpTempData = null;
            ClassCollection tmpClassCollection = null;
            ClassCollection._dicDatabase.TryGetValue(gdbUrl, out tmpClassCollection);
            // An entry of another collection type under the same URL makes this cast throw.
            tmpTempData = (TempData)tmpClassCollection;
            if (tmpTempData == null)
            {
                tmpTempData = new TempData();
                tmpTempData.Initalize(gdbUrl);
                ClassCollection._dicDatabase.Add(gdbUrl, tmpTempData);
            }
            return tmpTempData;
        }
        #endregion

        public override void Reload()
        {
            // Does nothing before the first Initalize.
            if (string.IsNullOrEmpty(_gdbUrl))
                return;
            Initalize(_gdbUrl);
        }

        public void Delete()
        {
            // Deletes each class through its wrapper, then empties the list and maps; the reload
            // then shows what the database still holds.
            for (int i = 0; i < _clsList.Count; i++)
                _clsList[i].Delete();
            _clsList.Clear();
            _dicAClsNameAndCls.Clear();
            _dicSFClsNameAndCls.Clear();
            Reload();
        }

        /// <summary>
        /// Loads the classes of the database at gdbUrl; the name is the URL's last part.
        /// </summary>
        public unsafe void Initalize(string gdbUrl)
        {
            int count = 0;
            _gdbUrl = gdbUrl;
            // For example, ".../Temp" gives the name "Temp"; a URL with no '/' keeps its whole
            // text as the name.
            _name = gdbUrl.Substring(gdbUrl.LastIndexOf('/') + 1);
            CObjectSpace** arrCls = Module1.CGDataBase_GetClassList(gdbUrl, &count);
            // A null converter wraps each class as a plain SpaceClass.
            FillClsList(arrCls, count, null);
            if (arrCls != null)
                Module1.crm(arrCls);
        }

        protected string _gdbUrl;

        public string GdbUrl
        {
            get { return _gdbUrl; }
        }
    }
}
