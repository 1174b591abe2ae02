/*
 * Aliases the Word interop namespace and declares Windows message and hit-test constants.
 */
using Word = Microsoft.Office.Interop.Word; 

namespace WordWork
{
    public enum WM
    {
        /// <summary>
        /// Windows message for a left mouse press outside the client area.
        /// </summary>
        WM_NCLBUTTONDOWN = 0xA1,
    }
    public enum WIN32
    {
        /// <summary>
        /// Hit-test code meaning the point is on the title bar.
        /// </summary>
        HTCAPTION = 0x02,
    }
}
