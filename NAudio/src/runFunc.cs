using System;
using System.Threading;

namespace NAudio
{
	public class runFunc
	{
		public static void fireSafe(Action targetIN)
		{
			// An exception in the action ends only its own thread, not the whole process.
			Thread thread = new Thread(() => { try { targetIN(); } catch (Exception) { } })
			{ IsBackground = true };
			thread.Start();
			// Waits at most 10 ms; the work keeps running after that.
			thread.Join(10);
		}
	}
}
