/*
 * Declares the progress bar, Cancel button and status label the worker code updates.
 */
namespace PrimaryContactTool
{
    partial class FindDupesForms
    {
        private System.Windows.Forms.ProgressBar _progressBar;
        private System.Windows.Forms.Button _buttonCancel;
        private System.Windows.Forms.Label _labelStatus;
    }
}
