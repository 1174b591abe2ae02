// Заглушка Word: создаваемый класс приложения Word.
namespace Microsoft.Office.Interop.Word
{
    public class ApplicationClass : Application
    {
    }
}
