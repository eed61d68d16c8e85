namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON.Models
{
    /// <summary>
    ///   Represents cardinality in serialized in model form.
    /// </summary>
    public struct FieldCardinality
    {
        /// <summary>
        ///   Reagdresses any number of values
        /// </summary>
        public const int Any = -1;

        /// <summary>
        ///   Gets and sets minimal number of values.
        /// </summary>
        public int Min { get; set; }

        /// <summary>
        ///   Gets and sets maximal number of values.
        /// </summary>
        public int Max { get; set; }
    }
}
