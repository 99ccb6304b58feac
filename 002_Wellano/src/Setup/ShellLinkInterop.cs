/*
 * Declares the shell link COM class and two of its interfaces: IShellLink for the path, arguments,
 * working directory, description and icon of a shortcut, IShellLinkDataList for its extra data
 * blocks and flags, plus the one flag value defined here.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Wellano.Setup
{
	/// <summary>
	/// The shell's link object, saved through IPersistFile.
	/// </summary>
	[ComImport]
	[Guid("00021401-0000-0000-C000-000000000046")]
	internal class ShellLink
	{
	}

	/// <summary>
	/// An IUnknown-based interface is called by slot, so these methods must stay in exactly this
	/// order with none removed.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("000214F9-0000-0000-C000-000000000046")]
	internal interface IShellLink
	{
		/// <summary>
		/// Each StringBuilder needs a capacity of at least the size passed beside it, since the
		/// shell writes up to that many characters into it.
		/// </summary>
		void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder file, int maxPath, IntPtr findData, int flags);
		void GetIDList(out IntPtr idList);
		void SetIDList(IntPtr idList);
		void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxName);
		void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string name);
		void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder dir, int maxPath);
		void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string dir);
		void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder args, int maxPath);
		void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string args);
		void GetHotkey(out short hotkey);
		void SetHotkey(short hotkey);
		void GetShowCmd(out int showCmd);
		void SetShowCmd(int showCmd);
		void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder iconPath, int maxIconPath, out int iconIndex);
		void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string iconPath, int iconIndex);
		void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string relativePath, int reserved);
		void Resolve(IntPtr hwnd, int flags);
		void SetPath([MarshalAs(UnmanagedType.LPWStr)] string file);
	}

	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("45E2B4AE-B1C3-11D0-B92F-00A0C90312E1")]
	internal interface IShellLinkDataList
	{
		void AddDataBlock(IntPtr dataBlock);
		void CopyDataBlock(uint signature, out IntPtr dataBlock);
		void RemoveDataBlock(uint signature);
		void GetFlags(out uint flags);
		/// <summary>
		/// SetFlags replaces all flags, so adding one means reading them with GetFlags and or-ing
		/// it in.
		/// </summary>
		void SetFlags(uint flags);
	}

	[Flags]
	internal enum LinkDataFlags : uint
	{
		/// <summary>
		/// The link runs its target as administrator.
		/// </summary>
		RunAsUser = 0x00002000
	}
}
