/*
 * Concrete display control that uses FormattedEditorControl.BaseHtml5 as its page template. Setup
 * passes the CSS, print CSS and initial body to SetupInternal. No extra work is done when setup
 * completes.
 */
namespace Paratext.FormattedEditor
{
	using System.Windows.Forms;
	using NetLoc;
	using PtxUtils.Extensions;

	public class HtmlDisplayControl : DisplayControlBase
	{
        #region Variables
		/// <summary>
		/// This container is separate from the base class's own; each Dispose disposes its own
		/// container.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor
		public HtmlDisplayControl() :
            this (null)
		{}

		public HtmlDisplayControl (ApplyZoomHandler handleZoom) :
            base (handleZoom)
		{
			InitializeComponent();
			this.Ctrl();
		}
		#endregion

		#region Methods
		/// <summary>
		/// The parameter order is css, printCss, initialHtml, whereas HtmlReportForm.Setup takes
		/// the HTML first.
		/// </summary>
		public void Setup (string css, string printCss, string initialHtml)
		{
            SetupInternal (css, printCss, initialHtml);
		}
		#endregion

		#region Abstract overrides
        public override string BaseHtml => FormattedEditorControl.BaseHtml5;

	    protected override void HandleSetupComplete()
		{}
		#endregion

		#region Component Designer generated code 
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		

		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// XmlDisplayControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "XmlDisplayControl";
			this.Size = new System.Drawing.Size(307, 206);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
