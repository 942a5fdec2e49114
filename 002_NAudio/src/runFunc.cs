using System;
using System.Threading;

namespace NAudio
{
	public class runFunc
	{
		public static void fireSafe(Action targetIN)
		{
			Thread thread = new Thread(() => { targetIN(); })
			{ IsBackground = true };
			thread.Start();
			// Waits at most 10 ms; the work keeps running after that.
			thread.Join(10);
		}
	}
}
