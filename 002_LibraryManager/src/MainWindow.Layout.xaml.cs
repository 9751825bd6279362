/*
 * Builds the main window's whole interface in code and holds the static paths and settings that
 * the other parts of this partial class read. InitializeComponent subscribes the window events,
 * registers a button style, then makes one vertical StackPanel the window content and fills it top
 * to bottom: menu bar, mode buttons, search row, DWG path row, local audit panel, library manager
 * panel and status area. CreateMenuItem and CreateButton attach each click handler and append the
 * control to its parent, so call order is display order. Each control is kept in an internal field
 * so handlers elsewhere in the class can reach it.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Ionic.Zip;
using LibraryManager.Utilities;

using Microsoft.Win32;

using PlayDesignerData;


using Renci.SshNet;



using System;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace LibraryManager
{
    public partial class MainWindow : Window
    {
				#region ProperTies
				#region Public

				public enum ExecutableType
				{
						Template, Image, Library
				}

				#endregion
				#region Internal
				#endregion


				#region Private

				enum CheckMode
				{
						Debug,
						Release,
						Test
				}
				private enum InterfaceType
				{
						Local,
						Advanced,
						Basic
				}
				#endregion
				#region Needs Sorting

				#endregion
				#region Static

				private static string _DWGMode = "2D3D";
				/// <summary>
				/// Static field initializers run in textual order, so this must stay above
				/// _DWGLibraryDirectory; if moved below, the concatenation would see null and yield
				/// only the relative suffix.
				/// </summary>
				private static string ApplicationDataLocalPath = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
				private static string _DWGLibraryDirectory = ApplicationDataLocalPath + @"\PlayDesigner\DWGLIBRARY";
				/// <summary>
				/// LoadPlayDesignerConfig runs during static initialization of MainWindow, so an
				/// exception there surfaces as a TypeInitializationException on first use of the
				/// class.
				/// </summary>
				private static PlayDesignerData.PlayDesignerConfig _PlayDesignerConfigSettings = LoadPlayDesignerConfig( );
				private static string OriginPath = @"http://www.vendor.example/login/FTP/general/PlayDesigner/";
				/// <summary>
				/// Derived from OriginPath, which must stay declared above it for the same ordering
				/// reason.
				/// </summary>
				private static string XMLPath = OriginPath + @"LIBRARY/XML/";

				private static string _Internal_SupportPath = @"\\fileserver.example\Shared_PlayDesigner\Internal\SUPPORT\";
				private static string _Dev_SupportPath = @"\\fileserver.example\Shared_PlayDesigner\Dev\VAULT\SUPPORT\";
				/// <summary>
				/// Both library paths are the matching support path plus a LIBRARY folder, so
				/// changing a support path moves its library path too.
				/// </summary>
				private static string _Internal_LibraryPath = _Internal_SupportPath + @"LIBRARY\";
				private static string _Dev_LibraryPath = _Dev_SupportPath + @"LIBRARY\";

				/// <summary>
				/// Reads Salt from a newly constructed PlayDesignerConfig, not from the instance
				/// held in _PlayDesignerConfigSettings.
				/// </summary>
				private static string _Salt = new PlayDesignerData.PlayDesignerConfig().Salt;

				#endregion


				#endregion

				#region Layout

				/// <summary>
				/// Every control field is assigned only inside InitializeComponent and stays null
				/// until it runs.
				/// </summary>
				internal StackPanel MainInterface;
				internal MenuItem ExitCommand;
				internal MenuItem XMLPublisherCommand;
				internal MenuItem UpdateXMLFiles;
				internal MenuItem RebuildMissingFamilyFolders;
				internal MenuItem CheckDWGLibrary;
				internal MenuItem CheckFamilyFolder;
				internal MenuItem CheckAllFamilyFolders;
				internal Separator DevToolsSep1;
				internal MenuItem ReadRemoteDir;
				internal Separator DevToolsSep2;
				internal MenuItem CreateFamilyZip;
				internal MenuItem CreateAllFamilyZips;
				internal Separator DevToolsSep3;
				internal MenuItem InstallDWGLibrary;
				internal MenuItem GetlDWGLibraryInfo;
				internal MenuItem S3ToolsMenu;
				internal MenuItem CheckS3Vault;
				internal MenuItem CheckS3VaultForThumbsDB;
				internal MenuItem ReadRemoteS3Dir;
				internal MenuItem ManageThumbsDBFiles;
				internal MenuItem ReportsMenu;
				internal MenuItem DevPrefixReportCommand;
				internal MenuItem VersionCommand;
				internal StackPanel ModeButtons;
				internal Button LocalLibraryAuditBtn;
				internal Button LibraryManagerBtn;
				internal TextBox SearchTb;
				internal Button SearchBtn;
				/// <summary>
				/// Shares ShowAllItemsBtn_Click with ShowAllItemsBtn, so both buttons do the same
				/// thing.
				/// </summary>
				internal Button RemoveFilterBtn;
				internal Button ShowAllLineItemsBtn;
				internal StackPanel DevTextBoxesStack;
				internal Button ToggleDWGLibraryPathBtn;
				internal TextBox DWGLibraryRootTb;
				internal Button DWGFolderBtn;
				/// <summary>
				/// No SelectedIndex is set here, so both combo boxes report -1 until the user picks
				/// an item or other code selects one.
				/// </summary>
				internal ComboBox UpdateDWGCb;
				internal ComboBox UpdateMAXCb;
				internal StackPanel LocalLibraryAuditStack;
				internal Border LibraryStatus;
				internal ScrollViewer MainScroller;
				internal StackPanel LibraryHeaderStack;
				internal ScrollViewer LibraryStatusScroller;
				internal StackPanel LibraryStatusStack;
				internal StackPanel ResultCountsStack;
				internal Label ResultCountLbl;
				/// <summary>
				/// Holds a single horizontal StackPanel and defines no rows or columns.
				/// </summary>
				internal Grid BottomGrid;
				internal ComboBox FamilyFilterCb;
				internal Button RefreshCompDataBtn;
				internal Button OpenFamilyFolderBtn;
				internal Button CheckLocalFilesBtn;
				internal Button CheckDevLibraryBtn;
				internal Button CheckInternalFilesBtn;
				internal Button RevisedComponentsBtn;
				internal Button MissingComponentsBtn;
				internal Button EasyButton;
				internal StackPanel FilterButtons;
				internal Button ShowMissingItemsBtn;
				internal Button ShowObsoleteItemsBtn;
				internal Button ShowRedItemsBtn;
				internal Button ShowRevErrorsBtn;
				internal Button ShowGrayItemsBtn;
				internal Button ShowDuplicateItemsBtn;
				internal Button ShowAllItemsBtn;
				internal Button ClearStackBtn;
				internal StackPanel DevButtons;
				internal Button DownloadAndExtractLibraryBtn;
				internal Button UpdateTemplatesBtn;
				internal Button UpdateImagesBtn;
				internal Button RestoreLibraryFromBackupBtn;
				internal ProgressBar InstallProgressBar;
				internal Label InstallProgressBarLbl;
				internal StackPanel LibraryManagerInterface;
				internal StackPanel TopHeaders;
				internal Label LocalCompCount;
				internal Label RemoteCompCount;
				internal StackPanel TopBoxes;
				internal StackPanel LocalComponentsStack;
				internal StackPanel RemoteComponentsStack;
				internal StackPanel MidHeaders;
				internal Label NewCompCount;
				internal Label UpdatedCompCount;
				internal StackPanel MidBoxes;
				internal StackPanel NewComponentsStack;
				internal Border NewStatus;
				internal ScrollViewer NewStatusScroller;
				internal StackPanel NewStatusStack;
				internal StackPanel UpdatedComponentsStack;
				internal Border UpdatedStatus;
				internal ScrollViewer UpdatedStatusScroller;
				internal StackPanel UpdatedStatusStack;
				internal StackPanel ButtonRow1A;
				/// <summary>
				/// Both Download buttons use DownloadBtn_Click; the handler can tell them apart
				/// only by the Tag strings "New" and "Updated" set in InitializeComponent.
				/// </summary>
				internal Button DownloadNewBtn;
				internal Button InstallNewBtn;
				internal Button PurgeNewBtn;
				internal Button ResetNewBtn;
				internal Button CloseNewStatus;
				internal StackPanel ButtonRow1B;
				internal Button DownloadUpdatedBtn;
				internal Button InstallUpdatedBtn;
				internal Button PurgeUpdatedBtn;
				internal Button ResetUpdatedBtn;
				internal Button CloseUpdatedStatus;
				internal Button FullLibraryDownloadBtn;
				internal Button VerifyComponentsBtn;
				internal StackPanel StatusRow1A;
				internal Label StatusMessage;
				internal Label ModeMessage;
				/// <summary>
				/// D, T and R all call TestBtn_Click, so the handler must use the sender to tell
				/// which was pressed.
				/// </summary>
				internal Button DBtn;
				internal Button TBtn;
				internal Button RBtn;
				internal StackPanel StatusRow1B;
				internal ProgressBar DownloadProgressBar;
				internal Label PercentText;
				internal Button CheckBtn;
				internal Button ViewLibraryBtn;
				internal Button ExportBtn;
				internal Button UpdateLibBtn;
				internal Border StatusBorder;
				internal StackPanel StatusStack;
				internal Label StatusLabel;
				internal StackPanel ProgressStackPanel;
				internal ScrollViewer ProgressSV;
				internal TextBox ProgressText;

				/// <summary>
				/// Call once only: a second call would add the "MyStyle" key again, which
				/// ResourceDictionary.Add rejects with an exception, and would also subscribe the
				/// window handlers twice.
				/// </summary>
				public void InitializeComponent( )
				{
						SizeChanged += Window_SizeChanged;
						StateChanged += Window_StateChanged;
						Closing += Window_Closing;

						// The flat look of the small buttons on each status row.
						Style myStyle = new Style( typeof( Button ) );
						myStyle.Setters.Add( new Setter( Control.BackgroundProperty, System.Windows.Media.Brushes.Transparent ) );
						myStyle.Setters.Add( new Setter( Control.BorderThicknessProperty, new Thickness( 0 ) ) );
						myStyle.Setters.Add( new Setter( FrameworkElement.MarginProperty, new Thickness( 2, 0, 0, 0 ) ) );
						Resources.Add( "MyStyle", myStyle );

						MainInterface = new StackPanel( );
						Content = MainInterface;

						Menu mainMenu = new Menu( );
						MainInterface.Children.Add( mainMenu );

						MenuItem fileMenu = new MenuItem( ) { Header = "_File" };
						mainMenu.Items.Add( fileMenu );
						ExitCommand = CreateMenuItem( fileMenu, "E_xit", MenuItem_Exit_Click );

						MenuItem devToolsMenu = new MenuItem( ) { Header = "_Dev Tools" };
						mainMenu.Items.Add( devToolsMenu );
						XMLPublisherCommand = CreateMenuItem( devToolsMenu, "XML Publisher", XMLPublisherCommand_Click );
						UpdateXMLFiles = CreateMenuItem( devToolsMenu, "Update XML Files", UpdateXMLFiles_Click );
						RebuildMissingFamilyFolders = CreateMenuItem( devToolsMenu, "Rebuild Missing Family Folders", RebuildMissingFamilyFolders_Click );
						CheckDWGLibrary = CreateMenuItem( devToolsMenu, "Check DWG Library", CheckDWGLibrary_Click );
						CheckFamilyFolder = CreateMenuItem( devToolsMenu, "Check Family Folder", CheckFamilyFolder_Click );
						CheckAllFamilyFolders = CreateMenuItem( devToolsMenu, "Check All Family Folders", CheckAllFamilyFolders_Click );
						DevToolsSep1 = new Separator( );
						devToolsMenu.Items.Add( DevToolsSep1 );
						ReadRemoteDir = CreateMenuItem( devToolsMenu, "Read Remote Library Directory", ReadRemoteLibDir_Click );
						DevToolsSep2 = new Separator( );
						devToolsMenu.Items.Add( DevToolsSep2 );
						CreateFamilyZip = CreateMenuItem( devToolsMenu, "Create Family Zip", CreateFamilyZip_Click );
						CreateAllFamilyZips = CreateMenuItem( devToolsMenu, "Create Zips For All Families", CreateZipForAllFamilies_Click );
						DevToolsSep3 = new Separator( );
						devToolsMenu.Items.Add( DevToolsSep3 );
						InstallDWGLibrary = CreateMenuItem( devToolsMenu, "Install DWG Library", InstallDWGLibrary_Click );
						GetlDWGLibraryInfo = CreateMenuItem( devToolsMenu, "Get DWG Library Info", GetlDWGLibraryInfo_Click );

						S3ToolsMenu = new MenuItem( ) { Header = "_S3 Tools" };
						mainMenu.Items.Add( S3ToolsMenu );
						CheckS3Vault = CreateMenuItem( S3ToolsMenu, "Check S3 Vault", CheckS3Vault_Click );
						CheckS3VaultForThumbsDB = CreateMenuItem( S3ToolsMenu, "Check S3 Vault For Thumbs.db", CheckVaultForThumbsData_Click );
						ReadRemoteS3Dir = CreateMenuItem( S3ToolsMenu, "Read Remote S3 Directory", ReadRemoteS3Dir_Click );
						ManageThumbsDBFiles = CreateMenuItem( S3ToolsMenu, "Manage Thumbs.db Files", ManageThumbsDBFiles_Click );

						ReportsMenu = new MenuItem( ) { Header = "_Reports" };
						mainMenu.Items.Add( ReportsMenu );
						DevPrefixReportCommand = CreateMenuItem( ReportsMenu, "Dev Prefix Report", DevPrefixReportCommand_Click );

						MenuItem helpMenu = new MenuItem( ) { Header = "_Help" };
						mainMenu.Items.Add( helpMenu );
						VersionCommand = CreateMenuItem( helpMenu, "Version", VersionCommand_Click );

						ModeButtons = new StackPanel( ) { Orientation = Orientation.Horizontal };
						MainInterface.Children.Add( ModeButtons );
						LocalLibraryAuditBtn = CreateButton( ModeButtons, "Local Library Audit", LocalLibraryAuditBtn_Click );
						LibraryManagerBtn = CreateButton( ModeButtons, "Library Manager", LibraryManagerBtn_Click );

						StackPanel searchStack = new StackPanel( ) { Orientation = Orientation.Horizontal };
						MainInterface.Children.Add( searchStack );
						SearchTb = new TextBox( ) { Width = 200 };
						searchStack.Children.Add( SearchTb );
						SearchBtn = CreateButton( searchStack, "Search", SearchBtn_Click );
						RemoveFilterBtn = CreateButton( searchStack, "Remove Filter", ShowAllItemsBtn_Click );
						ShowAllLineItemsBtn = CreateButton( searchStack, "Show All Line Items", ShowAllLineItemsBtn_Click );

						DevTextBoxesStack = new StackPanel( ) { Orientation = Orientation.Horizontal };
						MainInterface.Children.Add( DevTextBoxesStack );
						ToggleDWGLibraryPathBtn = CreateButton( DevTextBoxesStack, "Toggle DWG Library Path", ToggleDWGLibraryPathBtn_Click );
						DWGLibraryRootTb = new TextBox( ) { Width = 300 };
						DevTextBoxesStack.Children.Add( DWGLibraryRootTb );
						DWGFolderBtn = CreateButton( DevTextBoxesStack, "Open DWG Folder", DWGFolderBtn_Click );
						UpdateDWGCb = new ComboBox( ) { Width = 100 };
						// Index 0 checks the files, index 1 skips them (GetMissingFilenamesDictionary).
						UpdateDWGCb.Items.Add( new ComboBoxItem( ) { Content = "Check DWG" } );
						UpdateDWGCb.Items.Add( new ComboBoxItem( ) { Content = "Skip DWG" } );
						DevTextBoxesStack.Children.Add( UpdateDWGCb );
						UpdateMAXCb = new ComboBox( ) { Width = 100 };
						UpdateMAXCb.Items.Add( new ComboBoxItem( ) { Content = "Check MAX" } );
						UpdateMAXCb.Items.Add( new ComboBoxItem( ) { Content = "Skip MAX" } );
						DevTextBoxesStack.Children.Add( UpdateMAXCb );

						LocalLibraryAuditStack = new StackPanel( );
						MainInterface.Children.Add( LocalLibraryAuditStack );
						LibraryStatus = new Border( );
						LocalLibraryAuditStack.Children.Add( LibraryStatus );
						MainScroller = new ScrollViewer( );
						LibraryStatus.Child = MainScroller;
						StackPanel libraryStatusContent = new StackPanel( );
						MainScroller.Content = libraryStatusContent;
						LibraryHeaderStack = new StackPanel( ) { Orientation = Orientation.Horizontal };
						libraryStatusContent.Children.Add( LibraryHeaderStack );
						LibraryStatusScroller = new ScrollViewer( );
						libraryStatusContent.Children.Add( LibraryStatusScroller );
						LibraryStatusStack = new StackPanel( );
						LibraryStatusScroller.Content = LibraryStatusStack;

						ResultCountsStack = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LocalLibraryAuditStack.Children.Add( ResultCountsStack );
						ResultCountLbl = new Label( );
						ResultCountsStack.Children.Add( ResultCountLbl );

						BottomGrid = new Grid( );
						LocalLibraryAuditStack.Children.Add( BottomGrid );
						StackPanel bottomButtons = new StackPanel( ) { Orientation = Orientation.Horizontal };
						BottomGrid.Children.Add( bottomButtons );
						FamilyFilterCb = new ComboBox( ) { Width = 150 };
						bottomButtons.Children.Add( FamilyFilterCb );
						RefreshCompDataBtn = CreateButton( bottomButtons, "Refresh Component Data", RefreshCompDataBtn_Click );
						OpenFamilyFolderBtn = CreateButton( bottomButtons, "Open Family Folder", OpenFamilyFolderBtn_Click );
						CheckLocalFilesBtn = CreateButton( bottomButtons, "Check Local Files", CheckLocalFilesBtn_Click );
						CheckDevLibraryBtn = CreateButton( bottomButtons, "Check Dev Library", CheckDevLibraryBtn_Click );
						CheckInternalFilesBtn = CreateButton( bottomButtons, "Check Internal Files", CheckInternalFilesBtn_Click );
						RevisedComponentsBtn = CreateButton( bottomButtons, "Revised Components", RevisedComponentsBtn_Click );
						MissingComponentsBtn = CreateButton( bottomButtons, "Missing Components", MissingComponentsBtn_Click );
						EasyButton = CreateButton( bottomButtons, "Easy", EasyButton_Click );

						FilterButtons = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LocalLibraryAuditStack.Children.Add( FilterButtons );
						ShowMissingItemsBtn = CreateButton( FilterButtons, "Missing", ShowMissingItemsBtn_Click );
						ShowObsoleteItemsBtn = CreateButton( FilterButtons, "Obsolete", ShowObsoleteItemsBtn_Click );
						ShowRedItemsBtn = CreateButton( FilterButtons, "Red", ShowRedItemsBtn_Click );
						ShowRevErrorsBtn = CreateButton( FilterButtons, "Revision Errors", ShowRevErrorsBtn_Click );
						ShowGrayItemsBtn = CreateButton( FilterButtons, "Replaced", ShowReplItemsBtn_Click );
						ShowDuplicateItemsBtn = CreateButton( FilterButtons, "Duplicates", ShowDuplItemsBtn_Click );
						ShowAllItemsBtn = CreateButton( FilterButtons, "All", ShowAllItemsBtn_Click );
						ClearStackBtn = CreateButton( FilterButtons, "Clear", ClearStackBtn_Click );

						DevButtons = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LocalLibraryAuditStack.Children.Add( DevButtons );
						DownloadAndExtractLibraryBtn = CreateButton( DevButtons, "Download And Extract Library", DownloadAndExtractLibrary_Click );
						UpdateTemplatesBtn = CreateButton( DevButtons, "Update Templates", DownloadAndInstallTempaltesBtn_Click );
						UpdateImagesBtn = CreateButton( DevButtons, "Update Images", DownloadAndInstallImagesBtn_Click );
						RestoreLibraryFromBackupBtn = CreateButton( DevButtons, "Restore Library From Backup", RestoreLibraryFromBackupBtn_Click );
						InstallProgressBar = new ProgressBar( ) { Width = 200, Height = 20 };
						DevButtons.Children.Add( InstallProgressBar );
						InstallProgressBarLbl = new Label( );
						DevButtons.Children.Add( InstallProgressBarLbl );

						LibraryManagerInterface = new StackPanel( );
						MainInterface.Children.Add( LibraryManagerInterface );

						TopHeaders = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LibraryManagerInterface.Children.Add( TopHeaders );
						LocalCompCount = new Label( );
						TopHeaders.Children.Add( LocalCompCount );
						RemoteCompCount = new Label( );
						TopHeaders.Children.Add( RemoteCompCount );

						TopBoxes = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LibraryManagerInterface.Children.Add( TopBoxes );
						LocalComponentsStack = new StackPanel( );
						TopBoxes.Children.Add( LocalComponentsStack );
						RemoteComponentsStack = new StackPanel( );
						TopBoxes.Children.Add( RemoteComponentsStack );

						MidHeaders = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LibraryManagerInterface.Children.Add( MidHeaders );
						NewCompCount = new Label( );
						MidHeaders.Children.Add( NewCompCount );
						UpdatedCompCount = new Label( );
						MidHeaders.Children.Add( UpdatedCompCount );

						MidBoxes = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LibraryManagerInterface.Children.Add( MidBoxes );
						NewComponentsStack = new StackPanel( );
						MidBoxes.Children.Add( NewComponentsStack );
						NewStatus = new Border( );
						NewComponentsStack.Children.Add( NewStatus );
						NewStatusScroller = new ScrollViewer( );
						NewStatus.Child = NewStatusScroller;
						NewStatusStack = new StackPanel( );
						NewStatusScroller.Content = NewStatusStack;
						UpdatedComponentsStack = new StackPanel( );
						MidBoxes.Children.Add( UpdatedComponentsStack );
						UpdatedStatus = new Border( );
						UpdatedComponentsStack.Children.Add( UpdatedStatus );
						UpdatedStatusScroller = new ScrollViewer( );
						UpdatedStatus.Child = UpdatedStatusScroller;
						UpdatedStatusStack = new StackPanel( );
						UpdatedStatusScroller.Content = UpdatedStatusStack;

						ButtonRow1A = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LibraryManagerInterface.Children.Add( ButtonRow1A );
						DownloadNewBtn = CreateButton( ButtonRow1A, "Download", DownloadBtn_Click );
						DownloadNewBtn.Tag = "New";
						InstallNewBtn = CreateButton( ButtonRow1A, "Install", InstallNewBtn_Click );
						PurgeNewBtn = CreateButton( ButtonRow1A, "Purge", PurgeNewBtn_Click );
						ResetNewBtn = CreateButton( ButtonRow1A, "Reset", ResetNewBtn_Click );
						CloseNewStatus = CreateButton( ButtonRow1A, "Close", CloseNewStatus_Click );

						ButtonRow1B = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LibraryManagerInterface.Children.Add( ButtonRow1B );
						DownloadUpdatedBtn = CreateButton( ButtonRow1B, "Download", DownloadBtn_Click );
						DownloadUpdatedBtn.Tag = "Updated";
						InstallUpdatedBtn = CreateButton( ButtonRow1B, "Install", InstallUpdatedBtn_Click );
						PurgeUpdatedBtn = CreateButton( ButtonRow1B, "Purge", PurgeUpdatedBtn_Click );
						ResetUpdatedBtn = CreateButton( ButtonRow1B, "Reset", ResetUpdatedBtn_Click );
						CloseUpdatedStatus = CreateButton( ButtonRow1B, "Close", CloseUpdatedStatus_Click );
						FullLibraryDownloadBtn = CreateButton( ButtonRow1B, "Full Library Download", FullLibraryDownloadBtn_Click );
						VerifyComponentsBtn = CreateButton( ButtonRow1B, "Verify Components", VerifyComponentsBtn_Click );

						StatusRow1A = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LibraryManagerInterface.Children.Add( StatusRow1A );
						StatusMessage = new Label( );
						StatusRow1A.Children.Add( StatusMessage );
						ModeMessage = new Label( );
						StatusRow1A.Children.Add( ModeMessage );
						DBtn = CreateButton( StatusRow1A, "D", TestBtn_Click );
						TBtn = CreateButton( StatusRow1A, "T", TestBtn_Click );
						RBtn = CreateButton( StatusRow1A, "R", TestBtn_Click );

						StatusRow1B = new StackPanel( ) { Orientation = Orientation.Horizontal };
						LibraryManagerInterface.Children.Add( StatusRow1B );
						DownloadProgressBar = new ProgressBar( ) { Width = 200, Height = 20 };
						StatusRow1B.Children.Add( DownloadProgressBar );
						PercentText = new Label( );
						StatusRow1B.Children.Add( PercentText );
						CheckBtn = CreateButton( StatusRow1B, "Check", CheckBtn_Click );
						ViewLibraryBtn = CreateButton( StatusRow1B, "View Library", ViewLibraryBtn_Click );
						ExportBtn = CreateButton( StatusRow1B, "Export", ExportBtn_Click );
						UpdateLibBtn = CreateButton( StatusRow1B, "Update Library", UpdateLibBtn_Click );

						StatusBorder = new Border( );
						MainInterface.Children.Add( StatusBorder );
						StatusStack = new StackPanel( );
						StatusBorder.Child = StatusStack;
						StatusLabel = new Label( );
						StatusStack.Children.Add( StatusLabel );
						ProgressStackPanel = new StackPanel( );
						StatusStack.Children.Add( ProgressStackPanel );
						ProgressSV = new ScrollViewer( );
						ProgressStackPanel.Children.Add( ProgressSV );
						ProgressText = new TextBox( );
						ProgressSV.Content = ProgressText;
				}

				/// <summary>
				/// Appends to the parent's Items, so menu order follows call order; the returned
				/// item is what the caller stores in its field.
				/// </summary>
				private MenuItem CreateMenuItem( MenuItem parent, string header, RoutedEventHandler click )
				{
						MenuItem item = new MenuItem( ) { Header = header };
						item.Click += click;
						parent.Items.Add( item );
						return item;
				}

				/// <summary>
				/// Takes any Panel, so StackPanels and Grids both work; children stack in the order
				/// the calls are made.
				/// </summary>
				private Button CreateButton( Panel parent, string content, RoutedEventHandler click )
				{
						Button button = new Button( ) { Content = content };
						button.Click += click;
						parent.Children.Add( button );
						return button;
				}

				#endregion
	}
}
