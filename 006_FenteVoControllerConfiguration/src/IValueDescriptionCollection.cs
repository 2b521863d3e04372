using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
	/// <summary>
	/// Collection of value descriptions that can be filtered by category and report each category's
	/// refresh period.
	/// </summary>
	public interface IValueDescriptionCollection: IComObjectDescriptionCollection<IValueDescription>
	{
		IValueDescriptionCollection GetValuesByCategory(ValueCategory category);

		IValueDescriptionCollection GetValuesByCategories(ValueCategory[] categories);

		int GetPeriodByCategory(ValueCategory category);
	}
}
