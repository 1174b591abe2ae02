/*
 * Fills a Word template from the command line: loads the file named by the first argument, types a
 * client, today's date and a bar code string into bookmarks, saves to the second argument's full
 * path and prints.
 */
using System;
using System.IO;
using WordWork;

namespace Example
{
    /// <summary>
    /// Пример: заполняет закладки шаблона, сохраняет документ и печатает его.
    /// Запуск: Example.exe шаблон.docx результат.docx
    /// </summary>
    public class Program
    {
        public static void Main(string[] _args)
        {
            using (var word = new WordHelperClass())
            {
                word.Load(_args[0]);
                word.GoToAndTypeText("client", "ООО «Ромашка»");
                word.GoToAndTypeTextF("date", "{0:dd.MM.yyyy}", DateTime.Today);
                word.GoToAndTypeText("barcode", BarCodeGenerator.GenerateBarCode(123456));
                // A failed save is only reported, and printing still follows.
                if (!word.Save(Path.GetFullPath(_args[1])))
                {
                    Console.Error.WriteLine("Не удалось сохранить " + _args[1]);
                }
                word.Print();
            }
        }
    }
}
