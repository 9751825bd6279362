/*
 * Builds one legal-sized PDF page showing a 3D site plan image with a title block, an ADA
 * accessibility count table, system type and age range badges, a general notes column, a project
 * footer and a logo. The method first calls CalculateDrawingData to turn the shared project state
 * and the passed ADA counts into display strings and flags. It then adds a page to the caller's
 * document and draws every element at fixed coordinates with one XGraphics and one XTextFormatter.
 * It writes the static fields _MainWindow and _LogoPath, so they hold the values from the most
 * recent call.
 */
using HtmlAgilityPack;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using Color = System.Drawing.Color;

namespace PlayDesigner.Utilities
{
	public partial class PDFFunctions
	{
		/// <summary>
		/// Adds a new page to document and returns it. DrawingName feeds the subtitle, siteplaninfo
		/// supplies the optional 3D image, SP_ADA_Counts goes through CalculateDrawingData, mw
		/// supplies the support folder for the logo, and ServerTime supplies the printed date.
		/// </summary>
		public static PdfPage CreateSitePlan3D14x85(string DrawingName, PlayDesigner.Data_Structures.TopViewSiteInformation siteplaninfo, ADACountsType SP_ADA_Counts, MainWindow mw, DateTime ServerTime, PdfSharp.Pdf.PdfDocument document)
		{
			_MainWindow = mw;

			// The logo choice depends on the current user class, compared after upper-casing it.
			// One class gets its own logo, and every other class, including an empty one, gets the
			// rep logo.
			string LogoFilename = PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;

			// SupportPath is joined to the relative images folder by plain concatenation, so it
			// must already end with a path separator for the logo file to be found.
			_LogoPath = mw.SupportPath + string.Format(@"Images\{0}", LogoFilename);

			string systemType = string.Empty;
			string ageGroups = "[Mixed]";
			// The project number prints in the footer and the project name prints as the page
			// title. Both come from the shared project singleton, not from the arguments.
			string projectName = PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNumber;
			string projectDescription = PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectName;
			string manufacturingCompany = PlayDesigner.Data_Structures.DealerInformation.Instance.CompanyName;
			// One exact company name is printed in the footer under a different manufacturer name.
			// Any other name, including a slightly different spelling, is printed as is.
			if (manufacturingCompany == "Belrerio Craft, Inc.") manufacturingCompany = "Quavivan Systems";

			// Project Report Information

			string siteDimensions = string.Empty;

			// ADA Accessibility Guideline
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

			// Create List of Systems Represented in file -- Update string	
			var drawingdata = CalculateDrawingData(systemType, ageGroups, GeneralNotes, siteDimensions,
				ContainsSF, ContainsNonSF, NoSystemTypeOrAgeRange, SystemTypeList, SP_ADA_Counts, EC, AC, Req_AC, RC, Req_RC, GC, Req_GC, GT, Req_GT);
			// Every value the page draws from the calculation is copied back from the returned
			// object. The locals passed in above only seed the call, so an initial value such as
			// the mixed age label appears only if CalculateDrawingData returns it.
			systemType = drawingdata.SystemType;
			ageGroups = drawingdata.ageGroups;
			GeneralNotes = drawingdata.GeneralNotes;
			siteDimensions = drawingdata.SiteDimensions;
			EC = drawingdata.EC;
			AC = drawingdata.AC;
			Req_AC = drawingdata.Req_AC;
			RC = drawingdata.RC;
			Req_RC = drawingdata.Req_RC;
			GC = drawingdata.GC;
			Req_GC = drawingdata.Req_GC;
			GT = drawingdata.GT;
			Req_GT = drawingdata.Req_GT;
			ContainsSF = drawingdata.ContainsSF;
			ContainsNonSF = drawingdata.ContainsNonSF;
			NoSystemTypeOrAgeRange = drawingdata.NoSystemTypeOrAgeRange;
			SystemTypeList = drawingdata.SystemTypeList;
			// The ADA counts argument is also replaced, although the page prints only the string
			// counts returned alongside it.
			SP_ADA_Counts = drawingdata.SP_ADA_Counts;

			//---------------- CREATE PAGE-----------------------------------------------------

			PdfSharp.Pdf.PdfPage page = document.AddPage();

			// This width and height define the page coordinate space. Every fixed position below,
			// from the 990 by 590 border to the logo at x 870, assumes this size.
			page.Width = LegalPaperSizeWidth;
			page.Height = LegalPaperSizeHeight;
			XGraphics gfx = XGraphics.FromPdfPage(page);

			//---------------- DRAW HEADER INFORMATION BLOCK ---------------------------------	
			XTextFormatter tf = new XTextFormatter(gfx);

			// An alpha of 0 makes this white fill fully transparent, so boxes filled with it leave
			// no visible mark and only their text shows. bColor is opaque black for that text.
			XColor tColor = new XColor();
			tColor.A = 0;
			tColor.R = 255;
			tColor.G = 255;
			tColor.B = 255;

			XColor bColor = new XColor();
			bColor.A = 255;
			bColor.R = 0;
			bColor.G = 0;
			bColor.B = 0;

			//---------------------------------------------------------------------------------------

			double xoffset = 0;
			double yoffset = 0;
			// This offset moves the general notes column up 33 points on the 3D layout, so the
			// heading lands at 102 - 33 = 69 and the body at 116 - 33 = 83.
			double Offset3D = -33d;

			//rectangle around bug

			XPen rp = new XPen(XBlack, 1);

			XSize cornersize = new XSize();
			cornersize.Height = 8;
			cornersize.Width = 8;

			// The outer rounded border starts 10 points in from the page corner and spans 990 by
			// 590 points, with 8-point corners, so it ends at x 1000 and y 600.
			int x = Convert.ToInt32(10 + xoffset);
			int y = Convert.ToInt32(10 + yoffset);
			XRect r2 = new XRect(x, y, 990, 590);

			gfx.DrawRoundedRectangle(rp, r2, cornersize);

			//Print Project Name XRect(point, width, height)

			XRect Box = new XRect(17 + xoffset, 20 + yoffset, 365, 18);
			// A transparent fill leaves no mark, and the formatter then lays out the title within
			// the 365-point box width, wrapping long text onto new lines.
			gfx.DrawRectangle(new XSolidBrush(XTransparent), Box);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString(projectDescription, _BoldFont_Arial14, new XSolidBrush(XBlack), Box, XStringFormats.TopLeft);

			//Print Drawing Name

			XRect Box2 = new XRect(17 + xoffset, 39 + yoffset, 365, 12);
			gfx.DrawRectangle(new XSolidBrush(XTransparent), Box2);
			tf.Alignment = XParagraphAlignment.Left;
			// The drawing name is always followed by a space and 3D, which marks this sheet as the
			// 3D view.
			tf.DrawString(string.Format("{0} 3D", DrawingName), _BoldFont_Arial12, new XSolidBrush(XBlack), Box2, XStringFormats.TopLeft);
			// XRect(point, width, height)
			int xadjusted = 628;

			XRect Box3 = new XRect(xadjusted + xoffset, 21 + yoffset, 275, 11);
			gfx.DrawRectangle(new XSolidBrush(XTransparent), Box3);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE", _BoldFont_Arial9, new XSolidBrush(XBlack), Box3, XStringFormats.TopLeft);

			XPen m_Pen = new XPen(XBlack, 1);
			m_Pen.LineCap = XLineCap.Round;

			// A zero-height rectangle drawn with the round-capped pen shows as a horizontal rule
			// from x 627 to 902 under the table title.
			XRect rect = new XRect(xadjusted - 1 + xoffset, 35 + yoffset, 275, 0);
			gfx.DrawRectangle(m_Pen, new XSolidBrush(XBlack), rect);

			XRect SubBox5 = new XRect(xadjusted + 116 + xoffset, 38 + yoffset, 63, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox5);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("RAMP ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(bColor), SubBox5, XStringFormats.TopLeft);

			XRect SubBox6 = new XRect(xadjusted + 188 + xoffset, 38 + yoffset, 35, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox6);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("GROUND", _RegularFont_Arial6, new XSolidBrush(bColor), SubBox6, XStringFormats.TopLeft);

			XRect SubBox7 = new XRect(xadjusted + 228 + xoffset, 38 + yoffset, 35, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox7);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("TYPES", _RegularFont_Arial6, new XSolidBrush(bColor), SubBox7, XStringFormats.TopLeft);

			XRect SubBox2 = new XRect(xadjusted + 54 + xoffset, 38 + yoffset, 59, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox2);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(bColor), SubBox2, XStringFormats.TopLeft);

			XRect SubBox3 = new XRect(xadjusted - 1 + xoffset, 39 + yoffset, 49, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox3);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("ELEVATED", _RegularFont_Arial6, new XSolidBrush(bColor), SubBox3, XStringFormats.TopLeft);

			XRect SubBox = new XRect(xadjusted - 1 + xoffset, 47 + yoffset, 49, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox);
			tf.Alignment = XParagraphAlignment.Left;
			// Elevated components print as a single count, while the other four columns print a
			// found/required pair.
			tf.DrawString(EC, _RegularFont_Arial6, new XSolidBrush(bColor), SubBox, XStringFormats.TopLeft);

			XRect SubBox7b = new XRect(xadjusted + 54 + xoffset, 47 + yoffset, 59, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox7b);
			tf.Alignment = XParagraphAlignment.Left;
			// For example, an AC of 3 and a Req_AC of 2 print as 3/2, while two empty strings
			// print as a lone slash.
			string str = string.Format(@"{0}/{1}", AC, Req_AC);
			tf.DrawString(str, _RegularFont_Arial6, new XSolidBrush(bColor), SubBox7b, XStringFormats.TopLeft);

			XRect SubBox8 = new XRect(xadjusted + 116 + xoffset, 47 + yoffset, 63, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox8);
			tf.Alignment = XParagraphAlignment.Left;
			string RCstr = string.Format(@"{0}/{1}", RC, Req_RC);
			tf.DrawString(RCstr, _RegularFont_Arial6, new XSolidBrush(bColor), SubBox8, XStringFormats.TopLeft);

			XRect SubBox9 = new XRect(xadjusted + 188 + xoffset, 47 + yoffset, 35, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBox9);
			tf.Alignment = XParagraphAlignment.Left;
			string GCstr = string.Format(@"{0}/{1}", GC, Req_GC);
			tf.DrawString(GCstr, _RegularFont_Arial6, new XSolidBrush(bColor), SubBox9, XStringFormats.TopLeft);

			XRect SubBoxa = new XRect(xadjusted + 228 + xoffset, 47 + yoffset, 35, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), SubBoxa);
			tf.Alignment = XParagraphAlignment.Left;
			string GTstr = string.Format(@"{0}/{1}", GT, Req_GT);
			tf.DrawString(GTstr, _RegularFont_Arial6, new XSolidBrush(bColor), SubBoxa, XStringFormats.TopLeft);

			// The system type badge is drawn at x 908, y 20 only when the no-badge flag is clear
			// and at least one system type was found.
			if (!NoSystemTypeOrAgeRange && SystemTypeList.Count > 0)
			{
				CreateSystemTypeBug((int)(xadjusted + 280 + xoffset), (int)(20 + yoffset), systemType, gfx, tf);
			}

			// The age range badge sits 45 points further right, at x 953. It needs the same flag
			// to be clear and a non-empty age label.
			if (!NoSystemTypeOrAgeRange && ageGroups != string.Empty)
			{
				CreateAgeRangeBug((int)(xadjusted + 325 + xoffset), (int)(20 + yoffset), ageGroups, gfx, tf);
			}

			// Calculate Image Size for siteplanimage

			try
			{
				// Without a 3D image the plan area stays blank, and the rest of the page is still
				// drawn.
				if (siteplaninfo.SitePlanImage3D != null)
				{
					// The WPF image is copied into a GDI+ bitmap because FromGdiPlusImage takes a
					// GDI+ image. Locking the bits exposes the bitmap's pixel buffer, so
					// CopyPixels can write straight into it.
					Bitmap bitmap = new Bitmap(siteplaninfo.SitePlanImage3D.PixelWidth, siteplaninfo.SitePlanImage3D.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
					System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new Rectangle(System.Drawing.Point.Empty, bitmap.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
					// Int32Rect.Empty copies the whole source image. The buffer size, stride times
					// height, matches the locked bitmap one row per stride.
					siteplaninfo.SitePlanImage3D.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
					// The bits are unlocked before the conversion so that GDI+ can use the bitmap
					// again.
					bitmap.UnlockBits(data);

					int width = LegalSizeWidth;
					// The image is drawn at a fixed width. CalcHeight receives that width together
					// with the bitmap's height and width, and only the first item of its result is
					// used as the drawn height.
					var height = CalcHeight(width, bitmap.Height, bitmap.Width);

					int height2 = height.Item1;

					// The image's top-left corner is fixed at 15, 78, just below the title block
					// and ADA table.
					int gfxx = Convert.ToInt32(15 + xoffset);
					int gfxy = Convert.ToInt32(78 + yoffset);

					var ximage = FromGdiPlusImage(bitmap);

					gfx.DrawImage(ximage, gfxx, gfxy, width, height2);

					// The light gray rounded outline around the image is drawn only when the
					// drawBorder setting is on.
					if (drawBorder)
					{
						var cornersize2 = new XSize(8, 8);

						var r3 = new XRect(gfxx, gfxy, width, height2);
						var rp2 = new XPen(XLTGray, 1);
						gfx.DrawRoundedRectangle(rp2, r3, cornersize2);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while converting or drawing the image is written to the console, and
				// the notes, footer and logo are still drawn.
				Console.WriteLine(ex.Message);
			}

			yoffset = 0;

			//-------------------------------------------------------------------------------------------
			//                      General Notes Format Heading
			//-------------------------------------------------------------------------------------------
			XFont font3 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyleEx.Bold);

			// The notes column sits at x 900, inside the right edge of the border at x 1000.
			XRect Box11 = new XRect(900 + xoffset, 102 + yoffset + Offset3D, 90, 11);
			gfx.DrawRectangle(new XSolidBrush(tColor), Box11);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("GENERAL NOTES", font3, new XSolidBrush(bColor), Box11, XStringFormats.TopLeft);

			//-------------------------------------------------------------------------------------------
			//                      General Notes Format Body
			//------------------------------------------------------------------------------------------
			XFont font4 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular);

			// The notes body is laid out within a 94 by 405 box starting at y 83, so its bottom
			// edge is at y 488.
			XRect Box12 = new XRect(900 + xoffset, 116 + yoffset + Offset3D, 94, 405);
			gfx.DrawRectangle(new XSolidBrush(tColor), Box12);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString(GeneralNotes, font4, new XSolidBrush(bColor), Box12, XStringFormats.TopLeft);

			// PROJECT INFORMATION BLOCK

			// PROJECT #
			XRect BoxSubtitle = new XRect(17 + xoffset, 572 + yoffset, 80, 11);
			// Footer labels sit at x 17 and their values at x 95, in two rows at y 572 and y 583.
			gfx.DrawRectangle(new XSolidBrush(XTransparent), BoxSubtitle);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), BoxSubtitle, XStringFormats.TopLeft);

			// PROJECT #-ACTUAL
			XRect BoxSubtitle8 = new XRect(95 + xoffset, 572 + yoffset, 80, 11);
			gfx.DrawRectangle(new XSolidBrush(XTransparent), BoxSubtitle8);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString(projectName, _RegularFont_Arial9, new XSolidBrush(XBlack), BoxSubtitle8, XStringFormats.TopLeft);

			// DATE
			XRect BoxSubtitle2 = new XRect(17 + xoffset, 583 + yoffset, 80, 11);
			gfx.DrawRectangle(new XSolidBrush(XTransparent), BoxSubtitle2);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), BoxSubtitle2, XStringFormats.TopLeft);

			// DATE-ACTUAL
			XRect BoxSubtitle4 = new XRect(95 + xoffset, 583 + yoffset, 80, 11);
			gfx.DrawRectangle(new XSolidBrush(XTransparent), BoxSubtitle4);
			tf.Alignment = XParagraphAlignment.Left;
			// The date uses the current culture's short date format and is taken from the server
			// time passed in, not from the local clock.
			tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), BoxSubtitle4, XStringFormats.TopLeft);

			// MANUFACTURER
			XFont font6 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold);

			// The manufacturer name uses a 13-point bold font at x 387, y 565, one row above the
			// minimum use zone line.
			XRect BoxSubtitle5 = new XRect(387 + xoffset, 565 + yoffset, 280, 18);
			gfx.DrawRectangle(new XSolidBrush(tColor), BoxSubtitle5);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString(manufacturingCompany, font6, new XSolidBrush(bColor), BoxSubtitle5, XStringFormats.TopLeft);

			// SITE DIMENSIONS
			XRect BoxSubtitle3 = new XRect(387 + xoffset, 583 + yoffset, 80, 11);
			gfx.DrawRectangle(new XSolidBrush(XTransparent), BoxSubtitle3);
			tf.Alignment = XParagraphAlignment.Left;
			tf.DrawString("MIN. USE ZONE", _BoldFont_Arial9, new XSolidBrush(XBlack), BoxSubtitle3, XStringFormats.TopLeft);

			//SITE DIMENSIONS-ACTUAL
			XRect BoxSubtitle6 = new XRect(467 + xoffset, 583 + yoffset, 170, 11);
			gfx.DrawRectangle(new XSolidBrush(XTransparent), BoxSubtitle6);
			tf.Alignment = XParagraphAlignment.Left;
			// Site dimensions from CalculateDrawingData print after the MIN. USE ZONE label, at x
			// 467 in a box 170 points wide.
			tf.DrawString(siteDimensions, _RegularFont_Arial9, new XSolidBrush(XBlack), BoxSubtitle6, XStringFormats.TopLeft);

			//-------------------------------------------------------------------------------------------
			//                            Draw Logo
			//-------------------------------------------------------------------------------------------
			// If the logo path does not exist or cannot be read, loading it throws. This happens
			// outside the try block above, so no page is returned in that case.
			var logo = XImage.FromFile(_LogoPath);

			// The logo is placed at x 870, y 555 at the fixed size held in _LogoWidth and
			// _LogoHeight, whatever the pixel size of the file.
			gfx.DrawImage(logo, 830 + xoffset + 40, 555 + yoffset, _LogoWidth, _LogoHeight);

			// The page is already part of document, because AddPage attached it before any drawing
			// began.
			return page;
		}
	}
}
