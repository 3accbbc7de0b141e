internal partial class Module1
{
	/// <summary>
	/// Builds the shared drive-support object that every other method here reads from
	/// GlobalObjects.driveSupport, so it must be called before them; returns the load result code,
	/// where 0 is success.
	/// </summary>
	internal unsafe static int InitializeDriveSupport(std.wstring* comPort, ushort comType)
	{
		// RSA public key in XML form, passed to the drive-support constructor together with the
		// port name and type.
		var keyXml = "<RSAKeyValue><Modulus>MODULUS_PLACEHOLDER</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		var portChars = (char*)comPort;
		// A std::wstring holds short text in place and longer text through a pointer in its first
		// field; a value of 8 or more at byte offset 20 selects the pointer case.
		if (*(uint*)((byte*)comPort + 20) >= 8u)
		{
			portChars = *(char**)comPort;
		}
		// Copies the characters up to the terminating null into a managed string.
		var portName = new string(portChars);
		DriveSupport.DriveSupport.ErrCodeIndex loadResult = 0;
		// The constructor reports its outcome through loadResult, which starts at 0.
		GlobalObjects.driveSupport = new DriveSupport.DriveSupport(keyXml, null, portName, comType, ref loadResult);
		return (int)loadResult;
	}

	internal static int EnableCommunication()
	{
		return (int)GlobalObjects.driveSupport.EnableCommunication();
	}

	/// <summary>
	/// Reads the port name the same way as InitializeDriveSupport and passes it to the existing
	/// drive-support object.
	/// </summary>
	internal unsafe static int UpdateComms(std.wstring* comPort, ushort comType)
	{
		var portChars = (char*)comPort;
		if (*(uint*)((byte*)comPort + 20) >= 8u)
		{
			portChars = *(char**)comPort;
		}
		var newPort = new string(portChars);
		return (int)GlobalObjects.driveSupport.UpdateComms(newPort, comType);
	}

	internal static void DisableCommunication()
	{
		GlobalObjects.driveSupport.DisableCommunication();
	}

	internal static ushort ReadDLLVersionNumber()
	{
		return GlobalObjects.driveSupport.ReadDLLVersionNumber();
	}

	/// <summary>
	/// On success writes the ID to driveId and returns 0; on a nonzero error code the output is
	/// left untouched and the code is returned.
	/// </summary>
	internal unsafe static int ReadDriveID(int driveAddr, int* driveId)
	{
		var idValue = -1;
		var errCode = GlobalObjects.driveSupport.ReadDriveID(driveAddr, ref idValue);
		int result;
		if (errCode != 0)
		{
			result = (int)errCode;
		}
		else
		{
			*driveId = idValue;
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Copies the first 11 ushort values into the caller's DriveInfo, treating it as a ushort
	/// array, so the returned array must hold at least 11 entries.
	/// </summary>
	internal unsafe static int ReadDriveInfo(int driveAddr, int drivePlatform, DriveInfo* driveInfo)
	{
		ushort[] values = null;
		var errCodeIndex = GlobalObjects.driveSupport.ReadDriveInformation(driveAddr, drivePlatform, ref values);
		int result;
		if (errCodeIndex != 0)
		{
			result = (int)errCodeIndex;
		}
		else
		{
			((ushort*)driveInfo)[0] = values[0];
			((ushort*)driveInfo)[1] = values[1];
			((ushort*)driveInfo)[2] = values[2];
			((ushort*)driveInfo)[3] = values[3];
			((ushort*)driveInfo)[4] = values[4];
			((ushort*)driveInfo)[5] = values[5];
			((ushort*)driveInfo)[6] = values[6];
			((ushort*)driveInfo)[7] = values[7];
			((ushort*)driveInfo)[8] = values[8];
			((ushort*)driveInfo)[9] = values[9];
			((ushort*)driveInfo)[10] = values[10];
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same pattern as ReadDriveInfo but with 11 int values written into DriveStatus.
	/// </summary>
	internal unsafe static int ReadDriveStatus(int driveAddr, int drivePlatform, DriveStatus* driveStatus)
	{
		int[] values = null;
		var errCodeIndex = GlobalObjects.driveSupport.ReadDriveStatus(driveAddr, drivePlatform, ref values);
		int result;
		if (errCodeIndex != 0)
		{
			result = (int)errCodeIndex;
		}
		else
		{
			((int*)driveStatus)[0] = values[0];
			((int*)driveStatus)[1] = values[1];
			((int*)driveStatus)[2] = values[2];
			((int*)driveStatus)[3] = values[3];
			((int*)driveStatus)[4] = values[4];
			((int*)driveStatus)[5] = values[5];
			((int*)driveStatus)[6] = values[6];
			((int*)driveStatus)[7] = values[7];
			((int*)driveStatus)[8] = values[8];
			((int*)driveStatus)[9] = values[9];
			((int*)driveStatus)[10] = values[10];
			result = 0;
		}
		return result;
	}

	internal static int GetProgress()
	{
		return GlobalObjects.driveSupport.GetProgress();
	}

	/// <summary>
	/// Calls the native callback once for each index/value pair, in array order, and returns 0; an
	/// empty index array makes no calls.
	/// </summary>
	internal unsafe static int ReadParameterListFromDrive(int driveAddr, int drivePlatform, std.function* SetParameterValues)
	{
		ushort[] indices = null;
		ushort[] values = null;
		// The null argument is passed through unchanged; indices and values are read as parallel
		// arrays of equal length.
		var errCodeIndex = GlobalObjects.driveSupport.ReadParameterListFromDrive(driveAddr, drivePlatform, null, ref indices, ref values);
		int result;
		if (errCodeIndex != 0)
		{
			result = (int)errCodeIndex;
		}
		else
		{
			var position = 0;
			if (position < indices.Length)
			{
				do
				{
					InvokeFunction((std._Func_class*)SetParameterValues, indices[position], values[position]);
					position++;
				}
				while (position < indices.Length);
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Fills six int fields in order: value, max, min, decimals, boundary and display symbol.
	/// </summary>
	internal unsafe static int ReadSingleParameterFromDrive(int driveAddr, int index1, int index2, int index3, ReadParameterValue* value)
	{
		DriveSupport.ReadParameterValue readParameterValue = null;
		var errCodeIndex = GlobalObjects.driveSupport.ReadSingleParameterFromDrive(driveAddr, index1, index2, index3, ref readParameterValue);
		int result;
		if (errCodeIndex != 0)
		{
			result = (int)errCodeIndex;
		}
		else
		{
			var fields = (int*)value;
			// Value, max and min are first read as unsigned 16-bit numbers.
			fields[0] = (ushort)readParameterValue.Value;
			fields[1] = (ushort)readParameterValue.Max;
			int min = (ushort)readParameterValue.Min;
			fields[2] = min;
			// If the unsigned min exceeds the unsigned max, all three are re-read as signed; for
			// example, raw min 0xFFF6 and max 100 give 65526 > 100, so they become -10 and 100.
			if (min > fields[1])
			{
				fields[0] = (short)readParameterValue.Value;
				fields[1] = (short)readParameterValue.Max;
				fields[2] = (short)readParameterValue.Min;
			}
			var decimals = readParameterValue.Decimal;
			fields[3] = decimals;
			// A decimal count outside 0 to 8 is stored as 0.
			if (decimals < 0 || decimals > 8)
			{
				fields[3] = 0;
			}
			fields[4] = readParameterValue.Boundary;
			fields[5] = readParameterValue.DisplaySymbol;
			result = 0;
		}
		return result;
	}

	internal static int WriteSingleParameterToDrive(int driveAddr, int index1, int index2, int param)
	{
		// The int parameter is truncated to 16 bits, so 70000 is sent as 4464.
		return (int)GlobalObjects.driveSupport.WriteSingleParameterToDrive(driveAddr, index1, index2, (ushort)param);
	}

	internal static int RestoreDefaultParamSet(int driveAddr, int defMode)
	{
		return (int)GlobalObjects.driveSupport.RestoreDefaultParamset(driveAddr, defMode);
	}

	internal static int RunDrive(int driveAddr, int drivePlatform)
	{
		return (int)GlobalObjects.driveSupport.RunDrive(driveAddr, drivePlatform);
	}

	internal static int StopDrive(int driveAddr, int drivePlatform)
	{
		return (int)GlobalObjects.driveSupport.StopDrive(driveAddr, drivePlatform);
	}

	internal static int ResetDrive(int driveAddr, int drivePlatform)
	{
		return (int)GlobalObjects.driveSupport.ResetDrive(driveAddr, drivePlatform);
	}

	internal static int SetDriveSpeedRef(int driveAddr, int drivePlatform, int speedRef)
	{
		return (int)GlobalObjects.driveSupport.SetDriveSpeedRef(driveAddr, drivePlatform, speedRef);
	}

	/// <summary>
	/// Same pattern as ReadDriveStatus, copying 11 int values into DriveVariables; on error the
	/// output is left untouched.
	/// </summary>
	internal unsafe static int ReadDriveVariables(int driveAddr, int drivePlatform, DriveVariables* driveVariables)
	{
		int[] values = null;
		var errCodeIndex = GlobalObjects.driveSupport.ReadDriveVariables(driveAddr, drivePlatform, ref values);
		int result;
		if (errCodeIndex != 0)
		{
			result = (int)errCodeIndex;
		}
		else
		{
			((int*)driveVariables)[0] = values[0];
			((int*)driveVariables)[1] = values[1];
			((int*)driveVariables)[2] = values[2];
			((int*)driveVariables)[3] = values[3];
			((int*)driveVariables)[4] = values[4];
			((int*)driveVariables)[5] = values[5];
			((int*)driveVariables)[6] = values[6];
			((int*)driveVariables)[7] = values[7];
			((int*)driveVariables)[8] = values[8];
			((int*)driveVariables)[9] = values[9];
			((int*)driveVariables)[10] = values[10];
			result = 0;
		}
		return result;
	}
}
