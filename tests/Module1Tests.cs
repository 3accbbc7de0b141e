using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class Module1Tests
{
	static readonly List<string> received = new List<string>();

	public Module1Tests()
	{
		var port = Port("COM1");
		Module1.InitializeDriveSupport(&port, 0);
		Module1.EnableCommunication();
	}

	static std.wstring Port(string name)
	{
		var port = new std.wstring();
		var bytes = (byte*)&port;
		var text = name.Length < 8 ? (char*)bytes : (char*)Marshal.AllocHGlobal(2 * name.Length + 2);
		*(char**)bytes = text;
		name.CopyTo(new Span<char>(text, name.Length));
		text[name.Length] = '\0';
		*(uint*)(bytes + 16) = (uint)name.Length;
		*(uint*)(bytes + 20) = (uint)Math.Max(name.Length, 7);
		return port;
	}

	static int Value(int index1)
	{
		var value = new ReadParameterValue();
		Assert.Equal(0, Module1.ReadSingleParameterFromDrive(1, index1, 0, 0, &value));
		return *(int*)&value;
	}

	[UnmanagedCallersOnly]
	static void SetParameterValue(ushort index, ushort value) => received.Add($"{index}={value}");

	[Fact]
	public void InitializeTakesShortAndLongPortNamesAndRefusesAnEmptyOne()
	{
		var empty = Port("");
		var behindPointer = Port("/dev/ttyUSB0");
		var again = Port("/dev/ttyUSB0");
		Assert.NotEqual(0, Module1.InitializeDriveSupport(&empty, 0));
		Assert.Equal(0, Module1.InitializeDriveSupport(&behindPointer, 0));
		Module1.EnableCommunication();
		Module1.WriteSingleParameterToDrive(1, 101, 0, 7);
		Assert.Equal(0, Module1.UpdateComms(&again, 0));
		Assert.Equal(7, Value(101));
	}

	[Fact]
	public void ReadsFailWhileCommunicationIsClosed()
	{
		var port = Port("COM1");
		var id = 0;
		Module1.InitializeDriveSupport(&port, 0);
		Assert.NotEqual(0, Module1.ReadDriveID(1, &id));
		Module1.EnableCommunication();
		Assert.Equal(0, Module1.ReadDriveID(1, &id));
		Module1.DisableCommunication();
		Assert.NotEqual(0, Module1.ReadDriveID(1, &id));
	}

	[Fact]
	public void UpdateCommsReachesTheDrivesOnTheNewPort()
	{
		var com1 = Port("COM1");
		var com2 = Port("COM2");
		Module1.WriteSingleParameterToDrive(1, 101, 0, 7);
		Assert.Equal(0, Module1.UpdateComms(&com2, 0));
		Assert.Equal(500, Value(101));
		Assert.Equal(0, Module1.UpdateComms(&com1, 0));
		Assert.Equal(7, Value(101));
	}

	[Fact]
	public void VersionAndDriveIdAreReadAndAFailedReadLeavesTheId()
	{
		var id = -5;
		Assert.Equal(GlobalObjects.driveSupport.ReadDLLVersionNumber(), Module1.ReadDLLVersionNumber());
		Assert.NotEqual(0, Module1.ReadDriveID(0, &id));
		Assert.Equal(-5, id);
		Assert.Equal(0, Module1.ReadDriveID(9, &id));
		Assert.Equal(9, id);
	}

	[Fact]
	public void AllElevenInformationValuesReachDriveInfo()
	{
		var info = new DriveInfo();
		ushort[] expected = null;
		new Span<byte>(&info, 22).Fill(255);
		GlobalObjects.driveSupport.ReadDriveInformation(7, 0, ref expected);
		Assert.Equal(0, Module1.ReadDriveInfo(7, 0, &info));
		Assert.Equal(expected, new Span<ushort>(&info, 11).ToArray());
	}

	[Fact]
	public void DriveRunsAtItsSpeedReferenceStopsAndResets()
	{
		var status = new DriveStatus();
		var variables = new DriveVariables();
		var s = (int*)&status;
		var v = (int*)&variables;
		Module1.SetDriveSpeedRef(1, 0, 1500);
		Module1.RunDrive(1, 0);
		Module1.ReadDriveStatus(1, 0, &status);
		Assert.Equal(0, Module1.ReadDriveVariables(1, 0, &variables));
		Assert.Equal((1, 1500, 1500), (s[0], s[1], v[0]));
		Module1.StopDrive(1, 0);
		Module1.ReadDriveStatus(1, 0, &status);
		Module1.ReadDriveVariables(1, 0, &variables);
		Assert.Equal((0, 1500, 0), (s[0], s[1], v[0]));
		Module1.ResetDrive(1, 0);
		Module1.ReadDriveStatus(1, 0, &status);
		Assert.Equal(0, s[1]);
	}

	[Fact]
	public void ParameterListReachesTheCallersSetter()
	{
		var setter = new std.function();
		*(delegate* unmanaged<ushort, ushort, void>*)&setter = &SetParameterValue;
		received.Clear();
		Module1.WriteSingleParameterToDrive(1, 103, 0, 9);
		Assert.Equal(0, Module1.ReadParameterListFromDrive(1, 0, &setter));
		Assert.Equal(new[] { "101=500", "102=0", "103=9" }, received);
		Assert.Equal(100, Module1.GetProgress());
	}

	[Fact]
	public void ParameterIsReadUnsignedOrSignedWhereMinIsBelowZero()
	{
		var value = new ReadParameterValue();
		Assert.Equal(0, Module1.ReadSingleParameterFromDrive(1, 101, 0, 0, &value));
		Assert.Equal(new[] { 500, 1000, 0, 1, 0, 1 }, new Span<int>(&value, 6).ToArray());
		Module1.WriteSingleParameterToDrive(1, 102, 0, -5);
		Assert.Equal(0, Module1.ReadSingleParameterFromDrive(1, 102, 0, 0, &value));
		Assert.Equal(new[] { -5, 100, -10, 0, 0, 2 }, new Span<int>(&value, 6).ToArray());
		Assert.NotEqual(0, Module1.ReadSingleParameterFromDrive(1, 999, 0, 0, &value));
	}

	[Fact]
	public void WrittenParameterIsCutTo16BitsAndOutOfRangeIsRefused()
	{
		Assert.Equal(0, Module1.WriteSingleParameterToDrive(1, 103, 0, 70000));
		Assert.Equal(4464, Value(103));
		Assert.NotEqual(0, Module1.WriteSingleParameterToDrive(1, 101, 0, 1001));
		Assert.Equal(500, Value(101));
	}

	[Fact]
	public void RestoreDefaultsBringsBackTheDefaultValue()
	{
		Module1.WriteSingleParameterToDrive(1, 101, 0, 7);
		Assert.Equal(0, Module1.RestoreDefaultParamSet(1, 0));
		Assert.Equal(500, Value(101));
	}
}
