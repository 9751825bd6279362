/*
 * Shows one PlayDesignerUser record in a window. The constructor builds the controls and passes
 * the user to UpdateInformationStack. That method hides the three cypher stacks, shows the user
 * controls stack, then blanks and locks every text box before copying each record field into it.
 * The Pricing, Active and AX flags appear as coloured buttons rather than text, and nothing is
 * written back to the user.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using SQLTables;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for PlayDesignerUserWindow.xaml
    /// </summary>
    public partial class PlayDesignerUserWindow : Window
    {
        /// <summary>
        /// InitializeComponent has to run first, because UpdateInformationStack reads the named
        /// controls that it creates.
        /// </summary>
        public PlayDesignerUserWindow(PlayDesignerUser user)
        {
            InitializeComponent();

            UpdateInformationStack(user);
        }
        private void ClearTextBoxes()
        {
            // Lists every text box that UpdateInformationStack fills, so one loop can reset them
            // all. A box added to the form but not to this list would keep its old text and stay
            // editable.
            List<TextBox> textBoxes = new List<TextBox>()
            {
                CompanyNameTb,
                CompanyAbbrevTb,
                SerialNumberTb,
                UserNameTb,
                CypherTb,
                UserLibraryTb,
                UserFeaturesTb,
                UserClassTb,
                UserTypeTb,
                DepartmentTb,
               HardwareIDTb,
               CPUIDTb,
               CPUNameTb,
              CPUFamilyTb,
               CPUCoresTb,
               CPUScoreTb,
               HDDSerialTb,
               HDDNameTb,
               HDDSpaceTb,
               HDDIDTb,
               BIOSSMTb,
               BIOSSerialTb,
               BIOSCaptionTb,
               BIOSMakerTb,
               BIOSIDTb,
               SystemMemoryTb,
               RegNumberTb,
              PriceAdjTb,
               TimeStampTb,
               ATSTb,
               VersionTb
                ,
            };
            foreach (TextBox textBox in textBoxes)
            {
                textBox.Text = string.Empty;

                // Locking each box makes the window display-only, so the values copied in
                // afterwards cannot be edited here.
                textBox.IsReadOnly = true;
            }
        }

        private void UpdateInformationStack(PlayDesignerUser user)
        {
            CypherStack1.Visibility = System.Windows.Visibility.Hidden;

            CypherStack2.Visibility = System.Windows.Visibility.Hidden;

            CypherStack3.Visibility = System.Windows.Visibility.Hidden;

            

            UserControlsStack.Visibility = System.Windows.Visibility.Visible;

            // Runs before the copying below, so every box starts empty and read-only and the
            // assignments only replace the text.
            ClearTextBoxes();

            CompanyNameTb.Text = user.Company_Name;
            CompanyAbbrevTb.Text = user.Company_Abbrev;
            SerialNumberTb.Text = user.SerialNumber;
            UserNameTb.Text = user.User_Name;
            CypherTb.Text = user.Cypher;
            UserLibraryTb.Text = user.UserLibrary;
            UserFeaturesTb.Text = user.UserFeatures;
            UserClassTb.Text = user.UserClass;
            UserTypeTb.Text = user.UserType;
            DepartmentTb.Text = user.Department;

            // The hardware, BIOS, registration and price values are copied as plain strings with
            // no formatting or checks, so they appear exactly as stored.
            HardwareIDTb.Text = user.HardwareID;
            CPUIDTb.Text = user.CPU_ID;
            CPUNameTb.Text = user.CPU_Name;
            CPUFamilyTb.Text = user.CPU_Family;
            CPUCoresTb.Text= user.CPU_Cores;
            CPUScoreTb.Text= user.CPU_Score;
            HDDSerialTb.Text = user.HDD_Serial;
            HDDNameTb.Text = user.HDD_Name;
            HDDSpaceTb.Text = user.HDD_Space;
            HDDIDTb.Text = user.HDD_ID;
            BIOSSMTb.Text = user.BIOS_SM;
            BIOSSerialTb.Text = user.BIOS_Serial;
            BIOSCaptionTb.Text = user.BIOS_Caption;
            BIOSMakerTb.Text = user.BIOS_Maker;
            BIOSIDTb.Text = user.BIOS_ID;
            SystemMemoryTb.Text = user.SystemMemory;
            RegNumberTb.Text = user.RegNumber;
            PriceAdjTb.Text = user.PriceAdjustment;

            // Only the exact string "1" counts as set. For example, Pricing "1" gives a light
            // green On button, while "0", "true", an empty string or null all fall to the Salmon
            // Off branch.
            if (user.Pricing == "1")
            {
                PricingBtn.Background = Brushes.LightGreen;
                PricingBtn.Content = "On";
            }
            else
            {
                PricingBtn.Background = Brushes.Salmon;
                PricingBtn.Content = "Off";
            }

            // Follows the same rule as Pricing, so only "1" shows Yes.
            if (user.Active == "1")
            {
                ActiveBtn.Background = Brushes.LightGreen;
                ActiveBtn.Content = "Yes";
            }
            else
            {
                ActiveBtn.Background = Brushes.Salmon;
                ActiveBtn.Content = "No";
            }

            // Follows the same "1"-only rule, with Yes and No labels.
            if (user.AX == "1")
            {
                AXBtn.Background = Brushes.LightGreen;
                AXBtn.Content = "Yes";
            }
            else
            {
                AXBtn.Background = Brushes.Salmon;
                AXBtn.Content = "No";
            }

            // The two timestamps and the version are shown as the raw strings stored on the
            // record.
            TimeStampTb.Text = user.TimeStamp;
            ATSTb.Text = user.ActivityTimeStamp;
            VersionTb.Text = user.Version;
        }
    }
}
