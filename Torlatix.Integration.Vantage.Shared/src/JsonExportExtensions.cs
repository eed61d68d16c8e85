/*
 * Flattens the nested extracted-data tree of an export document into one dictionary whose keys
 * read like paths. ExtractedFields starts at the root field collection, and
 * ExtractResultFieldsFromCollection walks it recursively, passing down the name prefix built so
 * far. Plain fields go through AddFieldToCollection, which reads their values with GetFieldValue
 * or GetFirstFieldValue. Section levels are joined with "::", and repeated values or rows get a
 * zero-based "[n]" index. Every level writes into the single dictionary that ExtractedFields
 * creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    public static class JsonExportExtensions
    {
        /// <summary>
        /// Returns null when the document, its extracted data, its root or the root's field list is
        /// missing. Returns an empty dictionary when the root exists but has no fields.
        /// </summary>
        public static IDictionary<string, object> ExtractedFields(
            this ExtractedDataDocument document)
        {
            var extractedFields = document?.ExtractedData?.Root?.Fields;
            if (extractedFields == null)
            {
                return null;
            }

            var result = new Dictionary<string, object>();
            ExtractResultFieldsFromCollection(result, extractedFields, null);
            return result;
        }

        /// <summary>
        /// A string value takes precedence over a boolean one, and a field with neither gives null.
        /// </summary>
        private static object GetFieldValue(ExtractedField individualField)
        {
            if (individualField.HasStringValue)
            {
                return individualField.StringValue;
            }

            if (individualField.HasBooleanValue)
            {
                return individualField.BooleanValue;
            }

            return null;
        }

        /// <summary>
        /// Applies the same rule as GetFieldValue to the first entry; callers use it only when the
        /// list holds exactly one entry.
        /// </summary>
        private static object GetFirstFieldValue(ExtractedFieldList field)
        {
            if (field[0].HasStringValue)
            {
                return field[0].StringValue;
            }

            if (field[0].HasBooleanValue)
            {
                return field[0].BooleanValue;
            }

            return null;
        }

        /// <summary>
        /// A single value is stored under the bare name, for example "Total" or "Invoice::Total".
        /// Several values are indexed: values "a" and "b" of "Tag" under "Invoice" give
        /// "Invoice::Tag[0]" and "Invoice::Tag[1]". An empty list adds nothing, and Dictionary.Add
        /// throws if a key is already present.
        /// </summary>
        private static void AddFieldToCollection(Dictionary<string, object> resultFieldValues,
            ExtractedFieldList field,
            string parentCollectionName)
        {
            if (field.Count == 1)
            {
                var fieldKey = field.ConceptField.Name;
                if (!string.IsNullOrEmpty(parentCollectionName))
                {
                    fieldKey = parentCollectionName + "::" + field.ConceptField.Name;
                }

                var fieldValue = GetFirstFieldValue(field);
                resultFieldValues.Add(fieldKey, fieldValue);
            }
            else
            {
                if (field.Count > 1)
                {
                    var count = 0;
                    foreach (var extractedField in field)
                    {
                        var fieldKey = $"{field.ConceptField.Name}[{count++}]";
                        if (!string.IsNullOrEmpty(parentCollectionName))
                        {
                            fieldKey = parentCollectionName + "::" + fieldKey;
                        }

                        var fieldValue = GetFieldValue(extractedField);
                        resultFieldValues.Add(fieldKey, fieldValue);
                    }
                }
            }
        }

        /// <summary>
        /// Concept fields become sections: one row recurses with the section name as the prefix,
        /// and several rows recurse once per row with an indexed prefix. For example, a two-row
        /// "Lines" section holding "Amount" yields "Lines[0]::Amount" and "Lines[1]::Amount".
        /// </summary>
        private static void ExtractResultFieldsFromCollection(Dictionary<string, object> resultFieldValues,
            ExtractedFieldListCollection fields,
            string parentCollectionName)
        {
            foreach (var field in fields)
            {
                if (field.ConceptField.FieldType != FieldType.Concept)
                {
                    AddFieldToCollection(resultFieldValues, field, parentCollectionName);
                }

                if (field.FieldType == FieldType.Concept)
                {
                    string sectionName;
                    if (string.IsNullOrEmpty(parentCollectionName))
                    {
                        sectionName = field.ConceptField.Name;
                    }
                    else
                    {
                        sectionName = parentCollectionName + "::" + field.ConceptField.Name;
                    }
                    if (field.Count == 1)
                    {
                        ExtractResultFieldsFromCollection(resultFieldValues, field[0].ObjectValue.Fields, sectionName);
                        continue;
                    }
                    if (field.Count > 1)
                    {
                        var count = 0;
                        foreach (var row in field)
                        {
                            var fieldName = $"{sectionName}[{count++}]";
                            ExtractResultFieldsFromCollection(resultFieldValues, row.ObjectValue.Fields, fieldName);
                        }
                    }
                }
            }
        }

        private static string ReplaceIllegalCharsInFileName(string input)
        {
            // Replaces every character that is invalid in a file name or a path with an
            // underscore, so "a/b" becomes "a_b".
            var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            for (var i = 0; i < invalidChars.Length; i++)
            {
                var invalidChar = invalidChars[i];
                input = input.Replace(invalidChar.ToString(), "_");
            }
            return input;
        }
    }
}
