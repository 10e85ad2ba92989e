using System.Windows.Forms;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
   #region class AutoresizeLabel
   /// <summary>
   /// The AutoresizeLabel control is designed to simply mimic the behavior of a multi-line, read only, enabled textbox
   /// in a label.  Only, it does not scroll if the textbox is too small, and it expands and contracts vertically to 
   /// accommodate the size of its contents.
   /// </summary>
   public class AutoresizeLabel : TextBox
   {
      #region Constructors/Destructor

      /// <summary>
      /// Default constructor
      /// </summary>
      public AutoresizeLabel()
      {
         InitializeComponent();

         // These settings make the textbox look and act like a label: no border, not in the tab
         // order, not editable, normal cursor.
         this.BorderStyle = BorderStyle.None;
			this.TabStop = false;
			// Multiline must be on, or a TextBox keeps one line's height and the height set in
			// ResizeLabel has no effect.
			this.Multiline = true;
			this.BackColor = SystemDefaults.Colors.BackColor;
			this.ReadOnly = true;
			// Resizing on SizeChanged keeps the height correct when a width change makes the text
			// wrap differently.
			this.SizeChanged += new System.EventHandler(AutoresizeLabel_Resize); 
			this.Cursor = Cursors.Default;
      }
      #endregion

      #region Event Handlers

      private void AutoresizeLabel_Resize(object sender, System.EventArgs e)
      {
         ResizeLabel();
      }
      #endregion

      #region Helpers

      private void ResizeLabel()
      {
         ControlSize cs = new ControlSize(this);
         // Setting Height raises SizeChanged again; this stops once the measured height matches
         // the current height.
         this.Height = cs.Height;
      }
      #endregion

      #region Public Properties

      /// <summary>
      /// Purpose: Overrides the control Text property and triggers a Resize to compute the expanded size of the label.
      /// </summary>
      public override string Text
      {
         get
         {
            return base.Text;
         }

         set
         {
            base.Text = value;
            // Resized after every text change so the height follows the content.
            ResizeLabel();
         }
      }
      #endregion
      
      #region Dispose

      /// <summary>
      /// Disposes of this instance, desposing of any member objects as well.
      /// </summary>
      /// <param name="disposing"></param>
      protected override void Dispose( bool disposing )
      {
          // Unhooked on every Dispose call, both finaliser and explicit, before the base releases
          // the handle.
          this.SizeChanged -= new System.EventHandler(AutoresizeLabel_Resize); 
          if( disposing )
          {
              if (components != null)
              {
                  components.Dispose();
              }
          }
          base.Dispose( disposing );
      }
      #endregion

      #region Component Designer generated code
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

	}
	#endregion
}
