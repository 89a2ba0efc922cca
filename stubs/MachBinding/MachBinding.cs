// Stand-in for the native uptime binding (MachBinding) that ServerTime reads: the milliseconds
// since the program started, on a steady clock that a change of the wall clock does not move
// (ServerTime divides the answer by 1000 to get seconds).
using System;
using System.Diagnostics;

public static class MachBinding
{
	static readonly double s_startOffsetMs = ProcessAgeMs();
	static readonly Stopwatch s_clock = Stopwatch.StartNew();

	public static double Uptime()
	{
		return s_startOffsetMs + s_clock.Elapsed.TotalMilliseconds;
	}

	static double ProcessAgeMs()
	{
		try
		{
			using (Process self = Process.GetCurrentProcess())
				return Math.Max(0.0, (DateTime.Now - self.StartTime).TotalMilliseconds);
		}
		catch (Exception)
		{
			return 0.0;
		}
	}
}
