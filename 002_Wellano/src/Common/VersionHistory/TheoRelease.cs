using System;

namespace Wellano.Common.VersionHistory
{
	/// <summary>
	/// One entry of the release list: version, change-size code, date, area and description.
	/// </summary>
	internal sealed class TheoRelease
	{
		public TheoRelease(int major, int minor, int patch, string size, DateTime date, string area, string description)
		{
			Major = major;
			Minor = minor;
			Patch = patch;
			Size = size;
			Date = date;
			Area = area;
			Description = description;
		}

		public int Major { get; }

		public int Minor { get; }

		public int Patch { get; }

		public string Size { get; }

		public DateTime Date { get; }

		public string Area { get; }

		public string Description { get; }
	}
}
