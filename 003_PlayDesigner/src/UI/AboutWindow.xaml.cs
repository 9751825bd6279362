/*
 * Builds the About dialog from the main window's version records and the shared PDU instance. It
 * shows process memory, hardware ID, the user's name and pricing status. The last-updated date and
 * application filename are chosen by user type. Each data component gets a local and a remote
 * version string side by side, and a local value that differs from its remote value is drawn red
 * and bold. Custom and roto data are the exceptions: an empty local value shows "---", and neither
 * is compared with its remote value.
 */
using PlayDesigner.Data_Structures;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow: Window 
    {

        public AboutWindow(MainWindow mw)
        {
            InitializeComponent();

            Process thisProc = Process.GetCurrentProcess();
            long MemoryUsed = thisProc.PrivateMemorySize64;

            // Private bytes are divided by 1024*1024 with integer division, so the fraction is
            // dropped; for example 157,286,400 bytes shows as "150MB".
            MemoryUsageTb.Text = $"{MemoryUsed / 1048576}MB";

            HardwareID.Text = PDU.Instance.HardwareID;

            // The user type is upper-cased so matching ignores case. A type not listed here leaves
            // LastUpdated with whatever text it already had.
            switch (PDU.Instance.UserType.ToUpper())
            {
                case "REP":
                    LastUpdated.Text = mw.PlayDesignerVersion.Application_Updated;
                    break;
                case "INTERNAL":
                case "SOLD":
                    LastUpdated.Text = mw.PlayDesignerVersion.Internal_Application_Date;
                    break;
                case "DEVELOPER":
                case "ADMINISTRATOR":
                    LastUpdated.Text = mw.PlayDesignerVersion.IT_Application_Date;
                    break;
            }

            PDA_Version.Text = $"{mw.AppVersion}{mw.AlphaBuild}";

            // The rep filename is the default, so "REP" and any type not named in the switch below
            // keep it.
            string Filename = mw.PlayDesignerVersion.Rep_Application_Filename;

            switch (PDU.Instance.UserType.ToUpper())
            {
                case "INTERNAL":
                case "SOLD":
                    Filename = mw.PlayDesignerVersion.Internal_Application_Filename;
                    break;
                case "DEVELOPER":
                case "ADMINISTRATOR":
                    Filename = mw.PlayDesignerVersion.IT_Application_Filename;
                    break;
            }

            PDA_Filename.Text = $"({Filename})";

            PDL_Version.Text = mw.LocalVersions.ComponentData;
            PDL_O_Version.Text = mw.RemoteVersions.ComponentData;
            // This is an exact string comparison, so versions such as "1.2" and "1.2.0" are
            // flagged as different even if they mean the same release.
            if (PDL_Version.Text != PDL_O_Version.Text)
            {
                PDL_Version.Foreground = Brushes.Red;
                PDL_Version.FontWeight = FontWeights.Bold;
            }

            FD_Version.Text = mw.LocalVersions.FillerData;
            FD_O_Version.Text = mw.RemoteVersions.FillerData;
            if (FD_Version.Text != FD_O_Version.Text)
            {
                FD_Version.Foreground = Brushes.Red;
                FD_Version.FontWeight = FontWeights.Bold;
            }

            CD_Version.Text = mw.LocalVersions.ColorData;
            CD_O_Version.Text = mw.RemoteVersions.ColorData;
            if (CD_Version.Text != CD_O_Version.Text)
            {
                CD_Version.Foreground = Brushes.Red;
                CD_Version.FontWeight = FontWeights.Bold;
            }

            MTR_Version.Text = mw.LocalVersions.MateTypeRules;
            MTR_O_Version.Text = mw.RemoteVersions.MateTypeRules;
            if (MTR_Version.Text != MTR_O_Version.Text)
            {
                MTR_Version.Foreground = Brushes.Red;
                MTR_Version.FontWeight = FontWeights.Bold;
            }

            RL_Version.Text = mw.LocalVersions.ReplacementLog;
            RL_O_Version.Text = mw.RemoteVersions.ReplacementLog;
            if (RL_Version.Text != RL_O_Version.Text)
            {
                RL_Version.Foreground = Brushes.Red;
                RL_Version.FontWeight = FontWeights.Bold;
            }

            RN_Version.Text = mw.LocalVersions.RevisionNotes;
            RN_O_Version.Text = mw.RemoteVersions.RevisionNotes;
            if (RN_Version.Text != RN_O_Version.Text)
            {
                RN_Version.Foreground = Brushes.Red;
                RN_Version.FontWeight = FontWeights.Bold;
            }

            // Custom data falls back to "---" when the local value is empty and, unlike the rows
            // above, is never highlighted against the remote value.
            string CUSTD = "---";

            if (mw.LocalVersions.CustomData != string.Empty)
                CUSTD_Version.Text = mw.LocalVersions.CustomData;
            else
                CUSTD_Version.Text = CUSTD;

            CUSTD_O_Version.Text = mw.RemoteVersions.CustomData;

            // Roto data follows the same "---" fallback and is not compared.
            string RD = "---";

            if (mw.LocalVersions.RotoData != string.Empty)
                RD_Version.Text = mw.LocalVersions.RotoData;
            else
                RD_Version.Text = RD;

            RD_O_Version.Text = mw.RemoteVersions.RotoData;



            AX_Version.Text = mw.LocalVersions.AXData;
            AX_O_Version.Text = mw.RemoteVersions.AXData;
            if (AX_Version.Text != AX_O_Version.Text)
            {
                AX_Version.Foreground = Brushes.Red;
                AX_Version.FontWeight = FontWeights.Bold;
            }

            // The title reuses the composed version text shown above, followed by the user name in
            // brackets.
            Title = $"{PDA_Version.Text} [{PDU.Instance.User_Name}]";

            if (PDU.Instance.ShowPricing)
                PricingStatusTb.Text = "Enabled";
            else
                PricingStatusTb.Text = "Disabled";
        }
    }
}
