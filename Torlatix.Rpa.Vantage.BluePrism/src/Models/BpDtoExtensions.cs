/*
 * Gives any sequence of DTOs a ToDataTable extension, delegating to DtConverter, which names the
 * table after T.
 */
using Torlatix.Rpa.Vantage.BluePrism.Infrastructure;
using System.Collections.Generic;
using System.Data;

namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public static class BpDtoExtensions
	{
		public static DataTable ToDataTable<T>(this IEnumerable<T> dtos)
			where T : BpDto, new()
		{
			return DtConverter.ToDataTable(dtos);
		}
	}
}
