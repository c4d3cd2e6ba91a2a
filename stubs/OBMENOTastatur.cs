// Stand-in for the maker's library OBMENOTastatur, which is not available here: a plain input
// dialog in place of the on-screen keyboards. It opens with the given box's text; OK writes what
// was typed back into that box.
using System.Drawing;
using System.Windows.Forms;

namespace OBMENOTastatur
{
  public class TastaturAlpha : Form
  {
    protected readonly TextBox m_Input = new TextBox();

    public TastaturAlpha(TextBox target)
    {
      Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(10, 50), Size = new Size(120, 40) };
      Button cancel = new Button() { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(140, 50), Size = new Size(120, 40) };
      ok.Click += (sender, e) => target.Text = this.m_Input.Text;

      this.m_Input.Text = target.Text;
      this.m_Input.Location = new Point(10, 10);
      this.m_Input.Width = 380;
      this.Text = "Tastatur";
      this.ClientSize = new Size(400, 100);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.AcceptButton = ok;
      this.CancelButton = cancel;
      this.Controls.AddRange(new Control[] { this.m_Input, ok, cancel });
    }
  }

  /// <summary>
  /// Takes what a number pad types: digits and the decimal point.
  /// </summary>
  public class TastaturNum : TastaturAlpha
  {
    public TastaturNum(TextBox target) : base(target)
    {
      this.m_Input.KeyPress += (sender, e) => e.Handled = !(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar) || e.KeyChar == '.');
    }
  }
}
