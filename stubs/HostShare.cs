// Stand-in for HostShare, the host program's own library, which can't be had here. The aircraft is
// a device: UAVAdmin keeps its mission in memory and sends it in timed steps.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace HostShare
{
    /// <summary>
    /// The host's translations; with no language table here, each key is its own text.
    /// </summary>
    public static class Tr
    {
        public static string Get(string key) => key;
    }

    /// <summary>
    /// Receives the progress of a long task and says whether to cancel it.
    /// </summary>
    public interface IMonNotify
    {
        void Error(string info);

        void Complete(string info);

        void StepInfo(string info, int pct);

        bool IsCancel { get; set; }
    }

    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public class InfoBoxViewModel
    {
        public void Error(string message)
        {
            MessageBox.Show(message, Tr.Get("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}

namespace HostShare.Service
{
    /// <summary>
    /// A plug-in as the host lists and opens it.
    /// </summary>
    public interface IPlugIn
    {
        string Title { get; }

        BitmapImage Logo { get; }

        object Tag { get; set; }

        /// <summary>
        /// The type of the view model the host builds for the plug-in's screen.
        /// </summary>
        Type ViewMode { get; }
    }
}

namespace HostShare.UAV
{
    /// <summary>
    /// The aircraft: the mission text it holds, null when it holds none.
    /// </summary>
    public class Aircraft
    {
        public string Mission { get; set; }
    }

    /// <summary>
    /// The link to the aircraft, sending and reading its mission line by line.
    /// </summary>
    public class UAVAdmin
    {
        private const int StepDelayMs = 50;

        public Aircraft CurrUAV { get; } = new Aircraft();

        /// <summary>
        /// Sends the file's mission to the aircraft; this aircraft holds one mission, so missionNo is not used.
        /// </summary>
        public async Task WriteMission(string fileName, int missionNo, IMonNotify notify)
        {
            notify.IsCancel = false;
            string text = await File.ReadAllTextAsync(fileName);
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (notify.IsCancel)
                {
                    notify.Error(Tr.Get("Upload") + " " + Tr.Get("Cancel"));
                    return;
                }
                await SendStep("Upload", i + 1, lines.Length, notify);
            }
            CurrUAV.Mission = text;
            notify.Complete(Tr.Get("Upload") + " " + Tr.Get("Success"));
        }

        /// <summary>
        /// Reads the aircraft's mission into CurrUAV.Mission; false when it holds none.
        /// </summary>
        public async Task<bool> ReadMission(IMonNotify notify)
        {
            if (CurrUAV.Mission == null)
            {
                notify.Error(Tr.Get("NoMission"));
                return false;
            }
            string[] lines = CurrUAV.Mission.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                await SendStep("Download", i + 1, lines.Length, notify);
            }
            notify.Complete(Tr.Get("Download") + " " + Tr.Get("Success"));
            return true;
        }

        /// <summary>
        /// Sends one line after the link's delay and reports how many of the total are done.
        /// </summary>
        private static async Task SendStep(string action, int done, int total, IMonNotify notify)
        {
            await Task.Delay(StepDelayMs);
            notify.StepInfo(Tr.Get(action) + " " + done + "/" + total, done * 100 / total);
        }
    }
}
