using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.ParatextWindows
{
	/// <summary>
	/// A Paratext specific memento for windows. All windows in Paratext retain a Reference, ScrollingGroup and
	/// reference to their ScrText object (if available)
	/// </summary>
	public abstract class ParatextWindowMemento : WindowMemento
	{
		/// <summary>
		/// Current reference for window
		/// </summary>
		public VerseRef Reference;

		/// <summary>
		/// Name of the ScrText displayed within this window.
		/// </summary>
		public string ScrTextName;

		/// <summary>
		/// The HexID of the current ScrText being displayed within this window. May be null for windows
		/// that have no currently open project.
		/// </summary>
		public HexId ScrTextId;

		/// <summary>
		/// The list of referenced projects.
		/// </summary>
		public List<ReferencedProject> AllReferencedProjects;

		/// <summary>
		/// Returns a version of the current reference that retains the versification of the
		/// current ScrText.
		/// </summary>
		[XmlIgnore]
		public VerseRef ReferenceWithProjectVersification
		{
			get
			{
				// With no project identified, the stored reference is returned unchanged.
				if (ScrTextId == null && String.IsNullOrEmpty(ScrTextName))
					return Reference;

				var scrText = ScrTextCollection.FindById(ScrTextId, ScrTextName, false, false, true);
				if (scrText == null)
					return Reference;

				var retVal = Reference;
				// VerseRef is copied by value here, so setting the project's versification leaves
				// the stored Reference as it was.
				retVal.Versification = scrText.Settings.Versification;
				return retVal;
			}
		}

		/// <summary>
		/// Current ScrollingGroup for this view.
		/// </summary>
		public Enum<ScrollGroup> ScrollingGroup = ScrollGroup.A;
	}

	[Serializable]
	public class RestoreMementoException : Exception
	{
		public RestoreMementoException()
		{
		}
	}

	/// <summary>
	/// Memento to persist location. Persists no other information.
	/// </summary>
	public abstract class WindowMemento
	{
		public System.Drawing.Rectangle Bounds;

		/// <summary>
		/// Name of the window type to recreate.
		/// <seealso cref="IWindowCollection.FindAssemblyType"/>
		/// </summary>
		public abstract string WindowType { get; }

		/// <summary>
		/// Name of the window as shown to the user.
		/// </summary>
		public abstract string LocalizedName { get; }

		/// <summary>
		/// Applies the saved bounds directly. This does not change the form's WindowState.
		/// </summary>
		public void RestoreLocation(System.Windows.Forms.Form form)
		{
			form.Location = Bounds.Location;
			form.Size = Bounds.Size;
		}

		public void SaveLocation(System.Windows.Forms.Form form)
		{
			// A minimized or maximized form reports its current bounds, so the restore bounds are
			// stored instead to keep the normal size.
			if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
			{
				// Save the restore bounds so that if fullscreen, we can restore to last used position
				Bounds = form.RestoreBounds;
			}
			else
			{
				Bounds = form.Bounds;
			}
		}

		public string ToXml()
		{
			// The serializer is built for the runtime subtype, so fields of the derived memento
			// are written as well.
			XmlSerializer serializer = Memento.CreateXmlSerializer(this.GetType());
			var writer = new StringWriter();
			serializer.Serialize(writer, this);
			return writer.ToString();
		}
	}

	/// <summary>
	/// ParatextWindow-specific WMClass Assistant.
	/// </summary>
	public class ParatextWMClassAttribute : WMClassAttribute
	{
		/// <summary>
		/// Returns false only for auto-hidden ParatextWindows. Any other form, including
		/// non-Paratext ones, gets the attribute.
		/// </summary>
		public override bool ShouldApply(object form)
		{
			ParatextWindow paratextWindow = form as ParatextWindow;

			if (paratextWindow == null)
				return true;

			switch (paratextWindow.DockState)
			{
				case WeifenLuo.WinFormsUI.Docking.DockState.DockTopAutoHide:
				case WeifenLuo.WinFormsUI.Docking.DockState.DockLeftAutoHide:
				case WeifenLuo.WinFormsUI.Docking.DockState.DockBottomAutoHide:
				case WeifenLuo.WinFormsUI.Docking.DockState.DockRightAutoHide:
					return false;
			}

			return true;
		}
	}
}
