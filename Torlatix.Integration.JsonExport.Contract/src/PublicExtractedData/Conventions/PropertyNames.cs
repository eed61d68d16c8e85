/*
 * Gathers JSON property-name strings as compile-time constants, grouped in nested static classes
 * so the same string, such as "Id", can sit in both Object and ExtractedField. They are internal,
 * so only this assembly can use them. Being const, each value is copied into every use at compile
 * time, so editing a string changes every name that refers to it.
 */
namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.Conventions
{
    internal static class PropertyNames
    {
        public const string DataStructure = "DataStructure";
        public const string DocumentDefinition = "DocumentDefinition";
        public const string RootObject = "RootObject";
        public const string Objects = "Objects";
        
        /// <summary>
        /// Entries ending in Legacy give a second spelling for a slot; for instance, FieldsList
        /// "List" pairs with FieldsListLegacy "ExtractedFields".
        /// </summary>
        internal static class ExtractedFieldsList
        {
            public const string Name = "Name";
            public const string FieldIdLegacy = "FieldId";
            public const string FieldsList = "List";
            public const string FieldsListLegacy = "ExtractedFields";
        }
        
        internal static class Concept
        {
            public const string Name = "Concept";
            public const string Id = "ConceptId";
        }

        internal static class Values
        {
            public const string Value = "Value";
            public const string EnumValueLegacy = "EnumValue";
            public const string BooleanValueLegacy = "BooleanValue";
        }
        
        internal static class Object
        {
            public const string Id = "Id";
            public const string Annotation = "Annotation";
            public const string Annotations = "Annotations";

            public const string Fields = "Fields";
            public const string FieldsLegacy = "ExtractedFieldLists";
        }

        internal static class ExtractedField
        {
            public const string Id = "Id";
            public const string IsVerified = "IsVerified";
            public const string NeedVerification = "NeedVerification";
        }
    }
}
