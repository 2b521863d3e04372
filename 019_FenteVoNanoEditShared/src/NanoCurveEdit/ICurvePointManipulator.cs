/*
 * Defines the delegates for curve point events and the contract a component implements to select,
 * add, remove and update curve points and to report selections and updates.
 */
namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
	#region Public delegates

	public delegate void CurvePointDelegate(object sender, CurvePointEventArgs Args);
	public delegate void CurvePointUpdateDelegate(object sender, CurvePointUpdateEventArgs Args);

	#endregion

	public interface ICurvePointManipulator
	{
		#region Public ICurvePointManipulator member methods

		void SelectPoint(FenteVo.NanoEdit.Configuration.CurvePoint Point);
		void AddPoint(FenteVo.NanoEdit.Configuration.CurvePoint Point);
        void AddPoints(System.Collections.Generic.List<FenteVo.NanoEdit.Configuration.CurvePoint> Points);
		void RemovePoint(FenteVo.NanoEdit.Configuration.CurvePoint Point);
        void RemoveAllPoints();
		void UpdatePoint(FenteVo.NanoEdit.Configuration.CurvePoint Point);

		#endregion

		#region Public ICurvePointManipulator member events

		/// <summary>
		/// PointSelected uses CurvePointEventArgs, while PointUpdate carries the separate
		/// CurvePointUpdateEventArgs type.
		/// </summary>
		event CurvePointDelegate PointSelected;
		event CurvePointUpdateDelegate PointUpdate;

		#endregion
	}
}
