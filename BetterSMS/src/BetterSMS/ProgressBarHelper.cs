using System.Windows.Forms;

namespace BetterSMS
{
    /// <summary>
    /// Advances a progress bar one step per loaded item. After Dispose, Inc does nothing.
    /// </summary>
    public static class ProgressBarHelper
    {
        static ProgressBar progBar;

        public static void Init(ProgressBar progressBar, int total)
        {
            progBar = progressBar;
            progBar.Minimum = 0;
            progBar.Maximum = total;
            progBar.Value = 0;
        }

        public static void Inc()
        {
            if (progBar != null && progBar.Value < progBar.Maximum)
            {
                progBar.Value++;
                progBar.Update();
            }
        }

        public static void Final()
        {
            progBar.Value = progBar.Maximum;
            progBar.Update();
        }

        public static void Dispose()
        {
            progBar = null;
        }
    }
}
