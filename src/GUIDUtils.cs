/*
 * Builds a per-machine identifier string by platform. Android asks a native Java plugin class for
 * a UUID; iOS and every other platform go through helpers that return an empty string. Each
 * Android helper opens the same plugin class and calls one static Java method by name. A 16-bit
 * clock sequence is seeded from timers when the class is first used, with a wraparound increment
 * helper.
 */
using UnityEngine;
using System;

public static class GUIDUtils
{
	/// <summary>
	/// Set by the static initializer, once per app domain, before any member of the class is first
	/// used.
	/// </summary>
	static UInt16 clockSeq = CreateInitialClockSeq();

	public static string GenerateMachineID()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return GetiOSOpenUDID();
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			return GetAndroidUUID();
		}

		return GetMacAddressDesktop();
	}

	static void WraparoundIncrementClockSeq()
	{
		// Wraps 0xFFFF to 0 explicitly, so the result is the same whether or not arithmetic is
		// checked.
		if (clockSeq == 0xFFFF)
		{
			clockSeq = 0;
		}
		else
		{
			clockSeq++;
		}
	}

	static UInt16 CreateInitialClockSeq()
	{
		int tick = System.Environment.TickCount;
		UInt64 millisecondsSinceEpoch = (UInt64)(System.Math.Floor((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds));

		// seed using bits from tick and millisecond timer
		int seed = ((tick & 0xFFFF) << 4) + (int)(millisecondsSinceEpoch & 0xFFFF);

		// Seed example: tick low bits 0x1234 shifted by 4 give 0x12340, and adding Unix
		// milliseconds masked to 0x0010 gives the seed 0x12350.
		System.Random r = new System.Random(seed);
		byte[] ClockSeqBytes = new byte[2];
		r.NextBytes(ClockSeqBytes);

		// The two random bytes are read in the machine's byte order.
		UInt16 ClockSequence = BitConverter.ToUInt16(ClockSeqBytes, 0);
		return ClockSequence;
	}

	public static string GetiOSOpenUDID()
	{
		return string.Empty;
	}

	public static string GetiOSAdvertisingId()
	{
		return string.Empty;
	}

	public static string GetiOSVendorId()
	{
		return string.Empty;
	}

	public static string GetAndroidIMEI()
	{
		// The using block disposes the Java class reference after the single static call.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.veldenia.AndroidUtilPlugin"))
		{
			if (jc != null)
			{
				return jc.CallStatic<string>("getAndroidIMEI");
			}
		}

		return string.Empty;
	}

	public static string GetAndroidID()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.veldenia.AndroidUtilPlugin"))
		{
			if (jc != null)
			{
				return jc.CallStatic<string>("getAndroidId");
			}
		}

		return string.Empty;
	}

	static string GetAndroidUUID()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.veldenia.AndroidUtilPlugin"))
		{
			if (jc != null)
			{
				return jc.CallStatic<string>("getUUID");
			}
		}

		return string.Empty;
	}

	static string GetAndroidMACAddress()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.veldenia.AndroidUtilPlugin"))
		{
			if (jc != null)
			{
				return jc.CallStatic<string>("getMACAddress");
			}
		}

		return string.Empty;
	}

	static string GetAndroidSerialNumber()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.veldenia.AndroidUtilPlugin"))
		{
			if (jc != null)
			{
				return jc.CallStatic<string>("getAndroidSerialNumber");
			}
		}
		return string.Empty;
	}

	static string GetAndroidAdvertisingId()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.veldenia.AndroidUtilPlugin"))
		{
			if (jc != null)
			{
				return jc.CallStatic<string>("getAndroidAdvertisingId");
			}
		}

		return string.Empty;
	}

	static int GetSecureRandomInt()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.veldenia.AndroidUtilPlugin"))
		{
			if (jc != null)
			{
				return jc.CallStatic<int>("getSecureRandomInt");
			}
		}

		return 0;
	}

	static string GetMacAddressDesktop()
	{
		// GenerateMachineID reaches this only on non-mobile platforms, so the exception guards
		// against direct calls from iOS or Android.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			throw new System.InvalidOperationException("GetMacAddressDesktop should only be called for non-mobile environments.");
		}
		return string.Empty;
	}
}
