using System.Runtime.InteropServices;

namespace std
{
	// The caller's std::wstring: text inline or behind a pointer, length at 16, capacity at 20.
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct wstring
	{
	}

	// The caller's std::function<void(ushort, ushort)> and its base _Func_class: one native function pointer.
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct _Func_class
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct function
	{
	}
}

[StructLayout(LayoutKind.Sequential, Size = 22)]
internal struct DriveInfo
{
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct DriveStatus
{
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct DriveVariables
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct ReadParameterValue
{
}

internal static class GlobalObjects
{
	internal static DriveSupport.DriveSupport driveSupport;
}

internal partial class Module1
{
	internal unsafe static void InvokeFunction(std._Func_class* function, ushort index, ushort value)
	{
		(*(delegate* unmanaged<ushort, ushort, void>*)function)(index, value);
	}
}
