using System;
using System.Runtime.InteropServices;

// Plays the native caller: lays out its std::wstring and std::function as Module1 reads them.
internal static unsafe class Example
{
	[UnmanagedCallersOnly]
	static void SetParameterValue(ushort index, ushort value) => Console.WriteLine($"  parameter {index} = {value}");

	static void Main(string[] args)
	{
		var name = args.Length > 0 ? args[0] : "COM1";
		var port = new std.wstring();
		var bytes = (byte*)&port;
		var text = name.Length < 8 ? (char*)bytes : (char*)Marshal.AllocHGlobal(2 * name.Length + 2);
		*(char**)bytes = text;
		name.CopyTo(new Span<char>(text, name.Length));
		text[name.Length] = '\0';
		*(uint*)(bytes + 16) = (uint)name.Length;
		*(uint*)(bytes + 20) = (uint)Math.Max(name.Length, 7);
		var setter = new std.function();
		*(delegate* unmanaged<ushort, ushort, void>*)&setter = &SetParameterValue;
		var id = 0;
		var info = new DriveInfo();
		var value = new ReadParameterValue();
		var status = new DriveStatus();
		var variables = new DriveVariables();

		Console.WriteLine($"InitializeDriveSupport({name}): {Module1.InitializeDriveSupport(&port, 0)}");
		Console.WriteLine($"EnableCommunication: {Module1.EnableCommunication()}");
		Console.WriteLine($"ReadDLLVersionNumber: {Module1.ReadDLLVersionNumber()}");
		Console.WriteLine($"ReadDriveID: {Module1.ReadDriveID(1, &id)}, ID {id}");
		Console.WriteLine($"ReadDriveInfo: {Module1.ReadDriveInfo(1, 0, &info)}, {string.Join(" ", new Span<ushort>(&info, 11).ToArray())}");
		Console.WriteLine($"ReadParameterListFromDrive: {Module1.ReadParameterListFromDrive(1, 0, &setter)}, progress {Module1.GetProgress()}%");
		Console.WriteLine($"WriteSingleParameterToDrive(101, 250): {Module1.WriteSingleParameterToDrive(1, 101, 0, 250)}");
		Console.WriteLine($"ReadSingleParameterFromDrive(101): {Module1.ReadSingleParameterFromDrive(1, 101, 0, 0, &value)}, {string.Join(" ", new Span<int>(&value, 6).ToArray())}");
		Console.WriteLine($"SetDriveSpeedRef(1500): {Module1.SetDriveSpeedRef(1, 0, 1500)}");
		Console.WriteLine($"RunDrive: {Module1.RunDrive(1, 0)}");
		Console.WriteLine($"ReadDriveStatus: {Module1.ReadDriveStatus(1, 0, &status)}, running {((int*)&status)[0]}, speed reference {((int*)&status)[1]}");
		Console.WriteLine($"ReadDriveVariables: {Module1.ReadDriveVariables(1, 0, &variables)}, output speed {((int*)&variables)[0]}");
		Console.WriteLine($"StopDrive: {Module1.StopDrive(1, 0)}");
		Module1.DisableCommunication();
	}
}
