using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	public static class AnimationHelper
	{
		/// <summary>
		/// runs an animation for the given time by calling the valueChanged action for each animation step that
		/// goes from the start value to the end value. The animationFinished action is called after the animation
		/// has finished.
		/// </summary>
		#region primary methods
		public static void RunAnimation(int runTime, int startValue, int endValue, Action<int> valueChanged, Action animationFinished = null)
		{
			if (valueChanged == null)
				throw new ArgumentNullException("valueChanged");

			// The instance is not kept here; its timer's Tick handler is what refers to it until
			// the timer is disposed.
			new IntAnimationHelper(runTime, startValue, endValue, valueChanged, animationFinished);
		}

		public static void RunAnimation(int runTime, double startValue, double endValue, Action<double> valueChanged, Action animationFinished = null)
		{
			if (valueChanged == null)
				throw new ArgumentNullException("valueChanged");

			new DoubleAnimationHelper(runTime, startValue, endValue, valueChanged, animationFinished);
		}
		#endregion

		private sealed class IntAnimationHelper : AnimationHelperBase<int>
		{
			public IntAnimationHelper(int runTime, int startValue, int endValue, Action<int> valueChanged,
									  Action animationFinished) : base(runTime, startValue, endValue, valueChanged, animationFinished)
			{
			}

			protected override int GetCurrentValue(int elapsedMS)
			{
				// Multiplies before dividing to keep integer precision: 0 to 100 over 250 ms at
				// 120 ms gives 100*120/250 = 48. Only called while elapsedMS < runTime, so runTime
				// is positive here.
				return (this.startValue + ((this.endValue - this.startValue) * elapsedMS) / this.runTime);
			}
		}

		private sealed class DoubleAnimationHelper : AnimationHelperBase<double>
		{
			public DoubleAnimationHelper(int runTime, double startValue, double endValue, Action<double> valueChanged,
										 Action animationFinished)
				: base(runTime, startValue, endValue, valueChanged, animationFinished)
			{
			}

			protected override double GetCurrentValue(int elapsedMS)
			{
				// For example, 0.0 to 1.0 over 200 ms at 50 ms gives 0.25.
				return this.startValue + ((this.endValue - this.startValue) * elapsedMS) / this.runTime;
			}
		}

		private abstract class AnimationHelperBase<T>
		{
			protected readonly int runTime;
			protected readonly T startValue;
			protected readonly T endValue;
			private readonly Action<T> valueChanged;
			private readonly Action animationFinished;
			private readonly long startTicks;
			private readonly Timer timer = new Timer();

			protected AnimationHelperBase(int runTime, T startValue, T endValue, Action<T> valueChanged, Action animationFinished)
			{
				this.runTime = runTime;
				this.startValue = startValue;
				this.endValue = endValue;
				this.valueChanged = valueChanged;
				this.animationFinished = animationFinished;

				// For resolution of about 10ms
				timer.Interval = 10;
				timer.Tick += Timer_Tick;

				// Taken just before the timer starts, so the first tick measures from this point.
				this.startTicks = Stopwatch.GetTimestamp();
				timer.Enabled = true;
			}

			private void Timer_Tick(object sender, EventArgs e)
			{
				// Compute the elapsed time using timer ticks for the fine granularity
				int elapsedMS = (int)((Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);

				// Stop the timer after the animation is done.
				if (elapsedMS >= runTime)
				{
					// The timer is stopped and disposed before the callbacks, so no later tick can
					// run. The last value is always exactly endValue, even when ticks are skipped
					// or runTime is zero or negative.
					this.timer.Enabled = false;
					this.timer.Dispose();
					valueChanged.Invoke(this.endValue);

					animationFinished?.Invoke();

					return;
				}

				valueChanged.Invoke(this.GetCurrentValue(elapsedMS));
			}

			protected abstract T GetCurrentValue(int elapsedMS);
		}
	}
}
