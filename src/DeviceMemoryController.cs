/*
 * Reads memory figures from an Android Java helper class. Each getter opens a new AndroidJavaClass
 * handle, calls one static method by name and disposes the handle when the using block ends. The
 * class holds no state between calls.
 */
using UnityEngine;

/// <summary>
/// Only works where AndroidJavaClass can reach the Java runtime, which is an Android player.
/// </summary>
public class DeviceMemoryController
{
	public long GetFreeMemory()
	{
		using (AndroidJavaClass j = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
		{
			return j.CallStatic<long>("GetFreeMemory");
		}
	}

	public long GetTotalMemory()
	{
		using (AndroidJavaClass j = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
		{
			return j.CallStatic<long>("GetTotalMemory");
		}
	}

	public long GetUsedMemory()
	{
		using (AndroidJavaClass j = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
		{
			return j.CallStatic<long>("GetUsedMemory");
		}
	}

	public long GetMaxMemory()
	{
		using (AndroidJavaClass j = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
		{
			return j.CallStatic<long>("GetMaxMemory");
		}
	}

	public long GetTotalFreeMemory()
	{
		using (AndroidJavaClass j = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
		{
			return j.CallStatic<long>("GetTotalFreeMemory");
		}
	}

	public double GetFreeMemoryFromMemoryInfo()
	{
		using (AndroidJavaClass j = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
		{
			// The two MemoryInfo getters return double, not long; the generic type given to
			// CallStatic has to match the Java method's return type.
			return j.CallStatic<double>("GetFreeMemoryFromMemoryInfo");
		}
	}

	public double GetAvailableMemoryFromMemoryInfo()
	{
		using (AndroidJavaClass j = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
		{
			return j.CallStatic<double>("GetAvailableMemoryFromMemoryInfo");
		}
	}
}
