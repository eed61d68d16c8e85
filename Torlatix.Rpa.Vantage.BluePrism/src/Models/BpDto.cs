/*
 * Empty base type; only classes deriving from it are mapped as DataTable rows.
 */
namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public abstract class BpDto
	{
	}
}
