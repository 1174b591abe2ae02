using System.IO;

namespace Utils
{
    /// <summary>
    /// Временное хранилище библиотеки
    /// </summary>
    public static class TTempStore
    {
        /// <summary>
        /// Своя папка библиотеки во временной папке системы, создаётся при первом обращении
        /// </summary>
        public static readonly string s_RootPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "WordWork")).FullName;
    }
}
