// Заглушка Word: диапазон текста документа.
namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal int m_Start;

        internal int m_End;

        internal Range(int _start, int _end)
        {
            SetRange(_start, _end);
        }

        public int Start
        {
            get
            {
                return m_Start;
            }
        }

        /// <summary>
        /// Setting it changes nothing, unlike Word, where it highlights the range.
        /// </summary>
        public WdColorIndex HighlightColorIndex { get; set; }

        public void SetRange(int _Start, int _End)
        {
            m_Start = _Start;
            m_End = _End;
        }
    }
}
