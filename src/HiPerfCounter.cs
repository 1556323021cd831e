namespace branelor {
	using System;

	/// <summary>
	/// Usage:
	/// HiPerfCounter item = new HiPerfCounter();
	/// Action();
	/// decimal theTime = item.GetMs();
	/// Console.WriteLine("Action took: {0} ms", theTime);
	/// </summary>
	public class HiPerfCounter {
		long t1 = 0;
		long t2 = 0;
		long freq = 0;
		decimal delta = 0;
		/// <summary>
		/// Set when QueryPerformanceFrequency fails; every timing call then returns 0 instead of
		/// dividing by a zero frequency.
		/// </summary>
		bool sabotage = false;

		bool beQuiet = false;
		public bool BeQuiet {
			get { return beQuiet; } set { beQuiet = value; }
		} //end 'BeQuiet' property.

		public HiPerfCounter(bool useOneCpu = true) {
			Restart(useOneCpu); //to start counting.
		} //end constructor.

		public decimal GetMs() {
			if (sabotage) return 0;
			long temp = t2;
			WinApi.QueryPerformanceCounter(out t2);
			// Ticks to milliseconds: 3,000 ticks at a frequency of 1,000,000 gives 3,000 * 1000 /
			// 1,000,000 = 3 ms. delta holds the time since the previous call; the return value is
			// the time since Restart.
			delta = (t2 - temp) * 1000M / freq;
			return (t2 - t1) * 1000M / freq;
		} //end 'GetMs()' method.

		/// <summary>
		/// Restarts this stopwatch such that it is as if it were just instantiated.
		/// </summary>
		/// <param name="useOneCpu">
		/// See: http://stackoverflow.com/questions/1559883/why-does-the-officially-published-method-to-determine-cpu-frequency-give-a-bad-r.
		/// </param>
		public void Restart(bool useOneCpu = false) {
			delta = 0;
			t1 = t2 = 0;
			sabotage = !WinApi.QueryPerformanceFrequency(out freq);
			if (true == sabotage) return;
			if (useOneCpu) {
				// Pins the current thread to CPU 0 so that successive counter reads come from the
				// same processor. This affinity stays on the thread afterwards.
				WinApi.SetThreadAffinityMask(WinApi.GetCurrentThread(), new UIntPtr(0x1)); //don't know why, but some forum posts mention this bug fix and it doesn't seem to hurt to include it.
			}
			WinApi.QueryPerformanceCounter(out t1);
		} //end 'Restart' method.

		public void ReportTime(string actionMsg = "") {
			if (beQuiet) return;
			decimal millisecondsCnt = GetMs();
			System.Diagnostics.Debug.WriteLine("{0}\t{1:0.000}ms", actionMsg.Length > 0 ? actionMsg : "", millisecondsCnt);
			// Calls Restart with the default useOneCpu = false, so only the constructor pins the
			// thread.
			Restart();
		}

		public string GetFormattedTime() {
			return DateTimeUtils.FormattedTimeFromMs(GetMs());
		}

	} //end 'HiPerfCounter' class.

} //end 'branelor' namespace.
