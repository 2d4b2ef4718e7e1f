/*
 * Builds a fixed, centered dialog that shows the product name and the running program's version;
 * Enter or OK closes it with DialogResult.OK.
 */
namespace Obrefen.Cloud.JobSubmission
{
  using System.Drawing;
  using System.Windows.Forms;
  using Obrefen.CloudPrint.CloudPrintAgentUI.Utilities;

  /// <summary>
  /// The About box: the product's name and the version of the running program.
  /// </summary>
  public class About : Form
  {
    private Label _productLabel;
    private Label _versionLabel;
    private Button _okButton;

    public About()
    {
      InitializeComponent();
      // Called after InitializeComponent, so the controls already exist when the form is passed.
      CultureUIDesign.SetCultureUIDesign(this);
    }

    private void InitializeComponent()
    {
      _productLabel = new Label
      {
        Name = "productLabel",
        AutoSize = true,
        Font = new Font("Arial", 12F, FontStyle.Bold),
        Location = new Point(12, 15),
        Text = CommonVPClient.Properties.Strings.SDE_OBREFEN_VP_NAME,
      };
      _versionLabel = new Label
      {
        Name = "versionLabel",
        AutoSize = true,
        Location = new Point(14, 45),
        Text = Application.ProductVersion,
      };
      _okButton = new Button
      {
        Name = "okButton",
        DialogResult = DialogResult.OK,
        Location = new Point(217, 80),
        Size = new Size(75, 23),
        Text = "OK",
      };

      ClientSize = new Size(304, 115);
      Controls.Add(_productLabel);
      Controls.Add(_versionLabel);
      Controls.Add(_okButton);
      AcceptButton = _okButton;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      Icon = Properties.Resources.CloudPrint_ToolTray;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "About";
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterScreen;
      Text = CommonVPClient.Properties.Strings.SDE_ABOUT;
    }
  }
}
