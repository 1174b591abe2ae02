// Заглушка Word: перечисления Word и Office, которыми пользуется WordWork.
namespace Microsoft.Office.Interop.Word
{
    public enum WdWindowState
    {
        /// <summary>
        /// Zero here, while Word's wdWindowStateMinimize is 2.
        /// </summary>
        wdWindowStateMinimize,
    }

    public enum WdColorIndex
    {
        wdNoHighlight,
    }

    public enum WdGoToItem
    {
        wdGoToBookmark,
    }

    public enum WdUnits
    {
        wdCharacter,
    }

    public enum WdMovementType
    {
        wdExtend,
    }

    public enum WdOpenFormat
    {
        wdOpenFormatAuto,
    }
}

namespace Microsoft.Office.Core
{
    public enum MsoDocProperties
    {
        msoPropertyTypeString,
    }
}
