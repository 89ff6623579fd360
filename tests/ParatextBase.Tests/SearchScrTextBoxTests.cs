/*
 * Checks the search box's timed search. A pause after typing searches, Enter searches at once, and
 * going back to a shorter text searches it again even though that text was searched before.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.ScriptureEditor;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class SearchScrTextBoxTests
	{
		/// <summary>A search box the test can press Enter in, as the user does.</summary>
		private class SearchBox : SearchScrTextBox
		{
			/// <summary>
			/// OnKeyDown is protected, so the subclass exposes it to send Return the way a key
			/// press would.
			/// </summary>
			public void PressEnter() => OnKeyDown(new KeyEventArgs(Keys.Return));
		}

		private static void WaitForTimedSearch()
		{
			var watch = Stopwatch.StartNew();
			// Pumps messages for 1.5 seconds, so the box's timer can fire and raise
			// SearchPerformed on this thread.
			while (watch.ElapsedMilliseconds < 1500)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		[Test]
		public void TimedSearchAfterEnterSearchesTheShorterText()
		{
			var searched = new List<string>();
			using (var form = new Form())
			using (var box = new SearchBox())
			{
				form.Controls.Add(box);
				form.Show();
				box.SearchPerformed += (s, e) => searched.Add(box.Text);

				box.Text = "Then";
				WaitForTimedSearch();
				box.Text = "Then D";
				box.PressEnter();
				box.Text = "Then";
				WaitForTimedSearch();
			}

			// Each of the three steps must give exactly one search, in order.
			Assert.That(searched, Is.EqualTo(new[] { "Then", "Then D", "Then" }));
		}
	}
}
