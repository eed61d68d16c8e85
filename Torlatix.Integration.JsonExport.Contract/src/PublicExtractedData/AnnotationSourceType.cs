namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
    /// <summary>
    ///   Represents source type for object.
    /// </summary>
    public enum AnnotationSourceType
    {
        /// <summary>
        /// Zero is the default, so an unset value reads as None.
        /// </summary>
        None = 0,
        Text = 1,
        Image = 2,
    }
}
