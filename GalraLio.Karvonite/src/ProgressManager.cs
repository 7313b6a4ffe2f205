/*
 * Turns a progress count into a whole percentage of a fixed maximum, reports it to an IProgress
 * and passes back that call's result.
 */
namespace GalraLio.Karvonite {
	using System;

	internal sealed class ProgressManager {
		private IProgress progress;
		private int maximum;
		private int percent = -1;

		internal ProgressManager(IProgress progress, int maximum) {
			if (progress == null) {
				throw new ArgumentNullException("progress");
			}
			this.maximum = maximum;
			this.progress = progress;
		}

		internal int Maximum {
			get {
				return this.maximum;
			}
		}

		internal ProgressResult Update(int value) {
			// Integer division truncates, so 37 of 200 gives 3700 / 200 = 18. A zero Maximum
			// throws DivideByZeroException, and values above Maximum clamp to 100.
			this.percent = value * 100 / this.Maximum;
			if (this.percent > 100) {
				this.percent = 100;
			}
			return this.progress.OnProgress(this.percent);
		}
	}
}
