using System;
using System.Linq;

namespace Torlatix.Rpa.Vantage.BluePrism.Infrastructure
{
	public static partial class DtConverter
	{
		/// <summary>
		/// True when the type (a nullable counts as its underlying type) is stored as a plain column value.
		/// </summary>
		public static bool IsSupportedType(Type type)
		{
			return SupportedTypes.Any(t => t.IsAssignableFrom(type.UnwrapIfNullable()));
		}
	}
}
