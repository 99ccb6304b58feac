namespace Wellano.Common.VersionHistory
{
	/// <summary>
	/// A four-part build number of the library.
	/// </summary>
	internal sealed class TheoBuild
	{
		public TheoBuild(int major, int minor, int patch, int build)
		{
			Major = major;
			Minor = minor;
			Patch = patch;
			Build = build;
		}

		public int Major { get; }

		public int Minor { get; }

		public int Patch { get; }

		public int Build { get; }
	}
}
