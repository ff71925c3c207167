namespace PrimaryContactTool.ActPlugin
{
    /// <summary>
    /// The old and new text of a field that is copied.
    /// </summary>
    public class FieldHistory
    {
        public string FieldName { get; set; }
        public string OriginalValue { get; set; }
        public string NewValue { get; set; }
    }
}
