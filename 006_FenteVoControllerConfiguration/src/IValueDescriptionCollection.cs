using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
	/// <summary>
	/// Collection of value descriptions that can be filtered by category and report each category's
	/// refresh period.
	/// </summary>
	public interface IValueDescriptionCollection: IComObjectDescriptionCollection<IValueDescription>, IDataLength
	{
		/// <summary>
		/// Length of the states of all values of the collection.
		/// </summary>
		int StateLength { get; }

		IValueDescriptionCollection GetValuesByCategory(ValueCategory category);

		IValueDescriptionCollection GetValuesByCategories(params ValueCategory[] categories);

		int GetPeriodByCategory(ValueCategory category);
	}
}
