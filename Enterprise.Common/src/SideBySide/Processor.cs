/*
 * Processor architecture codes, stored as ushort to match the activation context structure field.
 */
namespace Enterprise.Common.SideBySide
{
	internal enum Processor : ushort
	{
		Intel = 0,
		Mips = 1,
		Alpha = 2,
		Ppc = 3,
		Unknown = 0xFFFF,
	}
}
