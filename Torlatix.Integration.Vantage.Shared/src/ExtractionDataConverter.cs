/*
 * Turns extracted document data into flat record fields and table rows, all keyed by full names
 * joined with "::". GetPossibleFields walks a skill's field tree into definitions for plain fields
 * and for the children of repeatable fields. CreateValueFieldsMap walks the extracted object tree
 * into a list of values per full name. ExtractFieldValues joins the two, so the definition lists
 * it receives must first be filled by GetPossibleFields. CreateDocumentDefinitionFieldsMap
 * flattens a document definition into its leaf fields using the same naming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using Torlatix.Integration.Vantage.Shared.PublicApi.Models;
using ExtractedFieldType = Torlatix.Integration.JsonExport.Contract.PublicExtractedData.FieldType;
using SkillFieldType = Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FieldType;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    public class ExtractionDataConverter
    {
        /// <summary>
        /// Extracts the field values.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="repeatableFields">The repeatable fields.</param>
        /// <param name="extractedData">The extracted data.</param>
        /// <param name="recordsFields">output</param>
        /// <param name="lineItems">output</param>
        public static void ExtractFieldValues(List<FieldDefinition> fields, List<FieldDefinition> repeatableFields, ExtractedData extractedData,
            Dictionary<string, RecordField> recordsFields, Dictionary<string, List<Dictionary<string, RecordField>>> lineItems,
            bool filterHiddenFields = false)
        {
            //case-sensitive
            var extractedFieldsMap = CreateValueFieldsMap(extractedData.Root, filterHiddenFields);
            // Each plain field takes only its first extracted value. Add throws if the same
            // FullName occurs twice in fields or is already present in recordsFields.
            foreach (var fieldDef in fields)
            {
                if (extractedFieldsMap.TryGetValue(fieldDef.FullName, out var fieldValues) &&
                    fieldValues.Any())
                {
                    recordsFields.Add(fieldDef.FullName, new RecordField() { FullName = fieldDef.FullName,
                        Value = fieldValues[0],
                        TextFormat = fieldDef.FieldModel.TextFormat });
                }
            }

            var linesItemValuesMap = new Dictionary<string, Dictionary<string, RecordField>>();
            foreach (var repeatableFieldDef in repeatableFields)
            {
                if (extractedFieldsMap.TryGetValue(repeatableFieldDef.FullName, out var fieldValues) &&
                    fieldValues.Any())
                {
                    // The i-th value of every column goes to row i, so columns with the same table
                    // prefix end up side by side in one row.
                    for (int i = 0; i < fieldValues.Count; i++)
                    {
                        // Builds the row key from the table path and the index, e.g. FullName
                        // "Items::Price" with model name "Price" at i = 2 gives "Items_2". Replace
                        // acts on every occurrence of "::Price" in the name, not just the last
                        // one.
                        string parentLinesItemFullName = repeatableFieldDef.FullName.Replace($"::{repeatableFieldDef.FieldModel.Name}", $"_{i}");

                        // The first column to reach a given row index creates that row's
                        // dictionary; later columns reuse it.
                        if (!linesItemValuesMap.TryGetValue(parentLinesItemFullName, out var lineItemValues))
                        {
                            lineItemValues = new Dictionary<string, RecordField>();
                            linesItemValuesMap.Add(parentLinesItemFullName, lineItemValues);
                        }
                        // Add throws if repeatableFields holds the same FullName twice.
                        lineItemValues.Add(repeatableFieldDef.FullName, new RecordField()
                        {
                            FullName = repeatableFieldDef.FullName,
                            Value = fieldValues[i],
                            TextFormat = repeatableFieldDef.FieldModel.TextFormat
                        });
                    }
                }
            }

            foreach (var rowKey in linesItemValuesMap.Keys)
            {
                // Cuts the key at its last underscore, so "Items_2" gives table "Items". A table
                // name that itself contains an underscore keeps it, because only the index suffix
                // is removed.
                string tableName = rowKey.Remove(rowKey.LastIndexOf("_", StringComparison.InvariantCulture));
                if (!lineItems.TryGetValue(tableName, out var currentLinesItems))
                {
                    currentLinesItems = new List<Dictionary<string, RecordField>>();
                    lineItems.Add(tableName, currentLinesItems);
                }
                currentLinesItems.Add(linesItemValuesMap[rowKey]);
            }
        }

        /// <summary>
        /// Each root field starts its path with its own name, so nested leaves get names such as
        /// "Invoice::Total".
        /// </summary>
        public static Dictionary<string, ConceptField> CreateDocumentDefinitionFieldsMap(DocumentDefinition documentDefinition, bool filterHiddenFields = false)
        {
            //case-sensitive
            var map = new Dictionary<string, ConceptField>();
            foreach (var documentDefinitionField in documentDefinition.Root.Fields)
            {
                CreateDocumentDefinitionFieldsMap(documentDefinitionField.Name, documentDefinitionField, map, filterHiddenFields);
            }
            return map;
        }

        private static void CreateDocumentDefinitionFieldsMap(string parentName, ConceptField field, Dictionary<string, ConceptField> fields, bool filterHiddenFields)
        {
            // When filtering is on, a hidden field is dropped together with its whole subtree.
            if (filterHiddenFields && field.Hidden)
                return;

            // Concept fields are only containers. Their children, across every value concept, are
            // visited and only non-concept leaves are stored. Add throws if two leaves resolve to
            // the same path.
            if (field.FieldType == ExtractedFieldType.Concept)
            {
                foreach (var concept in field.ValueConcepts)
                {
                    foreach (var childField in concept.Fields)
                    {
                        CreateDocumentDefinitionFieldsMap($"{parentName}::{childField.Name}", childField, fields, filterHiddenFields);
                    }
                }
            }
            else
            {
                fields.Add(parentName, field);
            }
        }

        public static Dictionary<string, List<FieldValue>> CreateValueFieldsMap(ExtractedObject rootObject, bool filterHiddenFields = false)
        {
            //case-sensitive
            var map = new Dictionary<string, List<FieldValue>>();
            // A null root or a null Fields collection yields an empty map. The path starts empty,
            // so top-level fields keep their bare names.
            if (rootObject?.Fields != null)
            {
                ProcessExtractedFieldListCollection(string.Empty, rootObject.Fields, map, filterHiddenFields);
            }

            return map;
        }

        private static void ProcessExtractedFieldListCollection(string parentName, ExtractedFieldListCollection listCollection,
            Dictionary<string, List<FieldValue>> map, bool filterHiddenFields)
        {
            foreach (var fieldList in listCollection)
            {
                ProcessExtractedFieldList(parentName, fieldList, map, filterHiddenFields);
            }
        }

        private static void ProcessExtractedFieldList(string parentName, ExtractedFieldList fieldList,
            Dictionary<string, List<FieldValue>> map, bool filterHiddenFields)
        {
            foreach (var extractedField in fieldList)
            {
                // Skipping a hidden concept also skips everything nested in it.
                if (filterHiddenFields && extractedField.ConceptField.Hidden)
                {
                    continue;
                }

                // This "::" naming matches the FullName built in GetPossibleFields, which is what
                // lets ExtractFieldValues find values by definition name.
                string name = parentName.Length > 0 ? $"{parentName}::{extractedField.ConceptField.Name}" : extractedField.ConceptField.Name;
                if (extractedField.FieldType == ExtractedFieldType.Concept)
                {
                    // Nested objects recurse with the longer path. Every occurrence of a repeated
                    // row adds to the same list under one key, so values accumulate in traversal
                    // order and their position becomes the row index used by ExtractFieldValues.
                    ProcessExtractedFieldListCollection(name, extractedField.ObjectValue.Fields, map, filterHiddenFields);
                }
                else
                {
                    if (!map.TryGetValue(name, out var value))
                    {
                        value = new List<FieldValue>();
                        map.Add(name, value);
                    }

                    // RawValue comes from the first annotation only. A missing boolean becomes
                    // false, and EnumValue holds the enum member's name or null.
                    value.Add(new FieldValue
                    {
                        Value = extractedField.StringValue,
                        RawValue = extractedField?.Annotations?.FirstOrDefault()?.RawValue,
                        BooleanValue = extractedField.BooleanValue ?? false,
                        EnumValue = extractedField.EnumValue?.Name,
                        Type = extractedField.FieldType
                    });
                }
            }
        }

        /// <summary>
        /// Starts every top-level field with an empty path. Results are appended to the caller's
        /// lists, which are not cleared first.
        /// </summary>
        public static void GetPossibleFields(FieldDto[] skillFields, List<FieldDefinition> fields, List<FieldDefinition> repeatableFields)
        {
            var rootFieldName = "";
            foreach (var fieldDto in skillFields)
            {
                GetPossibleFields(fieldDto, rootFieldName, false, fields, repeatableFields);
            }
        }

        private static void GetPossibleFields(FieldDto field, string rootFieldName, bool isRootRepeatable,
            List<FieldDefinition> fields, List<FieldDefinition> repeatableFields)
        {
            var fieldName = "";
            if (rootFieldName.Length > 0)
            {
                fieldName = $"{rootFieldName}::";
            }

            fieldName += field.Name;

            // A repeatable field adds only its direct children, named "<field>::<child>", as
            // repeatable definitions. It is not added to fields itself, and grandchildren are not
            // visited. With no children it adds nothing.
            if (field.IsRepeatable.HasValue && field.IsRepeatable.Value)
            {
                if (field.Children == null)
                {
                    return;
                }

                repeatableFields.AddRange(field.Children.Select(child => new FieldDefinition()
                {
                    FullName = $"{fieldName}::{child.Name}",
                    FieldModel = child
                }));

                return;
            }

            // Group, CheckmarkGroup and Picture fields hold no value of their own, so they are
            // left out of fields, but their children are still walked below.
            if (field.Type != SkillFieldType.Group
                && field.Type != SkillFieldType.CheckmarkGroup
                && field.Type != SkillFieldType.Picture)
            {
                fields.Add(new FieldDefinition()
                {
                    FullName = fieldName,
                    FieldModel = field
                });
            }

            if (field.Children == null)
            {
                return;
            }

            foreach (var subField in field.Children)
            {
                GetPossibleFields(subField, fieldName, isRootRepeatable, fields, repeatableFields);
            }
        }
    }
}
