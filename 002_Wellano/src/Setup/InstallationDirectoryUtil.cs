/*
 * Resolves two base folders: the user's Start menu Programs folder and the user profile.
 */
using System;

namespace Wellano.Setup
{
	internal class InstallationDirectoryUtil
	{
		public static string GetSystemWidePath() => Environment.GetFolderPath(Environment.SpecialFolder.Programs);
		public static string GetUserPath() => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
	}
}
