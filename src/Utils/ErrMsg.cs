using System;
using System.IO;

namespace Utils
{
    /// <summary>
    /// Сообщения об ошибках
    /// </summary>
    public static class ErrMsg
    {
        /// <summary>
        /// Записывает ошибку в журнал errors.log временного хранилища, ничего не показывая пользователю
        /// </summary>
        /// <param name="_e">ошибка</param>
        /// <param name="_place">где она случилась</param>
        public static void LogUnShownError(Exception _e, string _place)
        {
            // The exception text includes the stack trace, so one entry may span several lines;
            // reading s_RootPath makes TTempStore create the folder first.
            File.AppendAllText(Path.Combine(TTempStore.s_RootPath, "errors.log"),
                string.Format("{0} {1}: {2}{3}", DateTime.Now, _place, _e, Environment.NewLine));
        }
    }
}
