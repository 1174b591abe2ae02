// Заглушка Word: документ - простой текст без форматирования, с закладками, картинками и свойствами.
using System;
using System.Text;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Документ Word. Текст - как в Range.Text: каждый абзац кончается '\r'.
    /// </summary>
    public class Document
    {
        private Application m_Application;

        internal StringBuilder m_Text = new StringBuilder();

        internal Selection m_Selection;

        private Bookmarks m_Bookmarks;

        internal DocumentProperties m_Properties = new DocumentProperties();

        internal Document(Application _application, string _FileName)
        {
            m_Application = _application;
            m_Selection = new Selection(this);
            m_Bookmarks = new Bookmarks(this);
            Docx.Read(_FileName, this);
        }

        public Bookmarks Bookmarks
        {
            get
            {
                return m_Bookmarks;
            }
        }

        public object CustomDocumentProperties
        {
            get
            {
                return m_Properties;
            }
        }

        /// <summary>
        /// Only the file name is used and the file is always written as .docx, unlike Word, whose
        /// second argument picks the format.
        /// </summary>
        public void SaveAs(ref object _FileName, ref object _2, ref object _3, ref object _4, ref object _5, ref object _6,
            ref object _7, ref object _8, ref object _9, ref object _10, ref object _11, ref object _12,
            ref object _13, ref object _14, ref object _15, ref object _16)
        {
            Docx.Write(this, (string)_FileName);
        }

        /// <summary>
        /// SaveChanges is ignored and nothing is saved, whereas Word saves or asks according to it.
        /// </summary>
        public void Close(ref object _SaveChanges, ref object _OriginalFormat, ref object _RouteDocument)
        {
            m_Application.m_Documents.Remove(this);
        }

        /// <summary>
        /// Заменяет текст [_start, _end) на _text. Закладка, чей непустой диапазон заменён целиком, удаляется,
        /// закладки после правки сдвигаются вместе с текстом.
        /// </summary>
        internal void Replace(int _start, int _end, string _text)
        {
            m_Text.Remove(_start, _end - _start).Insert(_start, _text);
            int shift = _text.Length - (_end - _start);
            m_Bookmarks.m_List.RemoveAll(b => _start <= b.m_Start && b.m_End <= _end && b.m_Start < b.m_End);
            foreach (var b in m_Bookmarks.m_List)
            {
                b.m_End = b.m_End <= _start ? b.m_End : Math.Max(b.m_End, _end) + shift;
                b.m_Start = Math.Min(b.m_Start < _start ? b.m_Start : Math.Max(b.m_Start, _end) + shift, b.m_End);
            }
        }
    }
}
