/*
 * Makes pressing Enter in any registered control click one fixed button, and selects all text when
 * a registered text box gains focus; each AddControl call attaches both handlers again.
 */
namespace SelreTix.Controls.Helpers
{
    using System.Windows.Forms;

    public class EnterButtonForm
    {
        private Button submitButton;

        public EnterButtonForm(Button Button)
        {
            submitButton = Button;
        }

        public void AddControl(Control Control)
        {
            Control.KeyDown += new KeyEventHandler(Control_KeyDown);
            Control.Enter += new System.EventHandler(Control_Enter);
        }

        private void Control_Enter(object sender, System.EventArgs e)
        {
            Control c = (Control)sender;
            if (c is TextBox)
            {
                TextBox txt = (TextBox)c;

                txt.SelectAll();
            }
        }

        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Suppressing the key press stops the Enter key from also reaching the control as
                // a KeyPress.
                e.SuppressKeyPress = true;
                PerformClick();
            }
        }

        private void PerformClick()
        {
            submitButton.PerformClick();
        }
    }
}
