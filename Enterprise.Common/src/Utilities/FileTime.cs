/*
 * Interop layout of a 64-bit file time split into two 32-bit halves, with the low half first.
 */
using System.Runtime.InteropServices;

namespace Enterprise.Common.Utilities
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct FileTime
	{
		public uint LowDateTime;
		public uint HighDateTime;
	}
}
