// Заглушка Word: закладки документа.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Закладки документа. Имена без учёта регистра; перечисляются по алфавиту, кроме скрытых (имя с '_').
    /// </summary>
    public class Bookmarks : IEnumerable
    {
        private Document m_Document;

        internal List<Bookmark> m_List = new List<Bookmark>();

        internal Bookmarks(Document _document)
        {
            m_Document = _document;
        }

        public IEnumerator GetEnumerator()
        {
            return m_List.Where(b => !b.Name.StartsWith("_")).OrderBy(b => b.Name, StringComparer.OrdinalIgnoreCase).GetEnumerator();
        }

        // без диапазона - на выделение; закладку с тем же именем переносит
        public Bookmark Add(string _Name, ref object _Range)
        {
            var range = _Range as Range ?? m_Document.m_Selection.Range;
            var bookmark = Find(_Name);
            if (bookmark == null)
            {
                bookmark = new Bookmark(this, _Name, 0, 0);
                m_List.Add(bookmark);
            }
            bookmark.m_Start = range.m_Start;
            bookmark.m_End = range.m_End;
            return bookmark;
        }

        public Bookmark get_Item(ref object _Index)
        {
            // Unknown names give null here, unlike Word, which throws; numeric indexes are not
            // accepted.
            return Find((string)_Index);
        }

        internal Bookmark Find(string _Name)
        {
            return m_List.Find(b => string.Equals(b.Name, _Name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
