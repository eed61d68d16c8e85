/*
 * Round-trips BpDto types through ToDataTable and ToDto. Nullable ints become int columns holding
 * DBNull for null, nested DTO arrays become DataTable cells, and scalar arrays come back intact.
 * ToDto refuses tables whose columns are missing or of an unexpected type, starting from the valid
 * Files table of VantageClientTests.
 */
using System;
using System.Data;
using System.Linq;
using Torlatix.Rpa.Vantage.BluePrism.Infrastructure;
using Torlatix.Rpa.Vantage.BluePrism.Models;
using Xunit;

namespace Torlatix.Rpa.Vantage.BluePrism.Tests
{
	public class DtConverterTests
	{
		[Fact]
		public void DtosToDataTableAndBack_KeepNestedTablesAndNulls()
		{
			var files = new[]
			{
				new InputFile { FilePath = "a.pdf", Index = 3, FileRegistrationParameters = new[] { new RegistrationParameter { Key = "k", Value = "v" } } },
				new InputFile { FilePath = "b.pdf" }
			};

			var table = files.ToDataTable();
			Assert.Equal(typeof(int), table.Columns["Index"].DataType);
			Assert.Equal(typeof(DataTable), table.Columns["FileRegistrationParameters"].DataType);
			// The second file sets no Index, so its cell holds DBNull, which ToDto turns back into
			// null.
			Assert.Equal(DBNull.Value, table.Rows[1]["Index"]);
			Assert.Equal("k", ((DataTable)table.Rows[0]["FileRegistrationParameters"]).Rows[0]["Key"]);

			var back = table.ToDto<InputFile>().ToArray();
			Assert.Equal(new int?[] { 3, null }, back.Select(f => f.Index));
			Assert.Equal("v", back[0].FileRegistrationParameters.Single().Value);
			// A null nested array comes back as null, not as an empty array.
			Assert.Null(back[1].FileRegistrationParameters);
		}

		/// <summary>
		/// A minimal BpDto with one string array, for the scalar-collection case.
		/// </summary>
		public class Tagged : BpDto
		{
			public string[] Tags { get; set; }
		}

		[Fact]
		public void ScalarCollection_RoundTrips()
		{
			var table = new[] { new Tagged { Tags = new[] { "a", "b" } } }.ToDataTable();

			Assert.Equal(new[] { "a", "b" }, table.ToDto<Tagged>().Single().Tags);
		}

		[Fact]
		public void ToDto_RejectsAMissingColumn()
		{
			var table = VantageClientTests.Files("invoice.txt");
			table.Columns.Remove("Index");
			Assert.Contains("column 'Index' is missing", Assert.Throws<ArgumentException>(() => table.ToDto<InputFile>()).Message);
		}

		[Fact]
		public void ToDto_RejectsAColumnOfAWrongType()
		{
			var table = VantageClientTests.Files("invoice.txt");
			table.Columns.Remove("FileRegistrationParameters");
			// An object-typed column and a string-typed column give two different errors, so the
			// check tells the two cases apart.
			table.Columns.Add("FileRegistrationParameters", typeof(object));
			Assert.Contains("Unexpected data type for column 'FileRegistrationParameters'", Assert.Throws<ArgumentException>(() => table.ToDto<InputFile>()).Message);
			table.Columns.Remove("FileRegistrationParameters");
			table.Columns.Add("FileRegistrationParameters", typeof(string));
			Assert.Contains("Unexpected column type 'System.String'", Assert.Throws<ArgumentException>(() => table.ToDto<InputFile>()).Message);
		}
	}
}
