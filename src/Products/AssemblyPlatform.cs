namespace QuaneniaSoftware.Products {
	/// <summary>
	/// Defines the platform that an assembly license is granted for.
	/// </summary>
	internal enum AssemblyPlatform {
		/// <summary>
		/// The platform is not valid.
		/// </summary>
		Invalid=0,
	}
}
