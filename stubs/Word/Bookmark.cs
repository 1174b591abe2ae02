// Заглушка Word: закладка - именованный диапазон текста документа.
namespace Microsoft.Office.Interop.Word
{
    public class Bookmark
    {
        private string m_Name;

        internal int m_Start;

        internal int m_End;

        private Bookmarks m_Owner;

        internal Bookmark(Bookmarks _owner, string _Name, int _start, int _end)
        {
            m_Owner = _owner;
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
            m_Owner.m_List.Remove(this);
        }
    }
}
