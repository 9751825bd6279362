/*
 * Holds the shared static state for the PDF page builders: colours, fonts, logo settings and paper
 * dimensions in points, plus a native GDI handle release. Every field is static, so all pages and
 * documents share one copy. Create4Elevation11x85 overwrites _LogoPath on each call and draws its
 * logo at _LogoWidth by _LogoHeight.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using PlayDesigner.Data_Structures;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PlayDesigner.Utilities
{
public partial class PDFFunctions
	{
	private static bool drawBorder = false;
	/// <summary>
	/// Alpha 0 makes any fill with this colour invisible. The page builders paint caption and
	/// footer rectangles with it, so only the text drawn over them shows.
	/// </summary>
	private static readonly XColor XTransparent	= new XColor{A=0, R=255, G=255, B=255};
	private static readonly XColor XWhite		= new XColor{A=255, R=255, G=255, B=255};
	private static readonly XColor XBlack		= new XColor{A=255, R=0, G=0, B=0};
	private static readonly XColor XRed			= new XColor{A=255, R=255, G=0, B=0};
	private static readonly XColor XBlue		= new XColor{A=255, R=0, G=60, B=255};
	private static readonly XColor XTeal		= new XColor{A=255, R=0, G=128, B=128};
	private static readonly XColor XLTGray		= new XColor{A=255, R=180, G=180, B=180};

	/// <summary>
	/// These fonts are built once, when the type is first used. The family comes from
	/// DefaultOutputFont, whatever the field names say, so a later change to that setting does not
	/// reach these fonts.
	/// </summary>
	private static XFont _BoldFont_Arial6	= new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 6, XFontStyleEx.Bold);
	private static XFont _BoldFont_Arial9	= new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 9, XFontStyleEx.Bold);
	private static XFont _BoldFont_Arial10	= new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 10, XFontStyleEx.Bold);
	private static XFont _BoldFont_Arial11	= new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Bold);
	private static XFont _BoldFont_Arial12	= new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Bold);
	private static XFont _BoldFont_Arial13	= new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold);
	private static XFont _BoldFont_Arial14	= new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
	private static XFont _RegularFont_Arial6 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 6, XFontStyleEx.Regular);
	private static XFont _RegularFont_Arial9 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 9, XFontStyleEx.Regular);
	private static XFont _RegularFont_Arial10 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 10, XFontStyleEx.Regular);
	private static XFont _RegularFont_Arial11 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
	private static XFont _RegularFont_Arial12 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
	private static XFont _RegularFont_Arial13 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Regular);
	private static XFont _RegularFont_Arial14 = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Regular);

	private static string _LogoPath = String.Empty;
	private static string _ImagePath = String.Empty;
	private static PlayDesignerData.GlobalPlayDesignerConfigSettings _Global = new PlayDesignerData.GlobalPlayDesignerConfigSettings();
	/// <summary>
	/// Create4Elevation11x85 uses LogoFilename_Quavivan for one user class and this file for every
	/// other. The name is appended to SupportPath plus an Images subfolder.
	/// </summary>
	private static string LogoFilename_Reps = "QuavivanLogo240x76BW.png";
	private static string LogoFilename_Quavivan = "QuavivanLogo240x76CLR.png";
	/// <summary>
	/// The logo is drawn at 120x38 points whatever the image file's own size is.
	/// </summary>
	private static int _LogoWidth = 120;
	private static int _LogoHeight = 38;
	/// <summary>
	/// These values are points at 72 per inch, with the width first, so letter is 792x612 (11x8.5
	/// in landscape). Legal is 1008x612 (14x8.5), ledger 1224x792 (17x11) and poster 2592x1728
	/// (36x24).
	/// </summary>
	private static int LetterPaperSizeWidth = 792;
	private static int LetterPaperSizeHeight = 612;
	private static int LetterSizeWidth = 665;
	private static int LetterSizeHeight = 454;
	private static int LegalPaperSizeWidth = 1008;
	private static int LegalPaperSizeHeight = 612;
	private static int LegalSizeWidth = 865;
	private static int LegalSizeHeight = 454;
	private static int LedgerPaperSizeWidth = 1224;
	private static int LedgerPaperSizeHeight = 792;
	private static int LedgerSizeWidth = 1090;
	private static int LedgerSizeHeight = 654;
	private static int PosterPaperSizeWidth = 2592;
	private static int PosterPaperSizeHeight = 1728;
	private static int PosterSizeWidth = 2450;
	private static int PosterSizeHeight = 1508;

	/// <summary>
	/// This releases a GDI object handle and returns false if the release fails. Each handle must
	/// be released exactly once.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("gdi32.dll")]
	private static extern bool DeleteObject(IntPtr hObject);
	}
}
