/*
 * Base control for the project progress views. It declares the members each view must provide and
 * turns a view's requests into events for whoever hosts it. Most virtual members throw
 * NotImplementedException until a derived view overrides them; TranslationPrioritiesChanged
 * instead does nothing by default. Derived views call the protected helpers, which raise the save,
 * refresh, view-change, book-selection and banner events. When an event has no subscriber, its
 * helper does nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data.ProjectProgress;
using Paratext.FormattedEditor;
using Paratext.SubsystemInterfaces;
using PtxUtils.UndoRedo;
using PtxUtils.UI.Winforms;

namespace Paratext.ProjectProgress
{
	public class ProgressUserControl : UserControl
	{
		public event EventHandler SaveRequestedEvent;
		public event EventHandler RefreshRequestedEvent;
		public event EventHandler<ViewChangedArgs> ViewChangedEvent;
		public event EventHandler<SelectedBooks> SelectedBooksChangedEvent;
		/// <summary>
		/// Unlike the other events, the banner event passes no sender, only the message type and
		/// the label spans.
		/// </summary>
		public event Action<RibbonMessageType, ILabelSpan[]> ShowBannerEvent;

		private IContainer components = null;

		/// <summary>
		/// The constructor is protected, so only derived views are created; it runs
		/// InitializeComponent so that components exists before Dispose.
		/// </summary>
		protected ProgressUserControl()
		{
			InitializeComponent();
		}

		public string SelectedUser { get; set; }

		public virtual Control ParentControl
		{
			// Reading any of these members on a view that does not override it throws.
			get { throw new NotImplementedException("Derived classes must implement this method."); }
		}

		public virtual string LoadMessage
		{
			get { throw new NotImplementedException("Derived classes must implement this method."); }
		}

		public virtual UndoRedoStack UndoRedoStack
		{
			get { throw new NotImplementedException("Derived classes must implement this method."); }
		}

		public virtual bool SupportsPrinting
		{
			get { throw new NotImplementedException("Derived classes must implement this method."); }
		}

		public virtual bool SupportsSettings
		{
			get { throw new NotImplementedException("Derived classes must implement this method."); }
		}

		public virtual void LoadData()
		{
			throw new NotImplementedException("Derived classes must implement this method.");
		}

		public virtual void LayoutView()
		{
			throw new NotImplementedException("Derived classes must implement this method.");
		}

		public virtual void Setup(SelectedBooks newBooks, IViewSettings settings = null)
		{
			throw new NotImplementedException("Derived classes must implement this method.");
		}

		/// <summary>
		/// An optional hook: the base does nothing, so views that ignore priority changes need no
		/// override.
		/// </summary>
		public virtual void TranslationPrioritiesChanged()
		{
		}

		public virtual bool HandleNothingToDisplay()
		{
			throw new NotImplementedException("Derived classes must implement this method.");
		}

		/// <summary>
		/// The derived control needs to generate the HTML report and invoke this method.
		/// </summary>
		public virtual void Print(string printTitle)
		{
			throw new NotImplementedException("Derived classes must implement this method.");
		}

		/// <summary>
		/// Update current controlller's settings, typically after the parent has changed some settings.
		/// </summary>
		public virtual void UpdateSettings()
		{
			throw new NotImplementedException("Derived classes must implement this method.");
		}

		/// <summary>
		/// Save all changes / used for HTML editor Menus
		/// </summary>
		public virtual void SaveChanges()
		{
			throw new NotImplementedException("Derived classes must implement this method.");
		}

		/// <summary>
		/// Attaches a context menu handler to an HTML editor. When the menu opens with Shift held,
		/// it gains an item that sends the outer HTML of the body's parent element to the system
		/// browser; without Shift the menu is left as the handler builds it.
		/// </summary>
		protected void InitializeEditHandlers(Adaptor.IHtmlEditorAdaptor editor)
		{
			var manager = new EditHandlerManager(editor);
			var contextMenuHandler = new ContextMenuEditHandler(editor, true);
			contextMenuHandler.CreateContextMenu += (sender, args) =>
			{
				if (args.HtmlEvent.ShiftKey)
				{
					args.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Localizer.Str("ProgressUserControl_1", "Open In System Browser"), null,
						(a, b) => SystemTools.OpenInSystemBrowser(editor.HtmlDocument2.GetBody().parentElement.outerHTML)));
				}
			};
			manager.Add(contextMenuHandler);
		}

		protected void ChangedSelectedBooks(SelectedBooks books)
		{
			SelectedBooksChangedEvent?.Invoke(this, books);
		}

		/// <summary>
		/// The book number and settings travel unchanged in ViewChangedArgs; settings defaults to
		/// null.
		/// </summary>
		protected void ChangeView(ProgressViewType viewType, int newBookNum, IViewSettings settings = null)
		{
			ViewChangedEvent?.Invoke(this, new ViewChangedArgs(viewType, newBookNum, settings));
		}

		protected void RefreshView()
		{
			RefreshRequestedEvent?.Invoke(this, EventArgs.Empty);
		}

		protected void SaveProgress()
		{
			SaveRequestedEvent?.Invoke(this, EventArgs.Empty);
		}

		protected void ShowRibbonMessage(RibbonMessageType type, params ILabelSpan[] spans)
		{
			ShowBannerEvent?.Invoke(type, spans);
		}

		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then lets UserControl
		/// release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
	}

	/// <summary>
	/// Carries a view change request; the properties have private setters, so they are fixed once
	/// constructed.
	/// </summary>
	public sealed class ViewChangedArgs : EventArgs
	{
		public ViewChangedArgs(ProgressViewType viewType, int bookNum, IViewSettings settings = null)
		{
			ViewType = viewType;
			BookNum = bookNum;
			Settings = settings;
		}

		public int BookNum { get; private set; }

		public ProgressViewType ViewType { get; private set; }

		public IViewSettings Settings { get; private set; }
	}
}
