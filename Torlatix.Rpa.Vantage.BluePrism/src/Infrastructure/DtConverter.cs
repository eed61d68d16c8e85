/*
 * Converts BpDto subclasses to DataTables and back by reflection, with one row per object and one
 * column per public property, named after that property. Supported values go into cells as they
 * are, while a nested DTO or collection becomes a nested DataTable in its cell. Writing runs
 * ToDataTable, SerializeMultiple, MapToDataRow and SerializeValue, which loops back into
 * SerializeMultiple; reading runs ToDto, DeserializeDtos, DeserializeValue and
 * DeserializeMultiple, which loops back into DeserializeDtos. IsConvertible checks the type first,
 * and slash-separated member paths feed error messages and single-column names.
 */
using Torlatix.Rpa.Vantage.BluePrism.Models;
using CodeJam.Reflection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Torlatix.Rpa.Vantage.BluePrism.Infrastructure
{
	public static partial class DtConverter
	{

		public static readonly Type[] SupportedTypes =
		{
			typeof(IConvertible), // primitives, string, DateTime etc...
			typeof(byte[]),
			typeof(DataTable)
		};
		/// <summary>
		/// IsSubclassOf excludes the type itself, so BpDto alone is not treated as a DTO; only
		/// classes deriving from it are.
		/// </summary>
		public static bool IsDto(Type type)
		{
			return type.IsSubclassOf(typeof(BpDto));
		}
		/// <summary>
		/// The supported check runs first, so a supported type that also implements
		/// IEnumerable&lt;T&gt; counts as a single value; byte[], for instance, implements
		/// IEnumerable&lt;byte&gt;.
		/// </summary>
		public static bool IsEnumerable(Type type)
		{
			if(IsSupportedType(type))
			{
				return false;
			}
			return type.GetInterfaces()
				.Any(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
		}
		/// <summary>
		/// Returns the T of the first IEnumerable&lt;T&gt; among the implemented interfaces, or
		/// null when there is none; for Field[] it returns Field.
		/// </summary>
		public static Type GetEnumerableTypeParam(Type type)
		{
			return type
				.GetInterfaces()
				.Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
				.Select(t => t.GetGenericArguments()[0])
				.FirstOrDefault();
		}
		public static (bool success, string message) IsConvertible(Type type, string memberName = null)
		{
			if(memberName == null)
			{
				memberName = type.FullName;
			}
			if(IsEnumerable(type))
			{
				var typeParam = GetEnumerableTypeParam(type);
				return IsConvertible(typeParam, memberName + "/@TYPE_PARAMS/"+typeParam.Name);
			}
			else if(IsSupportedType(type))
			{
				return (true, null);
			}
			else
			{
				if(!IsDto(type))
				{
					return (false, $"Type '{type.FullName}' is not convertible to DataTable because it's not a subclass of BpDto. Member name = '{memberName ?? "null"}'");
				}
				var childConvertible = type.GetProperties()
					.Select(p => IsConvertible(p.PropertyType, memberName +"/"+ p.Name))
					.ToList();
				if(childConvertible.All(c => c.success))
				{
					return (true, null);
				}
				else
				{
					return (false, string.Join(", ", childConvertible.Select(c => c.message)));
				}
			}
			
		}
		/// <summary>
		/// A null table gives null and a table without rows gives an empty sequence; otherwise one
		/// T is built per row before this returns, and Cast only retypes them.
		/// </summary>
		public static IEnumerable<T> ToDto<T>(this DataTable table)
			where T : BpDto, new()
		{
			var type = typeof(T);
			var result = DeserializeDtos(table, type);
			if(result == null)
			{
				return null;
			}
			return result.Cast<T>();
		}
		private static IEnumerable<BpDto> DeserializeDtos(DataTable table, Type dtoType,
			string memberPath = null)
		{
			if(table == null)
			{
				return null;
			}
			// This returns before the DTO and schema checks, so an empty table yields an empty
			// sequence even for a non-DTO type or missing columns.
			if(table.Rows.Count <= 0)
			{
				return Enumerable.Empty<BpDto>();
			}
			if(memberPath == null)
			{
				memberPath = dtoType.FullName;
			}
			if(!IsDto(dtoType))
			{
				throw new ArgumentException($"Cannot deserialize non-DTO type '{dtoType}'. Member path = '{memberPath}'.");
			}
			var (success, message) = IsConvertible(dtoType);
			if(!success)
			{
				throw new ArgumentException($"Cannot convert DataTable to unconvertable type '{dtoType.FullName}'. " + message);
			}
			// The whole schema is checked before any object is built. Each public property needs a
			// same-named column of a supported type, and a property that is not itself supported
			// needs a DataTable column; extra columns are ignored.
			var props = dtoType.GetProperties();
			foreach(var prop in props)
			{
				if(!table.Columns.Contains(prop.Name))
				{
					throw new ArgumentException($"Cannot map DataTable to '{dtoType.FullName}', column '{prop.Name}' is missing. Member path = '{memberPath}'.");
				}
				var column = table.Columns[prop.Name];
				if(!IsSupportedType(column.DataType))
				{
					throw new ArgumentException($"Unexpected data type for column '{column.ColumnName}' - '{column.DataType.FullName}'.  Member path = '{memberPath}'. Non-BluePrism DataTable?");
				}
				if(!(IsSupportedType(prop.PropertyType) || (column.DataType == typeof(DataTable))))
				{
					throw new ArgumentException($"Unexpected column type '{column.DataType}'. Member path = '{memberPath}'.");
				}
			}
			var results = new List<BpDto>();
			foreach(DataRow row in table.Rows)
			{
				var dto = (BpDto)dtoType.CreateInstance();
				foreach(var prop in props)
				{
					var value = DeserializeValue(prop,
						row[prop.Name], memberPath + "/" + prop.Name);
					prop.SetValue(dto, value);
				}
				results.Add(dto);
			}
			return results;
		}
		private static object DeserializeValue(PropertyInfo prop,
			object value, string memberPath = null)
		{
			if(value == DBNull.Value || value == null)
			{
				return null;
			}
			if(memberPath == null)
			{
				memberPath = prop.Name;
			}

			var propType = prop.PropertyType;
			if(IsSupportedType(propType))
			{
				// Convert.ChangeType cannot target Nullable<T>, so the underlying type is used;
				// for int? Index, a stored 3 becomes a boxed int.
				return Convert.ChangeType(value, propType.UnwrapIfNullable());
			}
			var table = (DataTable)value;
			var isEnumerable = IsEnumerable(propType);
			var isDto = IsDto(propType);
			if(!isEnumerable && !isDto)
			{
				throw new ArgumentException($"Unexpected property type '{propType}'. Member path = '{memberPath}'.");
			}
			// A single nested DTO is read like a collection of its own type; only its first row is
			// kept, and an empty nested table gives null.
			var elementType = isEnumerable ? GetEnumerableTypeParam(propType) : propType;
			object CastToElementType(IEnumerable<object> results)
			{
				// Cast is invoked by reflection because the element type is known only at run
				// time.
				var castResult = typeof(Enumerable).GetMethod(nameof(Enumerable.Cast)).MakeGenericMethod(elementType).Invoke(null, new object[] { results });
				bool IsArrayCompatible(Type type)
				{
					return propType.IsAssignableFrom(type.MakeArrayType());
				}
				bool IsListCompatible(Type type)
				{
					var t = typeof(List<>).MakeGenericType(type);
					return propType.IsAssignableFrom(t);
				}
				string method = null;
				if(IsArrayCompatible(elementType))
				{
					method = nameof(Enumerable.ToArray);
				}
				// The List test runs after the array test and overrides it. For Field[] only the
				// array test passes, while for IList<Field> both pass and a List is built.
				if(IsListCompatible(elementType))
				{
					method = nameof(Enumerable.ToList);
				}
				if(method == null)
				{
					throw new ArgumentException($"Cannot find suitable collection to map to '{propType}'. Member path = '{memberPath}'.");
				}
				return typeof(Enumerable).GetMethod(method).MakeGenericMethod(elementType).Invoke(null, new object[] { castResult });
			}
			IEnumerable<object> results = DeserializeMultiple(table, prop, elementType, memberPath);
			if(isEnumerable)
			{
				return CastToElementType(results);
			}
			else
			{
				return results.FirstOrDefault();
			}
		}
		/// <summary>
		/// Unsupported element types are read as DTO rows, and supported ones are read from a
		/// one-column table.
		/// </summary>
		private static IEnumerable<object> DeserializeMultiple(DataTable value,
			PropertyInfo prop, Type elementType, string memberPath = null)
		{
			if(!IsSupportedType(elementType))
			{
				return DeserializeDtos(value, elementType, memberPath);
			}
			return DeserializeSingleColumn(prop, value);
		}
		private static IEnumerable<object> DeserializeSingleColumn(PropertyInfo prop,
			DataTable value, string memberPath = null)
		{

			if (value.Columns.Count != 1 || !value.Columns.Contains(prop.Name))
			{
				throw new ArgumentException($"Invalid source DataTable, it must have exactly one column named '{prop.Name}' to be deserialized to type '{prop.PropertyType}'. Member path = '{memberPath}'.");
			}
			// Cells are returned as stored, without conversion, so the later Cast works only when
			// each cell's runtime type is exactly the element type.
			var results = new List<object>();
			foreach(DataRow row in value.Rows)
			{
				var item = row[prop.Name];
				results.Add(item);
			}
			return results;
		}

		/// <summary>
		/// The table is named after T's full name; an empty sequence still gives every column and
		/// no rows.
		/// </summary>
		public static DataTable ToDataTable<T>(IEnumerable<T> data)
			where T : BpDto
		{
			return SerializeMultiple(data, typeof(T));
		}

		/// <summary>
		/// The element type comes from the value's runtime type, not the declared property type; a
		/// single DTO becomes a one-row table.
		/// </summary>
		private static DataTable SerializeValue(object value, string memberName = null)
		{
			if(value == null)
			{
				return null;
			}
			var type = value.GetType();
			if(IsEnumerable(type))
			{
				var elementType = GetEnumerableTypeParam(type);
				return SerializeMultiple((System.Collections.IEnumerable)value, elementType, memberName);
			}
			else
			{
				return SerializeMultiple(new[] { value }, type, memberName);
			}
		}
		private static DataTable SerializeMultiple(System.Collections.IEnumerable data,
			Type type, string memberPath = null)
		{
			if(memberPath == null)
			{
				memberPath = type.FullName;
			}
			// This check runs again at every nesting level, because SerializeValue calls back into
			// this method.
			var (success, message) = IsConvertible(type, memberPath);
			if(!success)
			{
				throw new ArgumentException(message);
			}
			if(IsSupportedType(type))
			{
				// The column takes the property name, the last segment of the member path.
				return ToSingleColumnDataTable(data, type, memberPath.Substring(memberPath.LastIndexOf('/') + 1));
			}
			if(!IsDto(type))
			{
				throw new ArgumentException($"Unexpected non-dto type '{type.FullName}'. Bug?");
			}
			var values = data.Cast<BpDto>().ToList();
			// The table name is the member path, e.g. '…DocumentProcessingResult/Fields' for a
			// nested table, while columns keep bare property names.
			var dataTable = new DataTable(memberPath);
			var props = type.GetProperties();
			foreach(var prop in props)
			{
				var columnName = memberPath + "/" + prop.Name;
				// Nullable properties get a column of the underlying type, and MapToDataRow writes
				// null as DBNull; int? Index gives an Int32 column.
				var columnType = prop.PropertyType.UnwrapIfNullable();
				if(!IsSupportedType(columnType))
				{
					var (supported, errorMessage) = IsConvertible(columnType, columnName);
					if(supported)
					{
						// Nested or collection types can be converted to DataTable
						columnType = typeof(DataTable);
					}
					else
					{
						throw new ArgumentException(errorMessage);
					}
				}
				dataTable.Columns.Add(prop.Name, columnType);
			}
			foreach(var item in values)
			{
				var row = MapToDataRow(item, props, dataTable, memberPath);
				dataTable.Rows.Add(row);
			}

			return dataTable;
		}
		/// <summary>
		/// Whether a cell is nested is decided by the value's runtime type, and the path grows by
		/// the property name.
		/// </summary>
		private static DataRow MapToDataRow<T>(T data, PropertyInfo[] props,
			DataTable table, string memberPath = null)
			where T : BpDto
		{
			var row = table.NewRow();
			foreach(var prop in props)
			{
				var value = prop.GetValue(data);
				var valueType = value?.GetType();
				if((value != null) && !IsSupportedType(valueType))
				{
					value = SerializeValue(value, memberPath + "/" + prop.Name);
				}
				row[prop.Name] = value ?? DBNull.Value;
			}
			return row;
		}

		/// <summary>
		/// For a member path ending in '/Ids' with two values, this builds an unnamed table with
		/// one column 'Ids' and two rows.
		/// </summary>
		private static DataTable ToSingleColumnDataTable(
			System.Collections.IEnumerable data, Type columnType, string columnName)
		{
			var table = new DataTable();
			// Column is named after the property, the name DeserializeSingleColumn expects.
			table.Columns.Add(columnName, columnType);
			foreach(var value in data)
			{
				var row = table.NewRow();
				row[columnName] = value;
				table.Rows.Add(row);
			}
			return table;
		}
	}
	internal static class NullableHelper
	{
		/// <summary>
		/// Returns int for int?, and returns non-nullable types unchanged.
		/// </summary>
		public static Type UnwrapIfNullable(this Type type)
		{
			return Nullable.GetUnderlyingType(type) ?? type;
		}

	}
}
