// Заглушка Word: пользовательские свойства документа; WordWork обращается к ним через отражение.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public class DocumentProperties
    {
        internal List<DocumentProperty> m_List = new List<DocumentProperty>();

        public DocumentProperty this[string _Name]
        {
            get
            {
                return m_List.Find(p => p.m_Name == _Name) ?? throw new KeyNotFoundException(_Name);
            }
        }

        /// <summary>
        /// Type and LinkToContent are ignored; in Office, Type sets the value's type.
        /// </summary>
        public DocumentProperty Add(string _Name, bool _LinkToContent, object _Type, object _Value)
        {
            var property = new DocumentProperty(this, _Name, _Value);
            m_List.Add(property);
            return property;
        }
    }
}
