/*
 * Stands in for a window whose saved state could not be restored, showing a dark-mode error ribbon
 * message about the loading exception and any missing resources or projects. Clicks on the
 * message's links become one of three events for the owner to handle. The window carries no
 * project or reference, and persisting it hands back the memento it was built from, so that saved
 * state stays as it was.
 */
using System.Collections.Generic;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Themes;
using System;
using System.Windows.Forms;
using NetLoc;
using SIL.Scripture;

namespace Paratext.Base.ParatextWindows
{
	public sealed class ErrorMessageWindow : ParatextWindow
	{
		public event EventHandler SendReceiveClicked;
		public event EventHandler InstallResourcesClicked;
		public event EventHandler ProjectPropertiesClicked;

		/// <summary>
		/// Returned unchanged by CreateMementoInternal, so the layout keeps the memento that failed
		/// to load.
		/// </summary>
		private readonly ParatextWindowMemento failedMemento;
		private readonly MissingProjectRibbonMessage message;

		public ErrorMessageWindow(ParatextWindowMemento failedMemento, string windowName, Exception exceptionWhenLoading,
			List<ReferencedProject> missingResources, List<ReferencedProject> missingProjects, bool isTextCollection)
			: base (useDarkMode: true)
		{
			ParatextLocalizer.Ctrl(this);
			this.failedMemento = failedMemento;
			message = new MissingProjectRibbonMessage(failedMemento, windowName, exceptionWhenLoading, missingResources, missingProjects,
				RibbonMessageType.Error, false, isTextCollection);
			message.LinkClicked += Message_LinkClicked;
			Controls.Add(message);
			Text = windowName;
			BackColor = Theme.Current.GetColor("background_light_gray");
		}

		public override ScrText ScriptureText
		{
			get { return null; }
		}

		public override VerseRef Reference
		{
			get { return new VerseRef(); }
		}

		public override bool ShowMenu
		{
			get { return false; }
		}

		public override void Save()
		{
		}

		public override bool PrepareToClose()
		{
			return true;
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return failedMemento;
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
			throw new NotImplementedException();
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			throw new NotImplementedException();
		}

		public override void UpdateWindowTitle()
		{
			// This window does not show references or text from a project, so
			// no need to do anything here.
		}

		/// <summary>
		/// Shift with the send/receive link raises ProjectPropertiesClicked instead of
		/// SendReceiveClicked. The modifier test is an exact match, so Shift together with Ctrl or
		/// Alt falls through to the plain send/receive case. A target matching neither link raises
		/// nothing.
		/// </summary>
		private void Message_LinkClicked(string target)
		{
			if (ModifierKeys == Keys.Shift && target == message.UseSendReceive)
				ProjectPropertiesClicked?.Invoke(this, EventArgs.Empty);
			else
			{
				if (target == message.UseSendReceive)
					SendReceiveClicked?.Invoke(this, EventArgs.Empty);
				else if (target == message.UseInstallResources)
					InstallResourcesClicked?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
