/*
 * Checks that clicking a diff style in the menu built by DiffStyleChoiceHelper raises
 * DiffStyleChanged, saves the style name in the user settings and moves the check mark.
 */
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.UsfmDiff;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class DiffStyleChoiceTests
	{
		/// <summary>
		/// A user settings object registered through DependencyLookup, into whose
		/// CompareChangeStyle the helper writes the chosen style name.
		/// </summary>
		private class UserSettings : IParatextUserSettings
		{
			public bool TextForm_AutoSaveChanges => false;
			public string CompareChangeStyle { get; set; }
		}

		[Test]
		public void ChoosingADiffStyleSavesItAndTellsListeners()
		{
			var settings = new UserSettings { CompareChangeStyle = "BlueGray" };
			DependencyLookup.Set<IParatextUserSettings>(settings);
			DiffChangeStyle? heard = null;
			using (var menu = new ToolStripMenuItem())
			using (var helper = new DiffStyleChoiceHelper(null, null, menu, DiffChangeStyle.BlueGray))
			{
				helper.DiffStyleChanged += style => heard = style;
				// The menu items are keyed as "diffStyle." followed by the style name.
				menu.DropDownItems["diffStyle.RedGreen"].PerformClick();

				Assert.That(heard, Is.EqualTo(DiffChangeStyle.RedGreen));
				Assert.That(settings.CompareChangeStyle, Is.EqualTo("RedGreen"));
				Assert.That(((ToolStripMenuItem)menu.DropDownItems["diffStyle.RedGreen"]).Checked, Is.True);
				Assert.That(((ToolStripMenuItem)menu.DropDownItems["diffStyle.BlueGray"]).Checked, Is.False);
			}
		}
	}
}
