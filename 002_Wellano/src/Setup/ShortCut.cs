/*
 * Describes a shortcut and creates or deletes its .lnk file through the shell link COM interfaces.
 * The target is resolved against a root directory, and the link file is placed in a target
 * directory.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace Wellano.Setup
{
	internal sealed class ShortCut
	{
		public string Name { get; }
		public string TargetPath { get; }
		public string Arguments { get; set; }
		public string IconPath { get; }
		public int IconIndex { get; }

		public ShortCut(string name, string targetPath) : this(name, targetPath, string.Empty, 0)
		{
			// nop
		}

		public ShortCut(string name, string targetPath, string iconPath, int iconIndex)
		{
			Name = name;
			TargetPath = targetPath;
			// Arguments is still null at this point, so it always starts empty; set it after
			// construction.
			Arguments = Arguments ?? string.Empty;
			IconPath = iconPath;
			IconIndex = iconIndex;
		}

		/// <summary>
		/// ChangeExtension replaces any text after the last dot in Name, so "Tool v1.2" in C:\Menu
		/// gives C:\Menu\Tool v1.lnk.
		/// </summary>
		private string GetFileName(string rootDir) => System.IO.Path.ChangeExtension(System.IO.Path.Combine(rootDir, Name), "lnk");


		public static void Create(string targetDir, string rootDir, ShortCut shortCut)
		{
			Create(shortCut.GetFileName(targetDir), string.Empty, System.IO.Path.Combine(rootDir ,shortCut.TargetPath), shortCut.Arguments, shortCut.IconPath, shortCut.IconIndex);
		}

		public static void TryRemove(string rootDir, ShortCut shortCut)
		{
			try
			{
				// Uses the same path rule as GetFileName and swallows any delete failure.
				Common.IoHelper.DeleteFileRetry(System.IO.Path.ChangeExtension(System.IO.Path.Combine(rootDir, shortCut.Name), "lnk"));
			}
			catch (Exception)
			{
				// nop
			}
		}

		public static void Create(string path, string description, string target, string args, string iconPath, int iconId, bool asAdmin = false)
		{
			var link = (IShellLink)new ShellLink();

			link.SetDescription(description);
			link.SetPath(target);
			link.SetIconLocation(iconPath, iconId);
			link.SetArguments(args);

			// Only the RunAsUser flag is added; the other flags read from the link are kept.
			if (asAdmin)
			{
				var flagsLink = (IShellLinkDataList)link;
				flagsLink.GetFlags(out var linkFlags);
				if ((linkFlags & (uint)LinkDataFlags.RunAsUser) == 0)
				{
					flagsLink.SetFlags(linkFlags | (uint)LinkDataFlags.RunAsUser);
				}
			}

			((IPersistFile)link).Save(path, false);
		}
	}
}
