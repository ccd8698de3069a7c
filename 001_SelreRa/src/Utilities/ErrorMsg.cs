using System;
using System.Windows.Forms;

namespace SelreRa.Utilities
{
    public static class ErrorMsg
    {
        /// <summary>
        /// Shows the message, its source and, if present, the full inner exception in one warning
        /// dialog.
        /// </summary>
        public static void ShowMessage(Exception e, string title)
        {
            string message2 = "";
            if (e.InnerException != null) { message2 = e.InnerException.ToString(); }

            MessageBox.Show((e.Message + "\nSource: " + e.Source) + "." + "\n"+ message2, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
