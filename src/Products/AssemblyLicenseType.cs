namespace QuaneniaSoftware.Products {
	/// <summary>
	/// Defines the type of license granted to an assembly.
	/// </summary>
	internal enum AssemblyLicenseType {
		/// <summary>
		/// The license type is not valid.
		/// </summary>
		Invalid=0,

		/// <summary>
		/// A full license, which must match the licensee.
		/// </summary>
		Full=1,
	}
}
