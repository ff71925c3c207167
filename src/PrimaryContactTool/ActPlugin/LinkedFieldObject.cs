using Act.Framework.MutableEntities;

namespace PrimaryContactTool.ActPlugin
{
    /// <summary>
    /// A contact field and the company field that it is linked to.
    /// </summary>
    public class LinkedFieldObject
    {
        public string ContactFieldName { get; set; }
        public string CompanyFieldName { get; set; }
        public MutableEntityFieldDescriptor ContactFD { get; set; }
        public MutableEntityFieldDescriptor CompanyFD { get; set; }
    }
}
