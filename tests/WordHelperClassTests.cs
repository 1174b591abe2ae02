/*
 * Exercises WordHelperClass against the Word stub, whose WINWORD process starts from the test
 * binaries' folder and whose printer is standard output. Tests open template.docx directly or a
 * copy placed by NewFile, act through the helper, then check bookmark names and text or the
 * printout captured by Printed. Expected values are mostly built by editing c_Text and
 * s_Bookmarks, so any change to the template's text or bookmarks must be mirrored there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Utils;
using Xunit;

namespace WordWork.Tests
{
    /// <summary>
    /// Задания WordHelperClass на заглушке Word; тесты класса идут по одному, каждый со своим WINWORD
    /// </summary>
    public class WordHelperClassTests
    {
        /// <summary>
        /// The template as the stub prints it: each paragraph's closing '\r' comes out as '\n',
        /// giving one line per paragraph.
        /// </summary>
        private const string c_Text = "Клиент: ФИО\nДата: 01.01.2000\nПодпись: ФИО\nКопия: ФИО\nТовар: товар\n";

        /// <summary>
        /// Visible bookmarks of template.docx in the stub's enumeration order, alphabetical
        /// ignoring case; the first three are the client kin that the kin tests use.
        /// </summary>
        private static readonly string[] s_Bookmarks = { "client", "Client_", "client__", "date", "item" };

        private static string TestFile(string _name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _name);
        }

        private static string NewFile(string _name)
        {
            return Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "WordWork.Tests", Guid.NewGuid().ToString())).FullName, _name);
        }

        private static WordHelperClass Open(string _file)
        {
            var word = new WordHelperClass();
            word.Load(_file);
            return word;
        }

        /// <summary>
        /// Текст с принтера заглушки - стандартного вывода
        /// </summary>
        private static string Printed(WordHelperClass _word)
        {
            // Print must return true; the stub writes the active document to Console.Out, and
            // finally restores the old writer even when the assertion fails.
            var output = Console.Out;
            var printer = new StringWriter();
            Console.SetOut(printer);
            try
            {
                Assert.True(_word.Print());
            }
            finally
            {
                Console.SetOut(output);
            }
            return printer.ToString();
        }

        [Fact]
        public void Load_OpensCopyOfTemplateInWord()
        {
            var template = TestFile("template.docx");
            // Copies left in the temp store by earlier runs are counted first, so Load must add
            // exactly one more.
            int copies = Directory.GetFiles(TTempStore.s_RootPath, "template*").Length;
            using (var word = Open(template))
            {
                Assert.Equal(copies + 1, Directory.GetFiles(TTempStore.s_RootPath, "template*").Length);
                Assert.Equal(template, word.FileName);
                var first = word.Process;
                word.ActivateHandle();
                // Reload must end the first WINWORD process, start a new one and load the same
                // text again.
                word.Reload();
                Assert.True(first.HasExited);
                Assert.False(word.Process.HasExited);
                Assert.Equal(c_Text, Printed(word));
            }
            Assert.Throws<FileNotFoundException>(() => new WordHelperClass().Load(TestFile("нет.docx")));
        }

        [Fact]
        public void ExtracktBookMarks_ListsVisibleBookmarksAndKin()
        {
            using (var word = Open(TestFile("template.docx")))
            {
                Assert.Equal(s_Bookmarks, word.ExtracktBookMarks());
                Assert.Equal(s_Bookmarks, WordHelperClass.ExtracktBookMarks(word.Document));
                Assert.True(WordHelperClass.existInList(s_Bookmarks.ToList(), "Client_"));
                Assert.False(WordHelperClass.existInList(s_Bookmarks.ToList(), "client_"));
                // Kin lookup from CLIENT_ must give client, Client_ and client__, so the matching
                // here ignores case and the number of trailing underscores.
                Assert.Equal(s_Bookmarks.Take(3), word.GetEqualsBookMark("CLIENT_"));
            }
        }

        [Fact]
        public void GoToAndTypeText_TypesTextInsideBookmark()
        {
            using (var word = Open(TestFile("template.docx")))
            {
                word.GoToAndTypeText("date", "11.12.2026");
                word.GoToAndTypeTextF("item", "{0} x {1}", "стол", 2);
                // The stub's GoTo throws ArgumentException for an unknown bookmark; the helper
                // must absorb it, and the final printout shows no change beyond the two edits.
                word.GoToAndTypeText("нет", "текст");
                // In the stub, typing over the whole of a non-empty bookmark deletes it, so
                // reading the new text back checks that a bookmark still surrounds what was typed.
                Assert.Equal("11.12.2026", word.GetTextBookMark("date"));
                Assert.Equal("стол x 2", word.GetTextBookMark("item"));
                Assert.Equal(c_Text.Replace("01.01.2000", "11.12.2026").Replace("товар", "стол x 2"), Printed(word));
            }
        }

        [Fact]
        public void FillBookMark_ReplacesTextOfOneOrAllKin()
        {
            using (var word = Open(TestFile("template.docx")))
            {
                word.FillBookMark("date", "31.12.2026");
                Assert.Contains("Дата: 31.12.2026\n", Printed(word));
                // The stem client must reach every kin bookmark, the first three of s_Bookmarks,
                // each then holding the new text.
                word.GoToAndReplaceTextInAllBookMark("client", "Иванов");
                Assert.All(s_Bookmarks.Take(3), b => Assert.Equal("Иванов", word.GetTextBookMark(b)));
            }
        }

        [Fact]
        public void DeleteBookMark_RemovesBookmarkWithItsText()
        {
            using (var word = Open(TestFile("template.docx")))
            {
                word.DeleteBookMark("date");
                word.AllDelBookMark("client_");
                Assert.Equal(new[] { "item" }, word.ExtracktBookMarks());
                // Text goes with the bookmarks: every ФИО and the date vanish while the labels
                // stay, so 'Клиент: ФИО' prints as 'Клиент: '.
                Assert.Equal(c_Text.Replace("ФИО", "").Replace("01.01.2000", ""), Printed(word));
            }
        }

        [Fact]
        public void AddBookMarkByExistBookMark_ClonesAfterEachKinFiveTimesAtMost()
        {
            using (var word = Open(TestFile("template.docx")))
            {
                word.AddBookMarkByExistBookMark("client");
                Assert.Equal("[CLIENT]", word.GetTextBookMark("client0__"));
                // Six requests must give only five clones, item0 to item4; the sixth adds nothing.
                for (int i = 0; i < 6; i++)
                {
                    word.AddBookMarkByExistBookMark("item");
                }
                Assert.Equal(new[] { "item", "item0", "item1", "item2", "item3", "item4" }, word.ExtracktBookMarks().Where(b => b.StartsWith("item")));
                Assert.Equal("[ITEM]", word.GetTextBookMark("item4"));
                // Each clone adds a space and its bracketed upper-case name after its source; the
                // client clone ends the Копия line, just before the Товар line.
                Assert.EndsWith("ФИО [CLIENT]\nТовар: товар [ITEM] [ITEM] [ITEM] [ITEM] [ITEM]\n", Printed(word));
            }
        }

        [Fact]
        public void Save_WritesDocxWithTextAndBookmarks()
        {
            var copy = NewFile("zakaz.docx");
            var other = NewFile("other.docx");
            File.Copy(TestFile("template.docx"), copy);
            using (var word = Open(copy))
            {
                word.GoToAndTypeText("date", "11.12.2026");
                Assert.True(word.Save());
                // A path under a regular file can't be created, so Save must return false instead
                // of throwing.
                Assert.False(word.Save(Path.Combine(copy, "other.docx")));
                word.GoToAndTypeText("item", "стол");
                word.Save(other);
                // The copy must not hold the later item edit, because saving under another name
                // must leave the loaded file alone.
                word.Load(copy);
                Assert.Equal("товар", word.GetTextBookMark("item"));
                word.Load(other);
                Assert.Equal(s_Bookmarks, word.ExtracktBookMarks());
                Assert.Equal(c_Text.Replace("01.01.2000", "11.12.2026").Replace("товар", "стол"), Printed(word));
            }
        }

        [Fact]
        public void Dispose_EndsWordAndRemovesLockFiles()
        {
            var copy = NewFile("zakaz.docx");
            File.Copy(TestFile("template.docx"), copy);
            var folder = Path.GetDirectoryName(copy);
            // у имени длиннее 6 символов Word отрезает первые два
            var locks = new[] { Path.Combine(folder, "~$zakaz.docx"), Path.Combine(folder, "~$govor_1.docx") };
            var word = Open(copy);
            word.Save(Path.Combine(folder, "dogovor_1.docx"));
            var process = word.Process;
            // The stub writes no lock files, so empty ones are made here for the loaded file and
            // for the file saved under a new name, and Dispose must remove both. zakaz has 5
            // characters and keeps them, while dogovor_1 has 9 and loses its first two, giving
            // govor_1.
            Array.ForEach(locks, l => File.WriteAllText(l, ""));
            // Dispose is called directly rather than through using, so the state afterwards can be
            // checked: WINWORD has exited and Document is null.
            word.Dispose();
            Assert.True(process.HasExited);
            Assert.Null(word.Document);
            Assert.DoesNotContain(locks, File.Exists);
        }

        [Fact]
        public void GoToAndInsetDoc_InsertsDocumentAndRenamesCollidingBookmarks()
        {
            using (var word = Open(TestFile("template.docx")))
            {
                int words = Process.GetProcessesByName("WINWORD").Length;
                word.GoToAndInsetDoc("item", TestFile("нет.docx"));
                Assert.Equal(words, Process.GetProcessesByName("WINWORD").Length);
                Assert.Equal(c_Text, Printed(word));
                word.GoToAndInsetDoc("item", TestFile("insert.docx"));
                Assert.EndsWith("Товар: Вставка 12.12.2026 доп\n\n", Printed(word));
                // The inserted text replaces the item text and is followed by one empty paragraph.
                // The host's date keeps its text, the inserted date comes back with one underscore
                // added, and extra, which clashes with nothing, keeps its name.
                Assert.Equal("01.01.2000", word.GetTextBookMark("date"));
                Assert.Equal("12.12.2026", word.GetTextBookMark("date_"));
                Assert.Equal("доп", word.GetTextBookMark("extra"));
            }
        }

        [Fact]
        public void addPictureToBookMark_SavesInlinePicture()
        {
            var picture = NewFile("logo.png");
            var saved = NewFile("picture.docx");
            File.WriteAllBytes(picture, new byte[] { 137, 80, 78, 71 });
            using (var word = Open(TestFile("template.docx")))
            {
                // The stub's AddPicture throws FileNotFoundException for null too, as
                // File.Exists(null) is false, so a null name must be turned away before it; a
                // missing real file must still throw.
                word.addPictureToBookMark("item", null);
                Assert.Equal(c_Text, Printed(word));
                Assert.Throws<FileNotFoundException>(() => word.addPictureToBookMark("item", TestFile("нет.png")));
                word.addPictureToBookMark("item", picture);
                word.Save(saved);
            }
            using (var zip = ZipFile.OpenRead(saved))
            {
                var media = zip.Entries.Single(e => e.FullName.StartsWith("word/media/"));
                Assert.Equal(4, media.Length);
                var document = new StreamReader(zip.GetEntry("word/document.xml").Open()).ReadToEnd();
                // The drawing run must come right after 'Товар: ', where the item bookmark starts.
                Assert.Contains("Товар: </w:t></w:r><w:r><w:drawing>", document);
                // The stub numbers pictures across the whole test process, so the image id is read
                // from the stored part's name instead of being assumed.
                Assert.Contains("r:embed=\"" + Path.GetFileNameWithoutExtension(media.Name) + "\"", document);
            }
        }

        [Fact]
        public void Print_FailsWithoutDocument()
        {
            Assert.False(new WordHelperClass().Print());
        }

        [Fact]
        public void DocumentProperty_SetGetRemoveAndSave()
        {
            var saved = NewFile("properties.docx");
            using (var word = Open(TestFile("template.docx")))
            {
                Assert.Equal("Шаблон", word.GetDocumentProperty("Автор"));
                word.SetDocumentProperty("Автор", "Петров");
                Assert.Equal("Петров", word.GetDocumentProperty("Автор"));
                word.SetDocumentProperty("Номер", "15");
                // Removing works once; a second call finds nothing and gives false.
                Assert.True(word.RemoveDocumentProperty("Автор"));
                Assert.False(word.RemoveDocumentProperty("Автор"));
                // The stub's indexer throws KeyNotFoundException for an unknown name; the helper
                // must answer null instead.
                Assert.Null(word.GetDocumentProperty("Автор"));
                word.Save(saved);
                word.Load(saved);
                Assert.Equal("15", word.GetDocumentProperty("Номер"));
            }
        }
    }
}
