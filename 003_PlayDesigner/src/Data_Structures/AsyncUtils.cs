/*
 * Runs an action on the calling thread's dispatcher after a delay, while a background task sleeps
 * in the meantime.
 */
using System;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;

namespace PlayDesigner.Data_Structures {
	internal static class AsyncUtils {
		public static void DelayCall(int msec, Action fn) {
			var d = Dispatcher.CurrentDispatcher;
			new Task(() => {
				Thread.Sleep(msec);
				d.BeginInvoke(fn);
			}).Start();
		}
	}
}
