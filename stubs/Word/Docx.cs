// Заглушка Word: чтение и запись документа в пакет .docx (word/document.xml, docProps/custom.xml, картинки).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Пакет .docx: текст, закладки, картинки и пользовательские свойства, без форматирования
    /// </summary>
    internal static class Docx
    {
        private const string c_Schemas = "http://schemas.openxmlformats.org/";

        private const string c_Word = c_Schemas + "wordprocessingml/2006/main";

        private const string c_Relationships = c_Schemas + "officeDocument/2006/relationships";

        /// <summary>
        /// Every picture gets this one fixed extent, whereas Word sizes an inserted picture from
        /// the image.
        /// </summary>
        private const string c_Picture = "<w:r><w:drawing><wp:inline><wp:extent cx=\"1828800\" cy=\"1828800\"/><wp:docPr id=\"{0}\" name=\"Picture {0}\"/>"
            + "<a:graphic><a:graphicData uri=\"" + c_Schemas + "drawingml/2006/picture\"><pic:pic>"
            + "<pic:nvPicPr><pic:cNvPr id=\"{0}\" name=\"Picture {0}\"/><pic:cNvPicPr/></pic:nvPicPr>"
            + "<pic:blipFill><a:blip r:embed=\"image{1}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
            + "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"1828800\" cy=\"1828800\"/></a:xfrm><a:prstGeom prst=\"rect\"/></pic:spPr>"
            + "</pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing></w:r>";

        /// <summary>
        /// Only text, tabs, paragraph ends and bookmarks are taken from the body; formatting,
        /// pictures, breaks and the rest are dropped, unlike Word.
        /// </summary>
        internal static void Read(string _FileName, Document _document)
        {
            using (var zip = ZipFile.OpenRead(_FileName))
            {
                using (var stream = zip.GetEntry("word/document.xml").Open())
                {
                    ReadElement(XDocument.Load(stream).Root, _document, new Dictionary<string, Bookmark>());
                }
                var custom = zip.GetEntry("docProps/custom.xml");
                if (custom == null) return;
                using (var stream = custom.Open())
                {
                    foreach (var property in XDocument.Load(stream).Root.Elements())
                    {
                        // Each value is kept as its text, so numbers, dates and flags come back as
                        // strings, whereas Word keeps the stored type.
                        _document.m_Properties.Add((string)property.Attribute("name"), false, null, property.Value);
                    }
                }
            }
        }

        private static void ReadElement(XElement _element, Document _document, Dictionary<string, Bookmark> _bookmarks)
        {
            XNamespace w = c_Word;
            var text = _document.m_Text;
            foreach (var e in _element.Elements())
            {
                var id = (string)e.Attribute(w + "id") ?? "";
                if (e.Name == w + "t") text.Append(e.Value);
                else if (e.Name == w + "tab") text.Append('\t');
                else if (e.Name == w + "bookmarkStart")
                {
                    _bookmarks[id] = new Bookmark(_document.Bookmarks, (string)e.Attribute(w + "name"), text.Length, text.Length);
                    _document.Bookmarks.m_List.Add(_bookmarks[id]);
                }
                else if (e.Name == w + "bookmarkEnd" && _bookmarks.ContainsKey(id)) _bookmarks[id].m_End = text.Length;
                else if (e.Name != w + "pPr") ReadElement(e, _document, _bookmarks);
            }
            if (_element.Name == w + "p") text.Append('\r');
        }

        /// <summary>
        /// No formatting, styles or settings are written, unlike a file saved by Word.
        /// </summary>
        internal static void Write(Document _document, string _FileName)
        {
            var text = _document.m_Text.ToString();
            var bookmarks = _document.Bookmarks.m_List;
            var body = new StringBuilder("<w:p>");
            var run = new StringBuilder();
            var pictures = new SortedSet<int>();
            for (int i = 0; i <= text.Length; i++)
            {
                for (int k = 0; k < bookmarks.Count; k++)
                {
                    if (bookmarks[k].m_End == i && bookmarks[k].m_Start < i) Flush(body, run).AppendFormat("<w:bookmarkEnd w:id=\"{0}\"/>", k);
                }
                for (int k = 0; k < bookmarks.Count; k++)
                {
                    if (bookmarks[k].m_Start != i) continue;
                    Flush(body, run).AppendFormat("<w:bookmarkStart w:id=\"{0}\" w:name=\"{1}\"/>", k, SecurityElement.Escape(bookmarks[k].Name));
                    if (bookmarks[k].m_End == i) body.AppendFormat("<w:bookmarkEnd w:id=\"{0}\"/>", k);
                }
                if (i == text.Length) break;
                char c = text[i];
                if (c == '\r') Flush(body, run).Append(i < text.Length - 1 ? "</w:p><w:p>" : "");
                else if (c == '\t') Flush(body, run).Append("<w:r><w:tab/></w:r>");
                else if (c >= InlineShapes.c_FirstPicture && c - InlineShapes.c_FirstPicture < InlineShapes.s_Files.Count)
                {
                    pictures.Add(c - InlineShapes.c_FirstPicture);
                    Flush(body, run).AppendFormat(c_Picture, i + 1, c - InlineShapes.c_FirstPicture);
                }
                else run.Append(c);
            }
            Flush(body, run).Append("</w:p>");

            var types = new StringBuilder();
            var relationships = new StringBuilder();
            using (var zip = new ZipArchive(File.Create(_FileName), ZipArchiveMode.Create))
            {
                foreach (int k in pictures)
                {
                    var file = InlineShapes.s_Files[k];
                    var extension = Path.GetExtension(file).ToLowerInvariant();
                    var part = "media/image" + k + extension;
                    zip.CreateEntryFromFile(file, "word/" + part);
                    types.AppendFormat("<Override PartName=\"/word/{0}\" ContentType=\"image/{1}\"/>", part, extension.Substring(1).Replace("jpg", "jpeg"));
                    relationships.AppendFormat("<Relationship Id=\"image{0}\" Type=\"{1}/image\" Target=\"{2}\"/>", k, c_Relationships, part);
                }
                var properties = new StringBuilder();
                int pid = 2;
                foreach (var p in _document.m_Properties.m_List)
                {
                    // Every property is written as a string whatever its value's type, unlike
                    // Word.
                    properties.AppendFormat("<property fmtid=\"{{D5CDD505-2E9C-101B-9397-08002B2CF9AE}}\" pid=\"{0}\" name=\"{1}\"><vt:lpwstr>{2}</vt:lpwstr></property>",
                        pid++, SecurityElement.Escape(p.m_Name), SecurityElement.Escape(p.Value.ToString()));
                }
                Put(zip, "[Content_Types].xml", "<Types xmlns=\"" + c_Schemas + "package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/>"
                    + "<Override PartName=\"/docProps/custom.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.custom-properties+xml\"/>"
                    + types + "</Types>");
                Put(zip, "_rels/.rels", "<Relationships xmlns=\"" + c_Schemas + "package/2006/relationships\">"
                    + "<Relationship Id=\"document\" Type=\"" + c_Relationships + "/officeDocument\" Target=\"word/document.xml\"/>"
                    + "<Relationship Id=\"custom\" Type=\"" + c_Relationships + "/custom-properties\" Target=\"docProps/custom.xml\"/></Relationships>");
                Put(zip, "word/_rels/document.xml.rels", "<Relationships xmlns=\"" + c_Schemas + "package/2006/relationships\">" + relationships + "</Relationships>");
                Put(zip, "word/document.xml", "<w:document xmlns:w=\"" + c_Word + "\" xmlns:r=\"" + c_Relationships + "\""
                    + " xmlns:wp=\"" + c_Schemas + "drawingml/2006/wordprocessingDrawing\""
                    + " xmlns:a=\"" + c_Schemas + "drawingml/2006/main\""
                    + " xmlns:pic=\"" + c_Schemas + "drawingml/2006/picture\"><w:body>" + body + "</w:body></w:document>");
                Put(zip, "docProps/custom.xml", "<Properties xmlns=\"" + c_Schemas + "officeDocument/2006/custom-properties\""
                    + " xmlns:vt=\"" + c_Schemas + "officeDocument/2006/docPropsVTypes\">" + properties + "</Properties>");
            }
        }

        // дописывает накопленный текст прогоном
        private static StringBuilder Flush(StringBuilder _body, StringBuilder _run)
        {
            if (_run.Length > 0)
            {
                _body.Append("<w:r><w:t xml:space=\"preserve\">").Append(SecurityElement.Escape(_run.ToString())).Append("</w:t></w:r>");
                _run.Clear();
            }
            return _body;
        }

        private static void Put(ZipArchive _zip, string _name, string _xml)
        {
            using (var writer = new StreamWriter(_zip.CreateEntry(_name).Open()))
            {
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + _xml);
            }
        }
    }
}
