// Заглушка Word: пользовательское свойство документа.
namespace Microsoft.Office.Core
{
    public class DocumentProperty
    {
        private DocumentProperties m_Owner;

        internal string m_Name;

        internal DocumentProperty(DocumentProperties _owner, string _Name, object _Value)
        {
            m_Owner = _owner;
            m_Name = _Name;
            Value = _Value;
        }

        public object Value { get; set; }

        public void Delete()
        {
            m_Owner.m_List.Remove(this);
        }
    }
}
