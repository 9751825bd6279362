/*
 * Builds one large poster page of a site plan or footing plan and appends it to the given PDF
 * document. CreateSitePlan36x24 first computes the sheet's text and ADA counts through
 * CalculateDrawingData, then draws on the new page. It draws a title block, the ADA conformance
 * table, optional system-type and age-range badges, the rendered plan bitmap, general notes on
 * site plans only, and a footer with project data, dealer name and logo. It uses fonts, colours,
 * sizes and the _MainWindow and _LogoPath fields shared across the partial PDFFunctions class, and
 * sets those two fields before drawing.
 */
using HelixToolkit.Wpf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;




namespace PlayDesigner.Utilities
{
	public partial class PDFFunctions
	{
		/// <summary>
		/// CreateSitePlan36x24
		/// </summary>
		/// <returns>PdfPage page</returns>
		public static PdfPage CreateSitePlan36x24( string DrawingName, PlayDesigner.Data_Structures.TopViewSiteInformation siteplaninfo, PlayDesigner.Data_Structures.ADACountsType SP_ADA_Counts, MainWindow mw, DateTime ServerTime, PdfDocument document, bool FootingPlan )
		{
			// Stored in the static _MainWindow field, so every later PDFFunctions call sees this
			// window until another page-building call replaces it.
			_MainWindow = mw;

			// Define the logo to use.
			string logoFilename = ( PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ) ? LogoFilename_Reps : LogoFilename_Quavivan;
			// Define the logo file path.
			_LogoPath = mw.SupportPath + string.Format( "Images\\{0}", logoFilename );

			// Get the measurement units to use.
			bool useMetricUnits = mw.MetricUnits;
			// These locals only seed the CalculateDrawingData call; because strings and bools pass
			// by value, the method cannot change them, and the real values are copied back from
			// its returned DrawingData.
			string EC_Count = string.Empty;
			string systemTypeList = string.Empty;
			string ageGroups = "[Mixed]";
			string projectNumber = PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNumber;
			string projectName = PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectName;
			string companyName = PlayDesigner.Data_Structures.DealerInformation.Instance.CompanyName;
			// This exact company name is shown on the sheet as "Quavivan Systems". The comparison
			// is exact and case-sensitive.
			if( companyName == "Belrerio Craft, Inc." )
				companyName = "Quavivan Systems";
			string siteDimensions = string.Empty;
			RenderTargetBitmap sitePlanImage = PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.SitePlanImage2D;
			string EC = string.Empty;
			string AC = string.Empty;
			string Req_AC = string.Empty;
			string RC = string.Empty;
			string Req_RC = string.Empty;
			string GC = string.Empty;
			string Req_GC = string.Empty;
			string GT = string.Empty;
			string Req_GT = string.Empty;
			string GeneralNotes = string.Empty;
			bool ContainsSF = false;
			bool ContainsNonSF = false;
			bool NoSystemTypeOrAgeRange = false;
			List<string> SystemTypeList = new List<string>();

			DrawingData drawingData = CalculateDrawingData( systemTypeList, ageGroups, GeneralNotes, siteDimensions, ContainsSF, ContainsNonSF, NoSystemTypeOrAgeRange, SystemTypeList, SP_ADA_Counts, EC, AC, Req_AC, RC, Req_RC, GC, Req_GC, GT, Req_GT );

			// Copy every computed field back over the seeds. The ADA table, badges, notes and
			// footer below read only these locals, so any field skipped here would print its empty
			// or default seed.
			systemTypeList = drawingData.SystemType;
			ageGroups = drawingData.ageGroups;
			GeneralNotes = drawingData.GeneralNotes;
			siteDimensions = drawingData.SiteDimensions;
			EC = drawingData.EC;
			AC = drawingData.AC;
			Req_AC = drawingData.Req_AC;
			RC = drawingData.RC;
			Req_RC = drawingData.Req_RC;
			GC = drawingData.GC;
			Req_GC = drawingData.Req_GC;
			GT = drawingData.GT;
			Req_GT = drawingData.Req_GT;
			ContainsSF = drawingData.ContainsSF;
			ContainsNonSF = drawingData.ContainsNonSF;
			NoSystemTypeOrAgeRange = drawingData.NoSystemTypeOrAgeRange;
			SystemTypeList = drawingData.SystemTypeList;
			SP_ADA_Counts = drawingData.SP_ADA_Counts;

			// Create a new page and determine the unit of measure.
			PdfPage page = document.AddPage();
			// The page size comes from the class's poster constants; all coordinates below are
			// absolute points on this page, with y growing downward.
			page.Width = PosterPaperSizeWidth;
			page.Height = PosterPaperSizeHeight;

			// Create an XGraphics object for drawing.
			XGraphics gfx = XGraphics.FromPdfPage( page );

			// Create a new formatter and text frame.
			XTextFormatter tf = new XTextFormatter( gfx );

			// Define the colors to use.
			XColor XWhite = new PdfSharp.Drawing.XColor();
			// Alpha 0 makes this colour fully transparent, so each rectangle filled with XWhite
			// leaves no visible mark and acts only as a layout box for the text drawn into it.
			XWhite.A = 0;
			XWhite.R = 255;
			XWhite.G = 255;
			XWhite.B = 255;
			XColor XRed = new PdfSharp.Drawing.XColor();
			// Despite its name this colour is opaque black (A=255, R=G=B=0), so all text drawn
			// with XRed prints black.
			XRed.A = 255;
			XRed.R = 0;
			XRed.G = 0;
			XRed.B = 0;
			double left_border = 10;
			double bottom_border = 10;
			XPen boxborderpen = new XPen( XBlack, 1 );
			XSize boxroundsize = new XSize( 8, 8 );
			// Both borders are 10, so the frame's corner lands at (20, 20) and the 2550 by 1688
			// rounded rectangle runs to (2570, 1708).
			int boxborderleft = Convert.ToInt32( 10 + left_border );
			int boxborderbottom = Convert.ToInt32( 10 + bottom_border );
			XRect poster_rect = new XRect( boxborderleft, boxborderbottom, 2550, 1688 );
			gfx.DrawRoundedRectangle( boxborderpen, poster_rect, boxroundsize );

			XFont header_font = new XFont( PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 24, XFontStyleEx.Regular );
			// Integer division rounds these halves down: 35/2 is 17, so the project name box
			// starts at x=27, y=30 and is 365 wide by 18 high.
			XRect header_rect = new XRect( 35 / 2 + left_border, 40 / 2 + bottom_border, 730 / 2, 36 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), header_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( projectName, header_font, new XSolidBrush( XBlack ), header_rect, XStringFormats.TopLeft );

			XFont subheader_font = new XFont( PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 20, XFontStyleEx.Regular );
			// Same left edge as the title; 116/2 puts the drawing name at y=68, below the 24-point
			// project name.
			XRect subheader_rect = new XRect( 35 / 2 + left_border, 116 / 2 + bottom_border, 730 / 2, 24 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), subheader_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( DrawingName, subheader_font, new XSolidBrush( XBlack ), subheader_rect, XStringFormats.TopLeft );

			// ADABoxTop is used as the x offset of the ADA table's left edge (2165+10=2175), and
			// ADABoxBottom as the y base of the footer rows.
			int ADABoxTop = 2165;
			int ADABoxBottom = 1657;
			XRect ada_header_rect = new XRect( ADABoxTop + left_border, 42 / 2 + bottom_border, 275, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), ada_header_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE", _BoldFont_Arial9, new XSolidBrush( XBlack ), ada_header_rect, XStringFormats.TopLeft );

			XPen boxline = new XPen( XBlack, 1 );
			boxline.LineCap = XLineCap.Round;
			// A zero-height rectangle filled black renders as a 275-point horizontal rule at y=45,
			// under the ADA heading.
			XRect ada_bottom_rect = new XRect( ( ADABoxTop - 1 ) + left_border, 70 / 2 + bottom_border, 275, 0 );
			Rect ada_top_rect = new Rect( 405 + left_border, 70 / 2 + bottom_border, 275, 0 );

			gfx.DrawRectangle( boxline, new XSolidBrush( XBlack ), ada_bottom_rect );

			// The column labels share y=48 and are offset from ADABoxTop: elevated +0 (less 1),
			// accessible +54, ramp +116, ground +188, types +228. Each matching value below uses
			// the same x at y=57.
			XRect ada_ramp_box_rect = new XRect( ADABoxTop + 116 + left_border, 76 / 2 + bottom_border, 126 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_ramp_box_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "RAMP ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush( XRed ), ada_ramp_box_rect, XStringFormats.TopLeft );

			XRect ada_ground_box_rect = new XRect( ADABoxTop + 188 + left_border, 76 / 2 + bottom_border, 70 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_ground_box_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "GROUND", _RegularFont_Arial6, new XSolidBrush( XRed ), ada_ground_box_rect, XStringFormats.TopLeft );

			XRect ada_types_box_rect = new XRect( ADABoxTop + 228 + left_border, 76 / 2 + bottom_border, 70 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_types_box_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "TYPES", _RegularFont_Arial6, new XSolidBrush( XRed ), ada_types_box_rect, XStringFormats.TopLeft );

			XRect ada_accessible_box_rect = new XRect( ADABoxTop + 54 + left_border, 76 / 2 + bottom_border, 118 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_accessible_box_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush( XRed ), ada_accessible_box_rect, XStringFormats.TopLeft );

			XRect ada_elevated_rect = new XRect( ( ADABoxTop - 1 ) + left_border, 78 / 2 + bottom_border, 98 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_elevated_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "ELEVATED", _RegularFont_Arial6, new XSolidBrush( XRed ), ada_elevated_rect, XStringFormats.TopLeft );

			XRect ada_elevatedvalue_rect = new XRect( ( ADABoxTop - 1 ) + left_border, 94 / 2 + bottom_border, 98 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_elevatedvalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			// EC is printed as is, while the other four columns print "count/required"; for
			// example AC "3" and Req_AC "2" give "3/2".
			tf.DrawString( EC, _RegularFont_Arial6, new XSolidBrush( XRed ), ada_elevatedvalue_rect, XStringFormats.TopLeft );

			XRect ada_accessiblevalue_rect = new XRect( ADABoxTop + 54 + left_border, 94 / 2 + bottom_border, 118 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_accessiblevalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			string ada_accessiblevalue = string.Format( "{0}/{1}", AC, Req_AC );
			tf.DrawString( ada_accessiblevalue, _RegularFont_Arial6, new XSolidBrush( XRed ), ada_accessiblevalue_rect, XStringFormats.TopLeft );

			XRect ada_rampvalue_rect = new XRect( ADABoxTop + 116 + left_border, 94 / 2 + bottom_border, 126 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_rampvalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			string ada_rampvalue = string.Format( "{0}/{1}", RC, Req_RC );
			tf.DrawString( ada_rampvalue, _RegularFont_Arial6, new XSolidBrush( XRed ), ada_rampvalue_rect, XStringFormats.TopLeft );

			XRect ada_groundvalue_rect = new XRect( ADABoxTop + 188 + left_border, 94 / 2 + bottom_border, 70 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_groundvalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			string ada_groundvalue = string.Format( "{0}/{1}", GC, Req_GC );
			tf.DrawString( ada_groundvalue, _RegularFont_Arial6, new XSolidBrush( XRed ), ada_groundvalue_rect, XStringFormats.TopLeft );

			XRect ada_typesvalue_rect = new XRect( ADABoxTop + 228 + left_border, 94 / 2 + bottom_border, 70 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), ada_typesvalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			string ada_typesvalue = string.Format( "{0}/{1}", GT, Req_GT );
			tf.DrawString( ada_typesvalue, _RegularFont_Arial6, new XSolidBrush( XRed ), ada_typesvalue_rect, XStringFormats.TopLeft );

			// The system-type badge is drawn only when CalculateDrawingData did not set
			// NoSystemTypeOrAgeRange and found at least one system type; it sits at x=2475, y=30.
			if( !NoSystemTypeOrAgeRange && SystemTypeList.Count > 0 )
				CreateSystemTypeBug( ADABoxTop + 300 + (int) left_border, 20 + (int) bottom_border, systemTypeList, gfx, tf );
			// The age-range badge has the same flag test but checks the ageGroups text instead of
			// the list, and sits 47 points to the right of the system-type badge at x=2522.
			if( !NoSystemTypeOrAgeRange && ageGroups != string.Empty )
				CreateAgeRangeBug( ADABoxTop + 347 + (int) left_border, 20 + (int) bottom_border, ageGroups, gfx, tf );

			// A site plan uses the 2D site image; a footing plan uses the footing image, drawn
			// wider and without general notes.
			if( !FootingPlan )
			{
				try
				{
					if( siteplaninfo.SitePlanImage2D != null )
					{
						// The WPF render target is copied into a GDI+ bitmap of equal pixel size.
						// 32bpp premultiplied ARGB gives four bytes per pixel, and Int32Rect.Empty
						// copies the whole source into the locked buffer of Stride times Height
						// bytes.
						System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap( siteplaninfo.SitePlanImage2D.PixelWidth, siteplaninfo.SitePlanImage2D.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb );
						System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits( new System.Drawing.Rectangle( System.Drawing.Point.Empty, bitmap.Size ), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat );
						siteplaninfo.SitePlanImage2D.CopyPixels( Int32Rect.Empty, bmpData.Scan0, bmpData.Stride * bmpData.Height, bmpData.Stride );
						// The bits must be unlocked before the bitmap is converted to an XImage
						// below.
						bitmap.UnlockBits( bmpData );

						// The map's top-left corner is (25, 103), just under the title block and
						// drawing name.
						int leftPos = Convert.ToInt32( 15 + left_border );
						int topPos = Convert.ToInt32( 46 + 47 + bottom_border );
						// CalcHeight gets the target width and the bitmap's height and width, and
						// yields the drawn height used for both the image and its border.
						int mapwidth = PosterSizeWidth - 15;
						(int maptarget_height, double ratio) = CalcHeight( mapwidth, bitmap.Height, bitmap.Width );

						XImage MapImage = FromGdiPlusImage( bitmap );

						//Correct positioning DX and DY
						double DX = 0;
						// Both offsets are zero, so the image lands exactly on leftPos and topPos;
						// a positive DX moves it right and a positive DY moves it up.
						double DY = 0;

						// Draw the map image.
						gfx.DrawImage( MapImage, leftPos + DX, topPos - DY, mapwidth, maptarget_height );

						// The drawBorder field controls whether the map gets a light-grey rounded
						// frame of the same rectangle, with 8-point corners.
						if( drawBorder )
						{
							XSize SitePlanRoundSize = new XSize( 8, 8 );
							XRect MapImageRect = new XRect( leftPos, topPos, mapwidth, maptarget_height );
							XPen SitePlanPen = new XPen(XLTGray, 1.0);
							// draw the new Rect
							gfx.DrawRoundedRectangle( SitePlanPen, MapImageRect, SitePlanRoundSize );
						}
					}
				}
				catch( Exception ex )
				{
					// Any failure while converting or drawing the map is only written to the
					// console; the page is still finished, just without the map.
					Console.WriteLine( ex.Message );
				}
			}
			else if( FootingPlan )
			{
				try
				{
					if( siteplaninfo.SitePlanFootingImage != null )
					{
						System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap( siteplaninfo.SitePlanFootingImage.PixelWidth, siteplaninfo.SitePlanFootingImage.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb );
						System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits( new System.Drawing.Rectangle( System.Drawing.Point.Empty, bitmap.Size ), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat );
						siteplaninfo.SitePlanFootingImage.CopyPixels( Int32Rect.Empty, bmpData.Scan0, bmpData.Stride * bmpData.Height, bmpData.Stride );
						bitmap.UnlockBits( bmpData );

						int leftPos = Convert.ToInt32( 15 + left_border );
						int topPos = Convert.ToInt32( 46 + 47 + bottom_border );
						// The footing image is drawn 95 points wider than the site image
						// (PosterSizeWidth+80 versus PosterSizeWidth-15), and CalcHeight derives
						// its height from that wider target.
						int mapwidth = PosterSizeWidth + 80;
						(int maptarget_height, double ratio) = CalcHeight( mapwidth, bitmap.Height, bitmap.Width);
											
						XImage MapImage = FromGdiPlusImage( bitmap );

						//Correct positioning DX and DY
						double DX = 0;
						// As in the site-plan branch, zero offsets leave the footing image at (25,
						// 103).
						double DY = 0;

						// Draw the map image.
						gfx.DrawImage( MapImage, leftPos + DX, topPos - DY, mapwidth, maptarget_height );

						// The frame uses the same wider width and height as the footing image.
						if( drawBorder )
						{
							XSize SitePlanRoundSize = new XSize( 8, 8 );
							XRect MapImageRect = new XRect( leftPos, topPos, mapwidth, maptarget_height );
							XPen SitePlanPen = new XPen(XLTGray, 1.0);
							// draw the new Rect
							gfx.DrawRoundedRectangle( SitePlanPen, MapImageRect, SitePlanRoundSize );
						}
					}
				}
				catch( Exception ex )
				{
					// A failed footing image is likewise only logged, and the rest of the sheet is
					// still drawn.
					Console.WriteLine( ex.Message );
				}
			}

			// General notes appear only on site plans, in a column at x=2475 under the badges.
			if( !FootingPlan )
			{
				XFont general_notes_title = new XFont( PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyleEx.Bold );
				// 270/3 is 90, so the notes title box is 90 wide and 11 high, at y=79.
				XRect general_notes_title_rect = new XRect( 2465 + left_border, 69 + bottom_border, 270 / 3, 22 / 2 );
				gfx.DrawRectangle( new XSolidBrush( XWhite ), general_notes_title_rect );

				tf.Alignment = XParagraphAlignment.Left;
				tf.DrawString( "GENERAL NOTES", general_notes_title, new XSolidBrush( XRed ), general_notes_title_rect, XStringFormats.TopLeft );

				XFont general_notes_items = new XFont( PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular );
				// The notes body is 94 points wide and 405 high from y=93; XTextFormatter wraps
				// GeneralNotes inside this box.
				XRect general_notes_items_rect = new XRect( 2465 + left_border, 83 + bottom_border, 94 / 1, 810 / 2 );
				gfx.DrawRectangle( new XSolidBrush( XWhite ), general_notes_items_rect );

				tf.Alignment = XParagraphAlignment.Left;
				tf.DrawString( GeneralNotes, general_notes_items, new XSolidBrush( XRed ), general_notes_items_rect, XStringFormats.TopLeft );
			}

			// The footer rows use ADABoxBottom as their base: the project-number row at y=1677 and
			// the date row 11 points lower at y=1688. Labels sit at x=27 and values at x=105.
			XRect dateheader_rect = new XRect( 35 / 2 + left_border, ADABoxBottom + 10 + bottom_border, 160 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), dateheader_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "PROJECT #", _BoldFont_Arial9, new XSolidBrush( XBlack ), dateheader_rect, XStringFormats.TopLeft );
			XRect datevalue_rect = new XRect( 190 / 2 + left_border, ADABoxBottom + 10 + bottom_border, 160 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), datevalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( projectNumber, _RegularFont_Arial9, new XSolidBrush( XBlack ), datevalue_rect, XStringFormats.TopLeft );

			XRect datenextsubheader_rect = new XRect( 35 / 2 + left_border, ADABoxBottom + 21 + bottom_border, 160 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), datenextsubheader_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "DATE", _BoldFont_Arial9, new XSolidBrush( XBlack ), datenextsubheader_rect, XStringFormats.TopLeft );
			XRect datenextsubvalue_rect = new XRect( 190 / 2 + left_border, ADABoxBottom + 21 + bottom_border, 160 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), datenextsubvalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			// ToShortDateString formats the passed-in server time with the current culture's short
			// date pattern.
			tf.DrawString( ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush( XBlack ), datenextsubvalue_rect, XStringFormats.TopLeft );

			XFont dealer_name_title = new XFont( PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold );
			// The dealer name starts at x=297 (575/2 is 287, plus the border) in 13-point bold,
			// with a box 280 wide by 18 high.
			XRect dealer_name_title_rect = new XRect( 575 / 2 + left_border, ADABoxBottom + 3 + bottom_border, 560 / 2, 36 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XWhite ), dealer_name_title_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( companyName, dealer_name_title, new XSolidBrush( XRed ), dealer_name_title_rect, XStringFormats.TopLeft );

			XRect minusevalue_rect = new XRect( 575 / 2 + left_border, ADABoxBottom + 21 + bottom_border, 160 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), minusevalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( "MIN. USE ZONE", _BoldFont_Arial9, new XSolidBrush( XBlack ), minusevalue_rect, XStringFormats.TopLeft );

			// The site dimensions from CalculateDrawingData go beside the MIN. USE ZONE label, at
			// x=377 on the date row.
			XRect tolleranevalue_rect = new XRect( 735 / 2 + left_border, ADABoxBottom + 21 + bottom_border, 340 / 2, 22 / 2 );
			gfx.DrawRectangle( new XSolidBrush( XTransparent ), tolleranevalue_rect );
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString( siteDimensions, _RegularFont_Arial9, new XSolidBrush( XBlack ), tolleranevalue_rect, XStringFormats.TopLeft );

			// The logo file is loaded from the path built at the start of the method.
			XImage logoImage = XImage.FromFile( _LogoPath );
			// The logo's top-left is (2435, 1659): the ADA x offset plus 260 plus the border, and
			// 8 points above the footer base. Its size comes from the shared logo width and
			// height.
			gfx.DrawImage( logoImage, ( ADABoxTop + 220 + left_border ) + 40, ( ADABoxBottom - 8 + bottom_border ), _LogoWidth, _LogoHeight );

			return page;

		} // End of the CreateSitePlan36x24 function.

	}
}
