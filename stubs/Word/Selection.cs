// Заглушка Word: выделение в документе и общий буфер обмена.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Выделение [Start, End) документа; пустое - точка ввода
    /// </summary>
    public class Selection
    {
        // буфер обмена, общий для всех экземпляров Word программы: текст и его закладки
        private static string s_ClipText = "";

        private static List<Bookmark> s_ClipBookmarks = new List<Bookmark>();

        private Document m_Document;

        private int m_Start;

        private int m_End;

        internal Selection(Document _document)
        {
            m_Document = _document;
        }

        public string Text
        {
            get
            {
                return m_Document.m_Text.ToString(m_Start, m_End - m_Start);
            }
        }

        public Range Range
        {
            get
            {
                return new Range(m_Start, m_End);
            }
        }

        public Bookmarks Bookmarks
        {
            get
            {
                return m_Document.Bookmarks;
            }
        }

        public InlineShapes InlineShapes
        {
            get
            {
                return new InlineShapes(this);
            }
        }

        /// <summary>
        /// Only the name is used: every jump goes to a bookmark whatever What says, whereas Word
        /// can also go to pages, lines and more.
        /// </summary>
        public void GoTo(ref object _What, ref object _Which, ref object _Count, ref object _Name)
        {
            var bookmark = m_Document.Bookmarks.Find((string)_Name);
            if (bookmark == null)
            {
                throw new ArgumentException("Закладка не существует: " + _Name);
            }
            m_Start = bookmark.m_Start;
            m_End = bookmark.m_End;
        }

        public void TypeText(string _Text)
        {
            m_Document.Replace(m_Start, m_End, _Text);
            m_Start = m_End = m_Start + _Text.Length;
        }

        public void TypeBackspace()
        {
            if (m_Start == m_End && m_Start > 0)
            {
                m_Start--;
            }
            TypeText("");
        }

        /// <summary>
        /// Unit is ignored and the count is taken as characters, unlike Word, where it can be
        /// words, lines and more.
        /// </summary>
        public void MoveRight(ref object _Unit, ref object _Count, ref object _Extend)
        {
            Move((int)_Count, _Extend);
        }

        public void MoveLeft(ref object _Unit, ref object _Count, ref object _Extend)
        {
            Move(-(int)_Count, _Extend);
        }

        /// <summary>
        /// Сдвиг на _count символов: с wdExtend - конца выделения в сторону сдвига, иначе - точки ввода.
        /// Непустое выделение сначала схлопывается в эту сторону, это считается шагом.
        /// </summary>
        private void Move(int _count, object _extend)
        {
            int length = m_Document.m_Text.Length;
            if (_extend is WdMovementType.wdExtend)
            {
                if (_count > 0) m_End = Math.Min(m_End + _count, length);
                else m_Start = Math.Max(m_Start + _count, 0);
                return;
            }
            int position = _count > 0 ? m_End : m_Start;
            if (m_Start != m_End) _count -= Math.Sign(_count);
            m_Start = m_End = Math.Max(0, Math.Min(position + _count, length));
        }

        public void WholeStory()
        {
            m_Start = 0;
            m_End = m_Document.m_Text.Length;
        }

        /// <summary>
        /// Nothing reaches the system clipboard, which Word's Copy fills.
        /// </summary>
        public void Copy()
        {
            s_ClipText = Text;
            s_ClipBookmarks = m_Document.Bookmarks.m_List.FindAll(b => m_Start <= b.m_Start && b.m_End <= m_End)
                .ConvertAll(b => new Bookmark(null, b.Name, b.m_Start - m_Start, b.m_End - m_Start));
        }

        /// <summary>
        /// Заменяет выделение буфером и добавляет закладки буфера, чьих имён в документе нет
        /// </summary>
        public void Paste()
        {
            int start = m_Start;
            TypeText(s_ClipText);
            foreach (var b in s_ClipBookmarks)
            {
                if (m_Document.Bookmarks.Find(b.Name) == null)
                {
                    m_Document.Bookmarks.m_List.Add(new Bookmark(m_Document.Bookmarks, b.Name, start + b.m_Start, start + b.m_End));
                }
            }
        }
    }
}
