/*
 * Drives a separate Word instance over COM to fill templates. Load copies the source file into the
 * temp store, starts a fresh Word and opens a new document based on that copy. The other methods
 * move Word's one shared selection to named bookmarks, then type text, paste another file's
 * content, insert pictures or add bookmarks there. Release closes the document and quits Word on a
 * helper thread with a one-second limit, and kills the process if it lingers. It then deletes the
 * temp copy and Word's "~$" owner files for every file loaded or saved. Most editing methods use
 * m_word and m_document directly, so Load must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using Utils;

namespace WordWork
{
    public class WordHelperClass : IDisposable
    {
        #region IDisposable Members

        /// <summary>
        /// Only delegates to Release, which does nothing once m_word is null, so repeated Dispose
        /// or Dispose after Release is harmless.
        /// </summary>
        public void Dispose()
        {
            Release();
        }

        #endregion

        /// <summary>
        /// Serialises Release so two callers cannot both close, release and kill the same Word
        /// instance.
        /// </summary>
        private object _locker = new object();

        /// <summary>
        /// Set by Load through FindWindow or by ActivateHandle from the process, and reset to 0 by
        /// Release.
        /// </summary>
        private int m_Wnd = 0;

        public int Handle
        {
            get 
            {
                return m_Wnd;
            }
        }
        /// <summary>
        /// The WINWORD process that StartWord identified by comparing process lists; null if no new
        /// process was found.
        /// </summary>
        private Process m_process = null;

        public Process Process
        {
            get 
            {
                return m_process;
            }
        }
        private Microsoft.Office.Interop.Word.Application m_word = null;

        public Microsoft.Office.Interop.Word.Application Word
        {
            get 
            {
                return m_word;
            }
        }
        private Document m_document = null;

        public Document Document
        {
            get 
            {
                return m_document;
            }
        }
        private string m_FileName = null;

        public string FileName
        {
            get
            {
                return m_FileName;
            }
        }

        /// <summary>
        /// Path of the temp copy Word actually opens, so the user's file is never opened by Word
        /// itself.
        /// </summary>
        private string tmp_FileName;

        private static string NameProcess="WINWORD";
        
        private void StartWord()
        {
            try
            {
                // Snapshot taken before the Application is created, so the new process can be told
                // apart by Id afterwards.
                var processOld = Process.GetProcessesByName(NameProcess);
                m_word = new Microsoft.Office.Interop.Word.ApplicationClass();
                m_word.WindowState = WdWindowState.wdWindowStateMinimize;

                var processNew = Process.GetProcessesByName(NameProcess);

                // Join yields the new-list entries whose Id was already present and Except removes
                // those same objects, leaving processes started in between; e.g. old Ids {100,
                // 200} and new {100, 200, 300} give 300. If another Word started at the same
                // moment, FirstOrDefault takes whichever is listed first.
                m_process = processNew.Except(processNew.Join(processOld, a => a.Id, b => b.Id, (a, b) => a)).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrMsg.LogUnShownError(e, "WordWork.WordHelper.StartWord()");
                // Rethrows after logging, so Load fails instead of continuing with a null m_word.
                throw;
            }
        }
        public WordHelperClass()
        { }

        public void ActivateHandle()
        {
            // Needs m_process to be non-null, i.e. StartWord must have found the process.
            m_Wnd = m_process.MainWindowHandle.ToInt32();
        }

        /// <summary>
        /// Every file loaded or saved, kept so Release can delete Word's owner file beside each
        /// one; Release does not clear it, so later Releases revisit earlier files as well.
        /// </summary>
        private List<string> _workedFiles = new List<string>();

        public void Reload()
        {
            // Reloads from the original file, not the temp copy, so unsaved edits are dropped.
            if (m_FileName != null)
            {
                Load(m_FileName);
            }
        }

        public void Load(string _FullFileName)
        {
            // Release also quits Word and nulls m_word, so the check below always starts a new
            // Word process.
            Release();

            var f = new FileInfo(_FullFileName);
            m_FileName = f.FullName;

            _workedFiles.Add(m_FileName);
            // On the first Load tmp_FileName is null and File.Exists returns false; a failed
            // delete is ignored.
            if (File.Exists(tmp_FileName))
            {
                try
                {
                    File.Delete(tmp_FileName);
                }
                catch (Exception) { }
            }

            // Word opens only this copy, leaving the source file unlocked.
            tmp_FileName= CopyFileToTmp(_FullFileName);

            if (m_word == null)
            {
                StartWord();

            }

            var tmp = new FileInfo(tmp_FileName);
            var curPath = tmp.DirectoryName;
            m_word.ChangeFileOpenDirectory(curPath);

            // Takes the first top-level window with this class, which may belong to another Word
            // instance.
            m_Wnd = Win32Wrapper.FindWindow("Opusapp", null);

            
            object FilePath = tmp_FileName;
            object NewTemplate = false;
            object DocumentType = 0;
            object Visible = true;

            // Adds a new document based on the temp copy instead of opening it, which is why Save
            // must write to FileName explicitly.
            m_document = m_word.Documents.Add(ref FilePath, ref NewTemplate, ref DocumentType, ref Visible);
        }

        private string CopyFileToTmp(string fullFileName)
        { 
            
            var fileExt = Path.GetExtension(fullFileName);

            // The name is base name, hash of the current time and extension, e.g. "report" +
            // "-12345678" + ".docx"; the hash can be negative. File.Copy without overwrite throws
            // if two copies get the same name.
            var tempFileName = Path.Combine(Utils.TTempStore.s_RootPath, Path.GetFileNameWithoutExtension(fullFileName) + DateTime.Now.GetHashCode() + fileExt);
            File.Copy(fullFileName, tempFileName);
            return tempFileName;
        }

        public void Release()
        {
            // Guarded by m_word != null and ending with m_word = null, so only the first of
            // several calls does any work.
            lock (_locker)
            {
                if (m_word != null)
                {
                    //Закрытие  из Interop.Word.dll - делегируется недокументированной функции CloseObjects, 
                    //которая иногда вызывает зависания на минуту. Потому закрпываем через делегат.
                    var closeEvent = new AutoResetEvent(false);
                    // Closing runs on its own thread so the caller waits no more than one second
                    // for it.
                    var t = new ThreadStart
                        (
                            () =>
                            {
                                try
                                {
                                    object oMissing = System.Reflection.Missing.Value;
                                    object readOnly = false;
                                    if (this.m_document != null)
                                    {
                                        // false means the document closes without saving; errors
                                        // are swallowed so Quit still runs.
                                        try { this.m_document.Close(ref readOnly, ref oMissing, ref oMissing); } catch { };
                                    }
                                    m_word.Quit(ref readOnly, ref oMissing, ref oMissing);
                                }
                                catch { }
                                // Set only when the closing steps have finished, so a slow close
                                // falls to the timeout branch.
                                closeEvent.Set();
                            }
                        );
                    Thread thread = new Thread(t);
                    thread.Start();
                    if (!closeEvent.WaitOne(1000))
                    {
                        // After a timeout cleanup goes on; the process wait below then kills Word
                        // if it is still alive.
                        thread.Abort();
                    }

                    try
                    {
                        Marshal.ReleaseComObject(m_word);

                        // A null m_process throws here and the catch skips the temp-copy delete as
                        // well.
                        if (!m_process.WaitForExit(500))
                        {
                            m_process.Kill();
                            // Gives the killed process a second before the temp copy is deleted.
                            Thread.Sleep(1000);
                        }
                        if (File.Exists(tmp_FileName)) File.Delete(tmp_FileName);
                    }
                    catch { }

                    try
                    {
                        foreach (var v in _workedFiles.Distinct())
                        {
                            // Word's owner file is "~$" plus the name, minus its first two
                            // characters when the base name is longer than six characters;
                            // "contract.docx" gives "~$ntract.docx", "memo.docx" gives
                            // "~$memo.docx".
                            var hasSmallName = Path.GetFileNameWithoutExtension(v).Length <= 6;
                            var fileName = Path.GetFileName(v);
                            if (!hasSmallName && !string.IsNullOrEmpty(fileName)) fileName = fileName.Substring(2);
                            var ownerFile = Path.Combine(Path.GetDirectoryName(v), "~$" + fileName);
                            if (File.Exists(ownerFile)) File.Delete(ownerFile);

                        }
                    }
                    catch { }

                    // Cleared only inside the m_word check, which makes Release idempotent.
                    m_document = null;
                    m_word = null;
                    m_process = null;
                    m_Wnd = 0;


                }
            }
        }

        /// <summary>
        /// Names in the order Bookmarks enumerates them; empty list when there are none.
        /// </summary>
        public List<string> ExtracktBookMarks()
        {
            List<string> strsBookMark = new List<string>();
            var _bms=m_document.Bookmarks.GetEnumerator();
            while (_bms.MoveNext())
            {
                Bookmark _bm = (Bookmark)_bms.Current;
                strsBookMark.Add(_bm.Name);
            }
            return strsBookMark;
        }

        /// <summary>
        /// Same as the instance version but for any document, used on the second Word's document in
        /// GoToAndInsetDoc.
        /// </summary>
        public static List<string> ExtracktBookMarks(Document _doc)
        {
            List<string> strsBookMark = new List<string>();
            var _bms = _doc.Bookmarks.GetEnumerator();
            while (_bms.MoveNext())
            {
                Bookmark _bm = (Bookmark)_bms.Current;
                strsBookMark.Add(_bm.Name);
            }
            return strsBookMark;
        }


        /// <summary>
        /// Ordinal, case-sensitive linear search.
        /// </summary>
        public static bool existInList(List<string> _ls, string _bm)
        {
            int _n = _ls.Count;
            for (int i = 0; i < _n; i++)
            {
                if (_ls[i] == _bm)
                {
                    return true;
                }
            }
            return false;
        }

        public void GoTo(string _BookMark)
        {
            object what = WdGoToItem.wdGoToBookmark;
            object miss = System.Type.Missing;
            object count = 0;
            object name = _BookMark;
            // Moves the shared selection onto the bookmark; every bookmark-based edit here starts
            // from this.
            m_word.Selection.GoTo(ref what, ref miss, ref count, ref name);
        }

        public void TypeText(string _txt)
        {
            m_word.Selection.TypeText(_txt);
        }
        public bool Save(string _filename)
        {
            try
            {
                object aFileName = _filename;
                object missing = System.Reflection.Missing.Value;
                // Saves ActiveDocument, which is the loaded document while it stays active; any
                // failure returns false instead of throwing.
                m_word.ActiveDocument.SaveAs(ref aFileName,
                                        ref missing, ref missing, ref missing, ref missing, ref missing,
                                        ref missing, ref missing, ref missing, ref missing, ref missing,
                                        ref missing, ref missing, ref missing, ref missing, ref missing);
                // Recorded so Release removes the owner file created next to the saved file.
                _workedFiles.Add(_filename);
                return true;
            }
            catch (Exception) { return false; }
        }

        public bool Save()
        {
            // Writes back to the original path, overwriting the source file.
            return Save(m_FileName);
        }

        public bool Print()
        {
            try
            {
                object missing = System.Reflection.Missing.Value;
                // Prints with all default options; any error gives false.
                m_word.PrintOut(ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                 ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                 ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                 ref missing);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Opens _FileName read-only in a second Word and renames its bookmarks that clash with the
        /// main document. It then copies the whole content through the clipboard and pastes it at
        /// bookmark _name. Errors are swallowed, so a failure before Paste leaves the main document
        /// unchanged.
        /// </summary>
        public void GoToAndInsetDoc(string _name, string _FileName)
        {
            ApplicationClass _wordApp = null;
            object nullobj = Missing.Value;
            try
            {
                GoTo(_name);
                _wordApp = new ApplicationClass();
                object ConfirmConversions = false;
                object ReadOnly = true;
                object FileName = _FileName;
                object AddToRecentFiles = false;
                object PasswordDocument = "";
                object PasswordTemplate = "";
                object Revert = false;
                object WritePasswordDocument = "";
                object WritePasswordTemplate = "";
                object Format = WdOpenFormat.wdOpenFormatAuto;
                object Encoding = Missing.Value;
                object XMLTransform = "";

                Document _doc = _wordApp.Documents.Open(
                                ref FileName,
                                ref ConfirmConversions,
                                ref ReadOnly, 
                                ref AddToRecentFiles,
                                ref PasswordDocument,
                                ref PasswordTemplate,
                                ref Revert, 
                                ref WritePasswordDocument,
                                ref WritePasswordTemplate, 
                                ref Format,
                                ref Encoding,
                                ref nullobj,
                                ref nullobj,
                                ref nullobj,
                                ref nullobj,
                                ref XMLTransform);

                
                List<string> doc_bms = ExtracktBookMarks(_doc);
                List<string> Word_bms = ExtracktBookMarks();


                int n = doc_bms.Count;
                for (int i = 0; i < n; i++)
                {
                    string bm = doc_bms[i];
                    // Appends underscores until no main-document bookmark has the name; with
                    // "date" and "date_" present, "date" becomes "date__". Only the main
                    // document's names are checked.
                    while (existInList(Word_bms,bm)) //существует закладка
                    {
                        bm += "_";

                    }

                    if (bm != doc_bms[i]) // закладка переименована
                    {
                        object what = WdGoToItem.wdGoToBookmark;
                        object miss = System.Type.Missing;
                        object count = 0;
                        object name = doc_bms[i];

                        _wordApp.Selection.GoTo(ref what, ref miss, ref count, ref name);

                        // Adding the new name on the old bookmark's selection and deleting the old
                        // one renames it, only in memory, since this document is read-only and
                        // quit without saving.
                        _wordApp.ActiveDocument.Bookmarks.Add(bm, ref miss);
                        _wordApp.ActiveDocument.Bookmarks.get_Item(ref name).Delete();
                    }
                }

                _wordApp.Selection.WholeStory();
                // Goes through the system clipboard, replacing whatever it held.
                _wordApp.Selection.Copy();
                m_word.Selection.Paste();
            }
            catch (Exception)
            { }
            finally
            {
                // второй Word закрываем и при ошибке, иначе он остаётся висеть
                if (_wordApp != null)
                {
                    object False = false;
                    // Quit without saving, so renames never reach the inserted file.
                    _wordApp.Quit(ref False, ref nullobj, ref nullobj);
                }
            }
        }


        public void GoToAndTypeTextF(string _name, string _format, params object[] _args)
        {

            // A mismatch between placeholders and _args throws here, before any bookmark is
            // touched.
            string txt = string.Format(_format, _args);
            GoToAndTypeText(_name, txt);
        }

        /// <summary>
        /// Types over the bookmark's content, then adds a bookmark of the same name over the new
        /// text so it can be filled again; e.g. start 120 and "Smith" give range 120..125. Any
        /// error is swallowed.
        /// </summary>
        public void GoToAndTypeText(string _name, string _txt)
        {
            try
            {
                GoTo(_name);

                // Clears highlighting on the bookmark's range before the new text is typed there.
                m_word.Selection.Range.HighlightColorIndex = WdColorIndex.wdNoHighlight;
                var range = m_word.Selection.Range;
                int x = range.Start;
                int y = range.Start + _txt.Length;

                m_word.Selection.TypeText(_txt);

                range.SetRange(x, y); //Range Селектора выделяет добавлечный текст, 
                                      //но для добавления закладки у меня не получается использовать
                                      //селектор напрямую, поэтому создаем новый 

                object bookmarkRange = range;
                m_word.Selection.Bookmarks.Add(_name, ref bookmarkRange);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Unlike GoToAndTypeText, the bookmark is not re-added over the typed text; errors are
        /// ignored.
        /// </summary>
        public void FillBookMark(string _name, string _val)
        {
            try
            {
                GoTo(_name);
                TypeText(_val);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Trailing underscores are the suffixes added by renaming and cloning.
        /// </summary>
        private static char[] splitCharsBookMark = { '_' };
        /// <summary>
        /// Digits 0 to 5 and underscores are trimmed as clone suffixes; "Addr_3" trims to "Addr",
        /// while "Item7" stays as it is.
        /// </summary>
        private static char[] splitNumBookMark = { '0', '1', '2', '3', '4', '5', '_' };

        /// <summary>
        /// Matches case-insensitively after trimming trailing underscores, so "Name", "name_" and
        /// "NAME__" all match "name", but "Name1" does not.
        /// </summary>
        public List<string> GetEqualsBookMark(string _bm)
        {
            var _bms = ExtracktBookMarks();
            var _bmRaw = _bm.TrimEnd(splitCharsBookMark);
            _bmRaw = _bmRaw.ToLower();
            var res = new List<string>();
            int n = _bms.Count;
            for (int i = 0; i < n; i++)
            {
                var b = _bms[i];
                b = b.TrimEnd(splitCharsBookMark);
                b = b.ToLower();
                if (b == _bmRaw)
                {
                    res.Add(_bms[i]);
                }
            }


            return res;
        }

        /// <summary>
        /// Writes the same text into every underscore variant of the name, keeping each bookmark.
        /// </summary>
        public void GoToAndReplaceTextInAllBookMark(string _name, string _txt)
        {
            var _bms = GetEqualsBookMark(_name);

            int n = _bms.Count;
            for (int i = 0; i < n; i++)
            {
                var b = _bms[i];
                GoToAndTypeText(b, _txt);
            }
        }

        /// <summary>
        /// A space replaces the bookmark's content and the backspace removes that space, leaving
        /// the content empty.
        /// </summary>
        public void DeleteBookMark(string _name)
        {
            FillBookMark(_name, " ");
            m_word.Selection.TypeBackspace();
        }


        public void AllDelBookMark(string _name)
        {
            var _bms = GetEqualsBookMark(_name);
            int n = _bms.Count;
            for (int i = 0; i < n; i++)
            {
                var b = _bms[i];
                DeleteBookMark(b);
            }
        }

        public string GetTextBookMark(string _name)
        {
            GoTo(_name);
            return m_word.Selection.Text;
        }

        public string GetOriginBookMarkName(string _name)
        {
            var _bmRaw = _name.TrimEnd(splitCharsBookMark);
            return _bmRaw;
        }
        public string GetXBookMark(string _name)
        {
            var _bmRaw = _name.TrimEnd(splitNumBookMark);
            return _bmRaw;
        }
        public string GetCloneNameBookMark(string _name)
        {
            // Tries base + 0 to base + 4 and returns the first name no bookmark matches; "Addr_1"
            // gives "Addr0" if that is free, and null once all five are taken.
            var _bmRaw = _name.TrimEnd(splitNumBookMark);
            int n = 5;
            for (int i = 0; i < n; i++)
            {
                var _bm = String.Format("{0}{1}", _bmRaw, i);
                var _bms = GetEqualsBookMark(_bm);
                if (_bms.Count == 0)
                {
                    return _bm;
                }
            }
            return null;
        }


        /// <summary>
        /// For each bookmark matching the origin name, types " [X]" just after it, with X being the
        /// upper-cased name without suffixes, and bookmarks "[X]" under a clone name. For "Addr_1"
        /// the text is " [ADDR]" and the bookmarks are "Addr0", "Addr0_" and so on.
        /// </summary>
        public void AddBookMarkByExistBookMark(string _name)
        {
            var _x = GetXBookMark(_name);
            var _origin = GetOriginBookMarkName(_name);
            var _clone = GetCloneNameBookMark(_name);
            if (_clone == null)
            {
                ///ошибка
                return;
            }

            var _bms = GetEqualsBookMark(_origin);

            string _cloneCur=_clone;
            int n = _bms.Count;
            for (int i = 0; i < n; i++)
            {
                var b = _bms[i];
                GoTo(b);
                object unit = WdUnits.wdCharacter;
                object count = 1;
                object missing = System.Reflection.Missing.Value;
                // Moves one character right from the bookmark's selection, so the typing goes in
                // after the bookmark.
                m_word.Selection.MoveRight(ref unit, ref count, ref missing);
                var _t = String.Format(" [{0}]", _x);
                m_word.Selection.TypeText(_t.ToUpper());
                // Extends left one character less than the typed text, so the selection covers
                // "[X]" without the leading space.
                object Count = _t.Length-1;
                object Extend = WdMovementType.wdExtend;
                m_word.Selection.MoveLeft(ref unit, ref Count, ref Extend);
                m_word.ActiveDocument.Bookmarks.Add(_cloneCur,ref missing);
                // An underscore per occurrence keeps clone names distinct.
                _cloneCur = _cloneCur + "_";
            }


        }
        public void addPictureToBookMark(string _bm, string _fn)
        {
            // A null file name does nothing; the picture is embedded in the document, not linked,
            // at the bookmark position.
            if (_fn != null)
            {
                GoTo(_bm);
                object LinkToFile = false;
                object SaveWithDocument = true;
                object Range = Missing.Value;
                m_word.Selection.InlineShapes.AddPicture(_fn, ref LinkToFile, ref SaveWithDocument, ref Range);  
            }
        }

        public void SetDocumentProperty(string propertyName, string propertyValue)
        {
            if (m_document == null) return;

            // Custom properties are reached by late binding with InvokeMember, since
            // CustomDocumentProperties is handled here as a plain object.
            var customProperties = m_document.CustomDocumentProperties;
            var customPropertiesType = customProperties.GetType();
            var binder = Type.DefaultBinder;

            object[] args = { propertyName, false, Microsoft.Office.Core.MsoDocProperties.msoPropertyTypeString, propertyValue };
            try
            {
                var property = customPropertiesType.InvokeMember("Item", BindingFlags.GetProperty, binder, customProperties, new object[] { propertyName });
                var type = property.GetType();
                type.InvokeMember("Value", BindingFlags.SetProperty, binder, property, new object[] { propertyValue });
                
            }
            catch
            {
                
                // Reached when the lookup or the set throws, e.g. for a missing name, and adds a
                // new string property; if Add fails, the exception reaches the caller.
                customPropertiesType.InvokeMember("Add", BindingFlags.InvokeMethod, null, customProperties, args);
                
            }
        }

        /// <summary>
        /// Returns null when no document is loaded, the property is missing or any call fails;
        /// non-string values come back through ToString.
        /// </summary>
        public string GetDocumentProperty(string propertyName)
        {
            if (m_document == null) return null;
            string propertyValue = null;
            try
            {
                object customProperties = m_document.CustomDocumentProperties;
                Type customPropertiesType = customProperties.GetType();
                object property = customPropertiesType.InvokeMember("Item", BindingFlags.GetProperty, null, customProperties, new object[] { propertyName });
                Type type = property.GetType();
                propertyValue = type.InvokeMember("Value", BindingFlags.GetProperty, null, property, new object[] { }).ToString();
            }
            catch
            {
            }
            return propertyValue;
        }

        /// <summary>
        /// true only when the Delete call succeeded; false when no document is loaded or no
        /// property has that name.
        /// </summary>
        public bool RemoveDocumentProperty(string propertyName)
        {
            if (m_document == null) return false;

            object customProperties = m_document.CustomDocumentProperties;
            try
            {
                Type customPropertiesType = customProperties.GetType();
                object property = customPropertiesType.InvokeMember("Item", BindingFlags.GetProperty, null, customProperties, new object[] { propertyName });
                property.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null, property, new object[] { });
            }
            catch
            {
                return false;
            }

            return true;
        }

    }
}
