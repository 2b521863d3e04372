using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents application informations.
	/// </summary>
	[DataContract]
	public class ControllerApplicationInformation
	{
		/// <summary>
		/// The branch of the current application.
		/// </summary>
		[DataMember]
		public int Branch { get; set; }

		/// <summary>
		/// The branch name of the current application.
		/// </summary>
		[DataMember]
		public ControllerName BranchName { get; set; }

		/// <summary>
		/// The application type.
		/// </summary>
		[DataMember]
		public int Type { get; set; }

		/// <summary>
		/// The application typename.
		/// </summary>
		[DataMember]
		public ControllerName TypeName { get; set; }

		/// <summary>
		/// The application version.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion Version { get; set; }
	}
}
