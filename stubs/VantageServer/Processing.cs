// Stand-in for the Vantage cloud service: the document processing, computed from the uploaded text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using ExportFieldType = Torlatix.Integration.JsonExport.Contract.PublicExtractedData.FieldType;
using SkillFieldType = Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FieldType;

namespace VantageServer
{
	static class Processing
	{
		public sealed class ClassResult
		{
			public string ResultClass;
			public bool IsConfident;
			public List<(string Name, int Confidence)> Confidences;
		}

		public sealed class Result
		{
			public List<string> Missing;
			public string Json;
			public string Text;
			public ClassResult Classification;
		}

		private static readonly Regex FieldLine = new Regex(@"^\s*([^:\r\n]+?)\s*:\s*(.*?)\s*$", RegexOptions.Multiline);

		public static string Text(byte[] data) => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');

		/// <summary>
		/// The document's text is its files' text; every `Name: value` line whose Name is a field of the skill (any
		/// depth, case-insensitive) gives that field a value, in the order of the lines.
		/// </summary>
		public static Result Process(Txn t, Doc d)
		{
			var text = string.Join("\n", d.Sources.Select(f => Text(f.Data)));
			var names = new HashSet<string>(Leaves(t.Skill.Fields, false).Select(f => f.Name), StringComparer.OrdinalIgnoreCase);
			var values = new Dictionary<string, List<Group>>(StringComparer.OrdinalIgnoreCase);
			foreach (Match m in FieldLine.Matches(text))
			{
				var name = m.Groups[1].Value;
				if (!names.Contains(name))
					continue;
				if (!values.TryGetValue(name, out var list))
					values[name] = list = new List<Group>();
				list.Add(m.Groups[2]);
			}

			var definition = new DocumentDefinition();
			definition.Root = BuildConcept(definition, t.Skill.Id, t.Skill.Name, t.Skill.Fields);
			definition.SetReadOnly();
			var data = new ExtractedData(definition) { Root = new ExtractedObject(definition.Root) };
			Fill(data.Root, t.Skill.Fields, values, -1);

			var classification = Classify(t.Skill, text);
			var export = new ExtractedDataExportResult
			{
				Version = "1",
				Transaction = new ExtractedDataTransaction
				{
					Id = t.Id,
					SkillId = t.Skill.Id,
					SkillName = t.Skill.Name,
					CreationTime = t.Created,
					RegistrationParameters = t.Parameters,
					SourceFiles = d.Sources.Select(f => new FileModel { Id = f.Id, Name = f.Name }).ToList(),
					Documents = new[]
					{
						new ExtractedDataDocument
						{
							Id = d.Id,
							ExtractedData = data,
							RegistrationParameters = d.Parameters,
							ClassificationResult = classification == null ? null : new Classification
							{
								ResultClass = classification.ResultClass,
								ResultClassName = classification.ResultClass,
								IsResultClassConfident = classification.IsConfident,
								ClassConfidences = classification.Confidences.Select(c => new ClassificationConfidence { Class = c.Name, ClassName = c.Name, Confidence = c.Confidence }).ToList()
							}
						}
					}
				}
			};
			return new Result
			{
				Missing = Leaves(t.Skill.Fields, true).Select(f => f.Name).Where(n => !values.ContainsKey(n)).ToList(),
				Json = JsonConvert.SerializeObject(export, Formatting.Indented),
				Text = text,
				Classification = classification
			};
		}

		/// <summary>Leaf fields; with <paramref name="required"/> only those outside repeatable fields and groups.</summary>
		private static IEnumerable<Field> Leaves(IEnumerable<Field> fields, bool required) =>
			fields.Where(f => !required || !f.IsRepeatable).SelectMany(f => f.IsGroup ? Leaves(f.Children, required) : new[] { f });

		/// <summary>One concept per group of the skill; concept and field ids follow the field path.</summary>
		private static Concept BuildConcept(DocumentDefinition definition, string id, string name, IEnumerable<Field> fields)
		{
			var concept = new Concept { Id = new OID(id), Name = name };
			foreach (var f in fields)
			{
				var field = new ConceptField
				{
					Id = new OID(id + "/" + f.Name),
					Name = f.Name,
					FieldType = ExportType(f.Type),
					Cardinality = f.IsRepeatable ? FieldCardinalityType.Repeatable : FieldCardinalityType.Single
				};
				if (f.IsGroup)
				{
					var child = BuildConcept(definition, id + "/" + f.Name, f.Name, f.Children);
					definition.Concepts.Add(child);
					field.ValueConceptIds = new List<OID> { child.Id };
				}
				concept.Fields.Add(field);
			}
			return concept;
		}

		private static ExportFieldType ExportType(SkillFieldType type)
		{
			switch (type)
			{
				case SkillFieldType.Group:
				case SkillFieldType.CheckmarkGroup:
					return ExportFieldType.Concept;
				case SkillFieldType.Number:
					return ExportFieldType.Decimal;
				case SkillFieldType.Date:
					return ExportFieldType.ISODate;
				case SkillFieldType.Checkmark:
					return ExportFieldType.Boolean;
				case SkillFieldType.Picture:
					return ExportFieldType.Image;
				default:
					return ExportFieldType.String;
			}
		}

		/// <summary>
		/// A repeatable field takes every value, another field the first, each annotated with where the text has it; a repeatable group gets one row per value of
		/// its fullest child, row i taking the i-th value of each child (<paramref name="row"/> is -1 outside such rows).
		/// </summary>
		private static void Fill(ExtractedObject obj, IEnumerable<Field> fields, Dictionary<string, List<Group>> values, int row)
		{
			int Count(Field f) => values.TryGetValue(f.Name, out var v) ? v.Count : 0;
			foreach (var f in fields)
			{
				var conceptField = obj.Concept.Fields[f.Name];
				if (f.IsGroup)
				{
					var rows = f.IsRepeatable ? f.Children.Select(Count).DefaultIfEmpty(0).Max() : f.Children.Any(ch => Count(ch) > 0) ? 1 : 0;
					for (var r = 0; r < rows; r++)
					{
						var child = new ExtractedObject(obj.DocumentDefinition.Concepts[conceptField.ValueConceptIds[0]]);
						obj.Fields.GetOrCreate(conceptField).Add(new ExtractedField(conceptField) { ObjectValue = child });
						Fill(child, f.Children, values, f.IsRepeatable ? r : row);
					}
					continue;
				}
				var all = values.TryGetValue(f.Name, out var list) ? list : new List<Group>();
				var taken = row >= 0 ? all.Skip(row).Take(1) : f.IsRepeatable ? all : all.Take(1);
				foreach (var value in taken)
				{
					var field = new ExtractedField(conceptField);
					if (field.HasBooleanValue)
						field.BooleanValue = bool.TryParse(value.Value, out var b) ? b : (bool?)null;
					else
						field.StringValue = value.Value;
					field.Annotations.Add(new Annotation { SourceType = AnnotationSourceType.Text, RawValue = value.Value, TextRange = new TextRange { Begin = value.Index, End = value.Index + value.Length } });
					obj.Fields.GetOrCreate(conceptField).Add(field);
				}
			}
		}

		/// <summary>Where the skill lists classes: the classes whose names the text contains, the most frequent first.</summary>
		private static ClassResult Classify(Skill skill, string text)
		{
			var counts = skill.Classes
				.Select(c => (Name: c, Count: Regex.Matches(text, Regex.Escape(c), RegexOptions.IgnoreCase).Count))
				.OrderByDescending(c => c.Count).ToList();
			var total = counts.Sum(c => c.Count);
			if (total == 0)
				return null;
			return new ClassResult
			{
				ResultClass = counts[0].Name,
				IsConfident = counts.Count == 1 || counts[0].Count > counts[1].Count,
				Confidences = counts.Select(c => (c.Name, c.Count * 100 / total)).ToList()
			};
		}

		public static DocumentClassificationDto ToDto(ClassResult c) => c == null ? null : new DocumentClassificationDto
		{
			ResultClass = new DocumentClassDto { Name = c.ResultClass },
			IsResultClassConfident = c.IsConfident,
			ClassConfidences = c.Confidences.Select(x => new ClassConfidenceDto { ClassName = x.Name, Confidence = x.Confidence }).ToList()
		};
	}
}
