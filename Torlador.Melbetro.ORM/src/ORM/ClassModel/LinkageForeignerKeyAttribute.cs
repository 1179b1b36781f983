/*
 * Marks a property as a foreign key whose target model type is given as a format string rather
 * than a Type. It also holds a format string for the display text member, defaulting to
 * "{{=TextMember}}", the key column, defaulting to "Id", and the selector's title. Filter stays an
 * empty anonymous object unless it is set.
 */
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.ClassModel
{
    public class LinkageForeignerKeyAttribute : PropertyBaseAttribute
    {
        public string TextColumnMemberFormatString { get; set; } = "";
        public string KeyColumn { get; set; } = "";

        public string SelectorTitle { get; set; }
        public string ModelTypeFormatString { get; private set; }

        public object Filter { get; set; } = new { };

        public LinkageForeignerKeyAttribute(string modelTypeFormatString, string textColumnMemberFormatString = "{{=TextMember}}", string keyColumn = "Id", string selectorTitle = "")
        {
            ModelTypeFormatString = modelTypeFormatString;
            KeyColumn = keyColumn;
            TextColumnMemberFormatString = textColumnMemberFormatString;
            SelectorTitle = selectorTitle;
        }
    }
}
