namespace SOLNOTIX.Harmony.OpenPlugin.R24
{
    public partial class HarmonyOpenHandler
    {
        /// <summary>
        /// Shows the staging window on its own STA thread while the Harmony backstage starts on the thread pool.
        /// </summary>
        private sealed partial class StagingContext
        {
            public void RunStagingWindow()
            {
                // The event check and window creation share one lock with Set. Once released, the
                // waiting thread sees either no window or a fully created one.
                lock (ReadyEvent)
                {
                    // The backstage may be ready before the window exists: then no window is shown.
                    if (ReadyEvent.WaitOne(0))
                        return;
                    Dialog = new ProgressBar();
                    Dialog.StatusLabel.Content = "Staging the Harmony playlist...";
                }
                // Runs outside the lock and blocks this thread until HideDialog closes the window.
                Dialog.ShowDialog();
            }

            public void RunProcessStarter(object state)
            {
                Succeeded = SOLNOTIX.Harmony.OpenPluginCommon.R24.HarmonyDesktopProcessor.StartHarmonyBackstage();
                lock (ReadyEvent)
                    ReadyEvent.Set();
            }

            public void HideDialog()
            {
                Dialog.Close();
            }
        }
    }
}
