// Заглушка Word: картинки в тексте документа.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Картинки в тексте. Картинка - один символ текста из области U+E000…, её номер в списке файлов.
    /// </summary>
    public class InlineShapes
    {
        internal const char c_FirstPicture = '\uE000';

        // файлы картинок, общие для всех документов программы
        internal static List<string> s_Files = new List<string>();

        private Selection m_Selection;

        internal InlineShapes(Selection _selection)
        {
            m_Selection = _selection;
        }

        public void AddPicture(string _FileName, ref object _LinkToFile, ref object _SaveWithDocument, ref object _Range)
        {
            if (!File.Exists(_FileName))
            {
                throw new FileNotFoundException("Файл картинки не найден", _FileName);
            }
            s_Files.Add(Path.GetFullPath(_FileName));
            // Range is ignored and the selection is replaced; Word would use the given range.
            m_Selection.TypeText(((char)(c_FirstPicture + s_Files.Count - 1)).ToString());
        }
    }
}
