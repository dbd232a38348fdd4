/*
 * Mirrors the native activation context structure for interop, with strings marshaled as wide
 * strings, and declares a disposable context whose Activate returns an IActivatedContext.
 */
using System;
using System.Runtime.InteropServices;

namespace Enterprise.Common.SideBySide
{
	internal struct UnmanagedActivationContext
	{
		public int CbSize;

		/// <summary>
		/// Fields are read only when their matching ContextFlag bit is set; for example,
		/// AssemblyDirectoryValid enables LpAssemblyDirectory.
		/// </summary>
		public ContextFlag DwFlags;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string LpSource;

		public Processor WProcessorArchitecture;

		public ushort WLangId;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string LpAssemblyDirectory;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string LpResourceName;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string LpApplicationName;

		public IntPtr HModule;
	}

	public interface IActivationContext : IDisposable
	{
		IActivatedContext Activate();
	}
}
