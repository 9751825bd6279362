/*
 * Extends DesignTabDataSummary with a settable DesignTab reference and a ViewInformation list that
 * is created once and never replaced, so callers fill it in place.
 */
using System.Collections.Generic;

using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesignerData;

namespace PlayDesigner.Data_Structures
{
  internal class DesignTabDataSummaryExt : DesignTabDataSummary
  {
    public DesignTab DesignTab { get; set; }
    public List<ViewInformation> ViewList { get { return this._viewList; } }

    private List<ViewInformation> _viewList = new List<ViewInformation>();
  }
}
