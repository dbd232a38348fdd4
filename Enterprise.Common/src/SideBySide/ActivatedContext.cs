/*
 * Declares the bit flags that mark which activation context fields are filled, and the disposable
 * handle for an activated context.
 */
using System;

namespace Enterprise.Common.SideBySide
{
	[Flags]
	enum ContextFlag : uint
	{
		NoneValid = 0,
		ProcessorArchitectureValid = 1,
		LangIdValid = 2,
		AssemblyDirectoryValid = 4,
		ResourceNameValid = 8,
		SetProcessDefault = 0x10,
		ApplicationNameValid = 0x20,
		HModuleValid = 0x80,
	}

	public interface IActivatedContext : IDisposable
	{
		void Deactivate();
	}
}
