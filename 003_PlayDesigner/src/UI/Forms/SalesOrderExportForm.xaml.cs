/*
 * Shows a window for reviewing, and in part editing, sales order data held in an XDocument. The
 * constructor first loads the customer and item lookups from CSV files. It then fills text boxes
 * from XMLData entries, storing each entry's Object in the box's Tag, and attaches
 * TextBox_TextChanged so that later typing is written straight into those XML nodes. Next it
 * mounts the caller's prebuilt item panels, builds read-only attachment note rows, and lists
 * missing part numbers not found in the item lookup. The report button passes the same XDocument
 * and missing list to DesignTabFunctions, and OpenFolderLocation carries the checkbox state out to
 * code holding the form.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.IO;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI.Forms
{
	/// <summary>
	/// Interaction logic for SalesOrderExportForm.xaml
	/// </summary>
	public partial class SalesOrderExportForm : Window
	{
		#region Data Members
		/// <summary>
		/// Passed to the report builder. Edits made in the text boxes reach it only when the nodes
		/// stored in their Tags belong to this document.
		/// </summary>
		private XDocument _xDocument;
		private MainWindow _MainWindow;
		/// <summary>
		/// Keyed by field name. Each value's Content fills a text box and its Object becomes that
		/// box's Tag. The constructor replaces this empty default with the caller's dictionary.
		/// </summary>
		private Dictionary<string, XMLData> _SalesOrderInformationDictionary = new Dictionary<string, XMLData>();
		/// <summary>
		/// Entries shaped like "partnumber | name". They are kept after the constructor draws them
		/// so the report button can pass them on.
		/// </summary>
		private List<string> _MissingExportItems = new List<string>();
		/// <summary>
		/// Defaults to true and is flipped by the OpenFolderLocationCheck handlers.
		/// </summary>
		private bool _OpenFolderLocation = true;
		#endregion

		#region Properties
		public bool OpenFolderLocation { get { return _OpenFolderLocation; } set { _OpenFolderLocation = value; } }
		#endregion

		
		#region SalesOrderExportForm Constructor

		/// <summary>
		/// AXItemsDictionary is used here only to filter the missing items list. The four
		/// StackPanel arguments become children of this window, so none of them may already have a
		/// parent. openXML switches the form to a view-only footer.
		/// </summary>
		public SalesOrderExportForm(MainWindow mw, XDocument xDocument, Dictionary<string, XMLData> SalesOrderInformationDictionary, Dictionary<string, AXItems> AXItemsDictionary, Dictionary<int, AttachmentNotes> AttachmentNotesDictionary, StackPanel StructureItemDataStack, StackPanel PCMItemDataStack, StackPanel PDVItemDataStack, StackPanel ProductItemDataStack, List<string> MissingExportItems, bool openXML)
		{
			InitializeComponent();
			_MainWindow = mw;

			_SalesOrderInformationDictionary = SalesOrderInformationDictionary;
			_MissingExportItems = MissingExportItems;
			_xDocument = xDocument;

			#region Locate AX File Path

			// Local fallback folder under the user's LocalApplicationData. It ends in a backslash
			// so the CSV file names can be appended directly.
			string devLocalZalviRiaItemsSyncPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\AX\";


			// The choice is offered only when three conditions hold: the user is the developer
			// user, at least one sync path points somewhere other than the local folder, and both
			// the customer and item CSV files exist locally.
			if (PDU.Instance.User_Name == PDU.Instance.DevUser && (PlayDesignerUserExt.ZalviRiaItemsSyncPath != devLocalZalviRiaItemsSyncPath || PlayDesignerUserExt.ZalviRiaCustSyncPath != devLocalZalviRiaItemsSyncPath) && File.Exists(devLocalZalviRiaItemsSyncPath+ PlayDesignerUserExt.CustCSV) && File.Exists(devLocalZalviRiaItemsSyncPath + PlayDesignerUserExt.ItemCSV))
			{
				// Yes points both the item and customer paths at the same local folder; No and
				// Cancel keep the remote paths. PlayDesignerUserExt is reached through its type,
				// so the new paths are not limited to this form.
				MessageBoxResult mbr = MessageBox.Show("Would you like to use the local path instead of the remote path?", "Use Local Path", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
				if (mbr == MessageBoxResult.Yes)
				{
					PlayDesignerUserExt.ZalviRiaItemsSyncPath = devLocalZalviRiaItemsSyncPath;
					PlayDesignerUserExt.ZalviRiaCustSyncPath = devLocalZalviRiaItemsSyncPath;
				}
			}

			// These loads must run before the Custaccount lookup below, which reads
			// DesignTabFunctions.AXCustomersDictionary.
			DesignTabFunctions.ReadDataIntoAXItemsDictionary(PlayDesignerUserExt.ItemCSV, PlayDesignerUserExt.ZalviRiaItemsSyncPath, PDU.Instance.User_Name);
			DesignTabFunctions.ReadDataIntoAXCustomersDictionary(PlayDesignerUserExt.CustCSV, PlayDesignerUserExt.ZalviRiaCustSyncPath, PDU.Instance.User_Name);

			#endregion

			#region Set Data
			// readonlyTb is static, so every instance of this window sees the same value. While it
			// is false, its default, the listed boxes are made editable. LanguageIdTb, TaxGroupTb
			// and URLTb are not in the list and keep whatever IsReadOnly the markup gives them.
			if (!readonlyTb)
			{
				List<TextBox> readOnlyList = new List<TextBox>()
				{
					CustomerReferenceTb,
					CustaccountTb,
					CustGroupTb,
					DlvModeTb,
					DlvTermTb,
					CurrencyCodeTb,
					ProjectTypeTb,
					DlvReasonTb,
					SalesGroupTb,
					SalesUnitIdTb,
					ReceiptDateRequestedTb,
					ShippingDateRequestedTb,
					CustomerRequisitionTb,
					PaymentTermsTb,
					SalesResponsibleFirstNameTb,
					SalesResponsibleLastNameTb,
					SalesTakerFirstNameTb,
					SalesTakerLastNameTb,
					FreightTb,
					DeliveryNameTb,
					DeliveryStreetTb,
					DeliveryCityTb,
					DeliveryCountyTb,
					DeliveryStateTb,
					DeliveryZipCodeTb,
					DeliveryCountryRegionIdTb
				};

				foreach (TextBox readOnlyTextBox in readOnlyList) readOnlyTextBox.IsReadOnly = false;
			}
			// openXML hides the folder option and relabels the submit button as a plain Ok.
			if (openXML)
			{
				OpenFolderLocationCheck.Visibility = Visibility.Hidden;
				SubmitBtn.Content = "Ok";
			}

			// Every key read from here on must exist in the dictionary, or the indexer throws
			// KeyNotFoundException.
			string CustaccountContent = SalesOrderInformationDictionary["Custaccount"].Content;
			// An empty account skips the name lookup and leaves CustaccountTb without a Tag, so
			// edits to that box are not written anywhere. A non-empty account must be a key in
			// AXCustomersDictionary; for example, account "C001" appends " (" + that customer's
			// Name + ")" to the label.
			if (CustaccountContent != string.Empty)
			{
				SO_Label.Content+= string.Format(" ({0})", DesignTabFunctions.AXCustomersDictionary[CustaccountContent].Name);
				CustaccountTb.Tag = SalesOrderInformationDictionary["Custaccount"].Object;
			}

			// Each box gets its text and Tag before the handler is attached, so filling the form
			// raises no writes into the XML; only later edits do.
			CustomerReferenceTb.Text = SalesOrderInformationDictionary["CustomerReference"].Content;
			CustomerReferenceTb.Tag = SalesOrderInformationDictionary["CustomerReference"].Object;
			CustomerReferenceTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			CustaccountTb.Text = CustaccountContent;
			CustaccountTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			CustGroupTb.Text = SalesOrderInformationDictionary["CustGroup"].Content;
			CustGroupTb.Tag = SalesOrderInformationDictionary["CustGroup"].Object;
			CustGroupTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DlvModeTb.Text = SalesOrderInformationDictionary["DlvMode"].Content;
			DlvModeTb.Tag = SalesOrderInformationDictionary["DlvMode"].Object;
			DlvModeTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DlvTermTb.Text = SalesOrderInformationDictionary["DlvTerm"].Content;
			DlvTermTb.Tag = SalesOrderInformationDictionary["DlvTerm"].Object;
			DlvTermTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			CurrencyCodeTb.Text = SalesOrderInformationDictionary["CurrencyCode"].Content;
			CurrencyCodeTb.Tag = SalesOrderInformationDictionary["CurrencyCode"].Object;
			CurrencyCodeTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			ProjectTypeTb.Text = SalesOrderInformationDictionary["ProjectType"].Content;
			ProjectTypeTb.Tag = SalesOrderInformationDictionary["ProjectType"].Object;
			ProjectTypeTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			LanguageIdTb.Text = SalesOrderInformationDictionary["LanguageId"].Content;
			LanguageIdTb.Tag = SalesOrderInformationDictionary["LanguageId"].Object;
			LanguageIdTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DlvReasonTb.Text = SalesOrderInformationDictionary["DlvReason"].Content;
			DlvReasonTb.Tag = SalesOrderInformationDictionary["DlvReason"].Object;
			DlvReasonTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			SalesGroupTb.Text = SalesOrderInformationDictionary["SalesGroup"].Content;
			SalesGroupTb.Tag = SalesOrderInformationDictionary["SalesGroup"].Object;
			SalesGroupTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			SalesUnitIdTb.Text = SalesOrderInformationDictionary["SalesUnitId"].Content;
			SalesUnitIdTb.Tag = SalesOrderInformationDictionary["SalesUnitId"].Object;
			SalesUnitIdTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			TaxGroupTb.Text = SalesOrderInformationDictionary["TaxGroup"].Content;
			TaxGroupTb.Tag = SalesOrderInformationDictionary["TaxGroup"].Object;
			TaxGroupTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			URLTb.Text = SalesOrderInformationDictionary["URL"].Content;
			URLTb.Tag = SalesOrderInformationDictionary["URL"].Object;
			URLTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			ReceiptDateRequestedTb.Text = SalesOrderInformationDictionary["ReceiptDateRequested"].Content;
			ReceiptDateRequestedTb.Tag = SalesOrderInformationDictionary["ReceiptDateRequested"].Object;
			ReceiptDateRequestedTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			ShippingDateRequestedTb.Text = SalesOrderInformationDictionary["ShippingDateRequested"].Content;
			ShippingDateRequestedTb.Tag = SalesOrderInformationDictionary["ShippingDateRequested"].Object;
			ShippingDateRequestedTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			CustomerRequisitionTb.Text = SalesOrderInformationDictionary["CustomerRequisition"].Content;
			CustomerRequisitionTb.Tag = SalesOrderInformationDictionary["CustomerRequisition"].Object;
			CustomerRequisitionTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			PaymentTermsTb.Text = SalesOrderInformationDictionary["PaymentTerms"].Content;
			PaymentTermsTb.Tag = SalesOrderInformationDictionary["PaymentTerms"].Object;
			PaymentTermsTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			SalesResponsibleFirstNameTb.Text = SalesOrderInformationDictionary["SalesResponsibleFirstName"].Content;
			SalesResponsibleFirstNameTb.Tag = SalesOrderInformationDictionary["SalesResponsibleFirstName"].Object;
			SalesResponsibleFirstNameTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			SalesResponsibleLastNameTb.Text = SalesOrderInformationDictionary["SalesResponsibleLastName"].Content;
			SalesResponsibleLastNameTb.Tag = SalesOrderInformationDictionary["SalesResponsibleLastName"].Object;
			SalesResponsibleLastNameTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			SalesTakerFirstNameTb.Text = SalesOrderInformationDictionary["SalesTakerFirstName"].Content;
			SalesTakerFirstNameTb.Tag = SalesOrderInformationDictionary["SalesTakerFirstName"].Object;
			SalesTakerFirstNameTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			SalesTakerLastNameTb.Text = SalesOrderInformationDictionary["SalesTakerLastName"].Content;
			SalesTakerLastNameTb.Tag = SalesOrderInformationDictionary["SalesTakerLastName"].Object;
			SalesTakerLastNameTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			FreightTb.Text = SalesOrderInformationDictionary["Freight"].Content;
			FreightTb.Tag = SalesOrderInformationDictionary["Freight"].Object;
			FreightTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DeliveryNameTb.Text = SalesOrderInformationDictionary["DeliveryName"].Content;
			DeliveryNameTb.Tag = SalesOrderInformationDictionary["DeliveryName"].Object;
			DeliveryNameTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DeliveryStreetTb.Text = SalesOrderInformationDictionary["DeliveryStreet"].Content;
			DeliveryStreetTb.Tag = SalesOrderInformationDictionary["DeliveryStreet"].Object;
			DeliveryStreetTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DeliveryCityTb.Text = SalesOrderInformationDictionary["DeliveryCity"].Content;
			DeliveryCityTb.Tag = SalesOrderInformationDictionary["DeliveryCity"].Object;
			DeliveryCityTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DeliveryCountyTb.Text = SalesOrderInformationDictionary["DeliveryCounty"].Content;
			DeliveryCountyTb.Tag = SalesOrderInformationDictionary["DeliveryCounty"].Object;
			DeliveryCountyTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DeliveryStateTb.Text = SalesOrderInformationDictionary["DeliveryState"].Content;
			DeliveryStateTb.Tag = SalesOrderInformationDictionary["DeliveryState"].Object;
			DeliveryStateTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DeliveryZipCodeTb.Text = SalesOrderInformationDictionary["DeliveryZipCode"].Content;
			DeliveryZipCodeTb.Tag = SalesOrderInformationDictionary["DeliveryZipCode"].Object;
			DeliveryZipCodeTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			DeliveryCountryRegionIdTb.Text = SalesOrderInformationDictionary["DeliveryCountryRegionId"].Content;
			DeliveryCountryRegionIdTb.Tag = SalesOrderInformationDictionary["DeliveryCountryRegionId"].Object;
			DeliveryCountryRegionIdTb.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

			#endregion

			#region Structure Block

			// The caller's panel itself becomes a child here, and a WPF element can have only one
			// parent, so adding an already parented panel throws. An empty panel hides the
			// expander with Hidden, which still reserves its layout space.
			if (StructureItemDataStack.Children.Count > 0)
				StructureBlockStack.Children.Add(StructureItemDataStack);
			else
				StructureBlockExp.Visibility = Visibility.Hidden;

			#endregion

			#region PCMe Block

			if (PCMItemDataStack.Children.Count > 0)
				PCMeBlockStack.Children.Add(PCMItemDataStack);
			else
				PCMeBlockExp.Visibility = Visibility.Hidden;

			#endregion

			#region PreDefinedVariant Block

			if (PDVItemDataStack.Children.Count > 0)
				PreDefinedVariantBlockStack.Children.Add(PDVItemDataStack);
			else
				PreDefinedVariantBlockExp.Visibility = Visibility.Hidden;

			#endregion

			#region Product Block

			if (ProductItemDataStack.Children.Count > 0)
				ProducteBlockStack.Children.Add(ProductItemDataStack);
			else
				ProducteBlockExp.Visibility = Visibility.Hidden;

			#endregion

			#region Attachment Notes Block

			// Adds one row per note, in the dictionary's value order. An empty dictionary hides
			// the expander instead.
			if (AttachmentNotesDictionary.Count > 0)
			{
				foreach (AttachmentNotes an in AttachmentNotesDictionary.Values)
				{
					AttachmentNotesDataStack.Children.Add(CreateAttachmentNote(an));
				}
			}
			else
				AttachmentNotesExp.Visibility = Visibility.Hidden;

			#endregion

			#region Missing Items Block

			// Visibility depends on the list's count, not on the rows actually added, so the
			// expander stays visible even when every entry is skipped below.
			if (MissingExportItems.Count > 0)
			{
				foreach (string missingExportItem in MissingExportItems)
				{
					// One horizontal row per listed part. The rows are built in code because their
					// number depends on the list.
					StackPanel sp = new StackPanel()
					{
						Orientation = Orientation.Horizontal,
						Margin = new Thickness(0, 0, 0, 0)
					};

					// Each entry must contain a '|', or the [1] index throws. For "P100 | Seat",
					// pn is "P100" and pd is "Seat"; any text after a second '|' is dropped.
					string pn = missingExportItem.Split('|')[0].Trim();
					string pd = missingExportItem.Split('|')[1].Trim();

					// Part numbers already present in the item lookup, and blank ones, are not
					// shown.
					if (AXItemsDictionary.ContainsKey(pn) || pn == string.Empty) continue;

					Label pn_l = new Label()
					{
						Content = "PartNumber:",
						FontWeight = FontWeights.Bold,
						Width = 100,
						Height = 26,
						Margin = new Thickness(0, 0, 0, 0),
						VerticalContentAlignment = VerticalAlignment.Center,
						HorizontalContentAlignment = HorizontalAlignment.Left
					};

					// Read-only, borderless and transparent, so the value looks like a label but
					// can still be selected and copied.
					TextBox pn_tb = new TextBox()
					{
						Text = pn,
						FontFamily = new FontFamily("Courier New"),
						Background = Brushes.Transparent,
						IsReadOnly = true,
						Width = 200,
						Height = 26,
						Margin = new Thickness(0, 0, 0, 0),
						VerticalContentAlignment = VerticalAlignment.Center,
						HorizontalAlignment = HorizontalAlignment.Left,
						FontWeight = FontWeights.Normal,
						BorderThickness = new Thickness(0)
					};

					Label pd_l = new Label()
					{
						Content = "Name:",
						FontWeight = FontWeights.Bold,
						Width = 60,
						Height = 26,
						Margin = new Thickness(5, 0, 0, 0),
						VerticalContentAlignment = VerticalAlignment.Center,
						HorizontalContentAlignment = HorizontalAlignment.Left
					};

					TextBox pd_tb = new TextBox()
					{
						Text = pd,
						FontFamily = new FontFamily("Courier New"),
						Background = Brushes.Transparent,
						IsReadOnly = true,
						Width = 300,
						Height = 26,
						Margin = new Thickness(0, 0, 0, 0),
						VerticalContentAlignment = VerticalAlignment.Center,
						HorizontalAlignment = HorizontalAlignment.Left,
						FontWeight = FontWeights.Normal,
						BorderThickness = new Thickness(0)
					};

					sp.Children.Add(pn_l);
					sp.Children.Add(pn_tb);
					sp.Children.Add(pd_l);
					sp.Children.Add(pd_tb);

					MissingItemsDataStack.Children.Add(sp);
				}
			}
			else
				MissingItemsExp.Visibility = Visibility.Hidden;

			#endregion
		}

		/// <summary>
		/// Pushes the box's text into the XML node kept in its Tag. Setting XElement.Value replaces
		/// the element's child nodes with a single text node, while an XAttribute simply takes the
		/// new string. A null Tag, or a Tag of any other type, changes nothing.
		/// </summary>
		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (sender is TextBox)
			{
				TextBox currentTextBox = sender as TextBox;

				if (currentTextBox.Tag != null)
				{
					if (currentTextBox.Tag is XElement)
					{
						(currentTextBox.Tag as XElement).Value = currentTextBox.Text;
					}
					else if (currentTextBox.Tag is XAttribute)
					{
						(currentTextBox.Tag as XAttribute).Value = currentTextBox.Text;
					}
				}
			}
		}

		/// <summary>
		/// Creates the attachment note that will contain a line number text box, a combo box for the selection to be an internal or external note and text boxes for the attachment note contents. The text boxes will be set to read only and the combo box and button will be disabled.
		/// </summary>
		/// <param name="an">The attachment note.</param>
		/// <returns></returns>
		private StackPanel CreateAttachmentNote(AttachmentNotes an)
		{
			#region Attachment Note Container

			// Vertical container for three rows: the line number bar, the note bar and the memo
			// box.
			StackPanel ANContainerStackPanel = new StackPanel()
			{
				Orientation = Orientation.Vertical,
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Thickness(0, 3, 0, 0)

			};

			#endregion

			#region Line Number

			// Grey bar 34 high holding 26-high controls. It carries the line number, the note type
			// and the disabled language button.
			StackPanel LineNumberSP = new StackPanel()
			{
				Orientation = Orientation.Horizontal,
				Height = 34,
				Margin = new Thickness(5, 0, 0, 0),
				Background = ColorHelper.GetBrushFromHexString("#FFD0D0D0")
			};


			Label LineNumberLabel = new Label()
			{
				Content = "LineNumber",
				FontWeight = FontWeights.Bold,
				Width = 165,
				Height = 26,
				Margin = new Thickness(0),
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Left
			};

			LineNumberSP.Children.Add(LineNumberLabel);

			// Only this box's Tag holds LineNumberObj; the other controls get the LineNumber
			// string. The box is read-only and no TextChanged handler is attached here, so it does
			// not write to that object.
			TextBox LineNumberTextBox = new TextBox()
			{
				Margin = new Thickness(0),
				FontFamily = new FontFamily("Courier New"),
				FontWeight = FontWeights.Normal,
				Text = an.LineNumber,
				Width = 50,
				Height = 26,
				VerticalAlignment = VerticalAlignment.Center,
				VerticalContentAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Left,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				BorderThickness = new Thickness(0),
				Background = ColorHelper.GetBrushFromHexString("#FFDBDBDB"),
				Foreground = ColorHelper.GetBrushFromHexString("#FF555555"),
				IsReadOnly = true,
				Tag = an.LineNumberObj,
			};

			LineNumberSP.Children.Add(LineNumberTextBox);

			#endregion

			#region Internal/External


			// Disabled, so it only displays the note type.
			ComboBox TextTypeComboBox = new ComboBox()
			{
				FontFamily = new FontFamily("Courier New"),
				Margin = new Thickness(57, 0, 0, 0),
				Width = 115,
				Height = 26,
				Background = ColorHelper.GetBrushFromHexString("#FFDBDBDB"),
				VerticalAlignment = VerticalAlignment.Center,
				VerticalContentAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Left,
				BorderThickness = new Thickness(0),
				SelectedIndex = 0,
				IsEnabled = false,
				FontWeight = FontWeights.Normal,
				Tag = an.LineNumber,
			};

			ComboBoxItem cbi1 = new ComboBoxItem()
			{
				Content = "Internal",
				FontWeight = FontWeights.Normal,
			};
			ComboBoxItem cbi2 = new ComboBoxItem()
			{
				Content = "External",
				FontWeight = FontWeights.Normal,
			};
			TextTypeComboBox.Items.Add(cbi1);
			TextTypeComboBox.Items.Add(cbi2);

			// "Internal" selects index 0 and "External" index 1, matching the order the items were
			// added. Any other NoteType leaves the selection untouched here.
			switch (an.NoteType)
			{
				case "Internal":
					TextTypeComboBox.SelectedIndex = 0;
					break;
				case "External":
					TextTypeComboBox.SelectedIndex = 1;
					break;
			}

			LineNumberSP.Children.Add(TextTypeComboBox);

			// Shows a glyph from the Segoe MDL2 Assets font and borrows PlainTextReportBtn's
			// style. It is disabled and drawn at half opacity.
			Button LanguageTextButton = new  Button()
			{
				FontFamily = new FontFamily("Segoe MDL2 Assets"),
				Content = "\xE10A",
				FontSize = 13,
				Width = 30,
				Height = 26,
				Margin = new Thickness(5, 0, 0, 0),
				BorderThickness = new Thickness(0),
				Style = PlainTextReportBtn.Style,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				IsEnabled = false,
				Opacity = 0.5,
			};

			LineNumberSP.Children.Add(LanguageTextButton);

			ANContainerStackPanel.Children.Add(LineNumberSP);
			#endregion

			#region Attachment Notes

			StackPanel ANSp = new StackPanel()
			{
				Orientation = Orientation.Horizontal,
				Height = 34,
				Margin = new Thickness(5, 0, 0, 0),
				Background = ColorHelper.GetBrushFromHexString("#FFD0D0D0")
			};

			Label ANLabel = new Label()
			{
				Content = "Attachment Notes",
				FontWeight = FontWeights.Bold,
				Width = 165,
				Height = 26,
				Margin = new Thickness(0),
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Left
			};

			ANSp.Children.Add(ANLabel);

			// Single-line note text. Like the rest of the note it is read-only, and its Tag holds
			// the line number string.
			TextBox ANTextBox = new TextBox()
			{
				Margin = new Thickness(0),
				FontWeight = FontWeights.Normal,
				Text = an.Note,
				Background = Brushes.WhiteSmoke,
				Foreground = Brushes.Black,
				Width = 255,
				Height = 26,
				FontFamily = new FontFamily("Courier New"),
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalContentAlignment = HorizontalAlignment.Left,
				VerticalContentAlignment = VerticalAlignment.Center,
				BorderThickness = new Thickness(0),
				IsReadOnly = true,
				Tag = an.LineNumber,
				AcceptsReturn = false
			};

			ANSp.Children.Add(ANTextBox);

			ANContainerStackPanel.Children.Add(ANSp);

			#endregion

			#region Memo

			// Multi-line, wrapping and read-only, sized 425 by 72 so several lines of memo show at
			// once.
			TextBox ANMemoTextBox = new TextBox()
			{
				Text = an.Memo,
				Margin = new Thickness(5, 0, 0, 3),
				Height = 72,
				Width = 425,
				FontFamily = new FontFamily("Courier New"),
				FontWeight = FontWeights.Normal,
				BorderThickness = new Thickness(0),
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalContentAlignment = VerticalAlignment.Top,
				HorizontalContentAlignment = HorizontalAlignment.Left,
				TextWrapping = TextWrapping.Wrap,
				Background = Brushes.WhiteSmoke,
				Padding = new Thickness(3),
				AcceptsReturn = true,
				IsReadOnly = true,
				Tag = an.LineNumber
			};

			ANContainerStackPanel.Children.Add(ANMemoTextBox);

			#endregion

			return ANContainerStackPanel;
		}


		/// <summary>
		/// Builds the report from the current document, so it includes any edits that
		/// TextBox_TextChanged has already written into that document's nodes.
		/// </summary>
		private void PlainTextReportBtn_Click(object sender, RoutedEventArgs e)
		{
			DesignTabFunctions.CreateExportReportFromXDocument(_xDocument, _MissingExportItems);
		}

		/// <summary>
		/// Keeps the public property in step with the checkbox when it is ticked.
		/// </summary>
		private void OpenFolderLocationCheck_Checked(object sender, RoutedEventArgs e)
		{
			OpenFolderLocation = true;
		}

		/// <summary>
		/// Keeps the public property in step with the checkbox when it is cleared.
		/// </summary>
		private void OpenFolderLocationCheck_Unchecked(object sender, RoutedEventArgs e)
		{
			OpenFolderLocation = false;
		}

		/// <summary>
		/// Uses the window's Width and Height rounded to whole numbers, not the actual rendered
		/// size.
		/// </summary>
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			double W = Math.Round(this.Width, 0);
			double H = Math.Round(this.Height, 0);

			// The scroller may grow to the window height minus 130, but never below its MinHeight.
			// At 700 high it gets 570. With a MinHeight of 200, a 300-high window would give 170,
			// so 200 is used instead.
			MainScroller.MaxHeight = H - 130 >= MainScroller.MinHeight ? H - 130 : MainScroller.MinHeight;

			// Shown as, for example, "900 x 700".
			string windowSize = string.Format("{0} x {1}", W, H);
			WindowSizeTb.Text = windowSize;
		}

		/// <summary>
		/// One value for every SalesOrderExportForm. The constructor reads it to decide whether the
		/// listed boxes become editable.
		/// </summary>
		private static bool readonlyTb;
		#endregion

		/// <summary>
		/// Closes without setting DialogResult; any edits have already gone into the XML as they
		/// were typed.
		/// </summary>
		private void SubmitBtn_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
