using System.Runtime.InteropServices;

namespace Utils
{
    /// <summary>
    /// Функции Win32
    /// </summary>
    public static class Win32Wrapper
    {
        /// <summary>
        /// Ищет окно верхнего уровня по классу и заголовку
        /// </summary>
        /// <returns>описатель окна, 0 - не найдено</returns>
        [DllImport("user32.dll")]
        public static extern int FindWindow(string _ClassName, string _WindowName);
    }
}
