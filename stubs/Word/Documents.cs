// Заглушка Word: коллекция документов приложения, открывает файлы .docx.
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public class Documents
    {
        private Application m_Application;

        internal Documents(Application _application)
        {
            m_Application = _application;
        }

        /// <summary>
        /// Word makes a new untitled document from the template; this stub opens the template file
        /// itself.
        /// </summary>
        public Document Add(ref object _Template, ref object _NewTemplate, ref object _DocumentType, ref object _Visible)
        {
            return Load((string)_Template);
        }

        public Document Open(ref object _FileName, ref object _2, ref object _3, ref object _4, ref object _5, ref object _6,
            ref object _7, ref object _8, ref object _9, ref object _10, ref object _11, ref object _12,
            ref object _13, ref object _14, ref object _15, ref object _16)
        {
            return Load((string)_FileName);
        }

        private Document Load(string _FileName)
        {
            var document = new Document(m_Application, Path.Combine(m_Application.m_OpenDirectory, _FileName));
            m_Application.m_Documents.Add(document);
            return document;
        }
    }
}
