namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
    /// <summary>
    ///   Represents types of simple fields.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        ///   Represents text values.
        /// </summary>
        String,
        
        /// <summary>
        ///   Represents floating point values.
        /// </summary>
        Decimal,
        
        /// <summary>
        ///   Represents dates in ISO format.
        /// </summary>
        ISODate,
        
        /// <summary>
        ///   Represents boolean type.
        /// </summary>
        Boolean,
        
        /// <summary>
        ///   Represents image data.
        /// </summary>
        Image,
        
        /// <summary>
        ///   Represents concept same by content.
        /// </summary>
        Concept,
        
        /// <summary>
        ///   Represents list of values.
        /// </summary>
        Enum,
    }
}
