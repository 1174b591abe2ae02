// Заглушка Word: закладка - именованный диапазон текста документа.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public class Bookmark
    {
        private string m_Name;

        internal int m_Start;

        internal int m_End;

        internal List<Bookmark> m_List;

        internal Bookmark(string _Name, int _start, int _end)
        {
            m_Name = _Name;
            m_Start = _start;
            m_End = _end;
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public void Delete()
        {
            m_List.Remove(this);
        }
    }
}
