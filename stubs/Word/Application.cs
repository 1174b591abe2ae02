// Заглушка Word: приложение Word. Запускает процесс WINWORD, держит открытые документы.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        private Process m_Process;

        internal List<Document> m_Documents = new List<Document>();

        internal string m_OpenDirectory = "";

        public Application()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WINWORD");
            m_Process = Process.Start(new ProcessStartInfo(path) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // ждём, пока процесс поднимется
            m_Process.StandardOutput.ReadLine();
        }

        public WdWindowState WindowState { get; set; }

        public Documents Documents
        {
            get
            {
                return new Documents(this);
            }
        }

        /// <summary>
        /// With no document open, this gives null and Selection below throws
        /// NullReferenceException, whereas Word raises an error here.
        /// </summary>
        public Document ActiveDocument
        {
            get
            {
                return m_Documents.LastOrDefault();
            }
        }

        public Selection Selection
        {
            get
            {
                return ActiveDocument.m_Selection;
            }
        }

        public void ChangeFileOpenDirectory(string _Path)
        {
            m_OpenDirectory = _Path;
        }

        /// <summary>
        /// The arguments are ignored and nothing is saved, while Word's SaveChanges decides that.
        /// </summary>
        public void Quit(ref object _SaveChanges, ref object _OriginalFormat, ref object _RouteDocument)
        {
            m_Documents.Clear();
            m_Process.StandardInput.Close();
            m_Process.WaitForExit();
        }

        /// <summary>
        /// Печать активного документа. Принтер заглушки - стандартный вывод, строка на абзац.
        /// </summary>
        public void PrintOut(ref object _1, ref object _2, ref object _3, ref object _4, ref object _5, ref object _6,
            ref object _7, ref object _8, ref object _9, ref object _10, ref object _11, ref object _12,
            ref object _13, ref object _14, ref object _15, ref object _16, ref object _17, ref object _18,
            ref object _19)
        {
            Console.Write(ActiveDocument.m_Text.ToString().Replace('\r', '\n'));
        }
    }
}
