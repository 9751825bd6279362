namespace PlayDesigner.UI {
    public partial class ElevationTab : System.Windows.Controls.TabItem, System.Windows.Markup.IComponentConnector {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.KeyDown += new System.Windows.Input.KeyEventHandler(this.TabItem_KeyDown);

            #line default
            #line hidden

            this.KeyUp += new System.Windows.Input.KeyEventHandler(this.TabItem_KeyUp);

            #line default
            #line hidden
            return;
            case 2:
            this.TabControlContent = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 3:
            this.TopbarStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 4:
            this.DesignTabCb = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 5:
            this.PaperSizeStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 6:
            this.PaperSizeCb = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 7:
            this.ElevationCountStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 8:
            this.ElevationsCb = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 9:
            this.ElevationViewsCb = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 10:
            this.RefreshElevBtn = ((System.Windows.Controls.Button)(target));
            
            #line 478 "..\..\..\UI\ElevationTab.xaml"
            this.RefreshElevBtn.Click += new System.Windows.RoutedEventHandler(this.PreviewAllBtn_Click);
            
            #line default
            #line hidden
            return;
            case 11:
            this.AutoDimensionBtn = ((System.Windows.Controls.Button)(target));
            
            #line 483 "..\..\..\UI\ElevationTab.xaml"
            this.AutoDimensionBtn.Click += new System.Windows.RoutedEventHandler(this.AutoDimensionBtn_Click);
            
            #line default
            #line hidden
            return;
            case 12:
            this.LoadDimsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 488 "..\..\..\UI\ElevationTab.xaml"
            this.LoadDimsBtn.Click += new System.Windows.RoutedEventHandler(this.LoadDimsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 13:
            this.DeleteDimensionsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 489 "..\..\..\UI\ElevationTab.xaml"
            this.DeleteDimensionsBtn.Click += new System.Windows.RoutedEventHandler(this.DeleteDimensionsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 14:
            this.ToggleGroundBtn = ((System.Windows.Controls.Button)(target));
            
            #line 490 "..\..\..\UI\ElevationTab.xaml"
            this.ToggleGroundBtn.Click += new System.Windows.RoutedEventHandler(this.ToggleGroundBtn_Click);
            
            #line default
            #line hidden
            return;
            case 15:
            this.AddTextBtn = ((System.Windows.Controls.Button)(target));
            
            #line 491 "..\..\..\UI\ElevationTab.xaml"
            this.AddTextBtn.Click += new System.Windows.RoutedEventHandler(this.AddTextBtn_Click);
            
            #line default
            #line hidden
            return;
            case 16:
            this.ElevationPreviewStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 17:
            this.MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 18:
            this.MainGridCol1 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 19:
            this.ElevationsSidebar = ((System.Windows.Controls.Grid)(target));
            return;
            case 20:
            this.PreviewAllImagesStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 21:
            this.PreviewAllViewsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 613 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewAllViewsBtn.Click += new System.Windows.RoutedEventHandler(this.PreviewAllBtn_Click);
            
            #line default
            #line hidden
            return;
            case 22:
            this.QuadButtonStacks = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 23:
            this.QuadButtonStack1 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 24:
            this.PreviewFrontViewBtn = ((System.Windows.Controls.Button)(target));
            
            #line 619 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewFrontViewBtn.Click += new System.Windows.RoutedEventHandler(this.PreviewBtn_Click);
            
            #line default
            #line hidden
            return;
            case 25:
            this.PreviewBackViewBtn = ((System.Windows.Controls.Button)(target));
            
            #line 628 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewBackViewBtn.Click += new System.Windows.RoutedEventHandler(this.PreviewBtn_Click);
            
            #line default
            #line hidden
            return;
            case 26:
            this.QuadsButtonStack2 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 27:
            this.PreviewLeftViewBtn = ((System.Windows.Controls.Button)(target));
            
            #line 635 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewLeftViewBtn.Click += new System.Windows.RoutedEventHandler(this.PreviewBtn_Click);
            
            #line default
            #line hidden
            return;
            case 28:
            this.PreviewRightViewBtn = ((System.Windows.Controls.Button)(target));
            
            #line 645 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewRightViewBtn.Click += new System.Windows.RoutedEventHandler(this.PreviewBtn_Click);
            
            #line default
            #line hidden
            return;
            case 29:
            this.DualVButtonStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 30:
            this.PreviewLeftViewBtn2 = ((System.Windows.Controls.Button)(target));
            
            #line 654 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewLeftViewBtn2.Click += new System.Windows.RoutedEventHandler(this.PreviewBtn_Click);
            
            #line default
            #line hidden
            return;
            case 31:
            this.PreviewRightViewBtn2 = ((System.Windows.Controls.Button)(target));
            
            #line 663 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewRightViewBtn2.Click += new System.Windows.RoutedEventHandler(this.PreviewBtn_Click);
            
            #line default
            #line hidden
            return;
            case 32:
            this.DualHButtonStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 33:
            this.PreviewDualTopViewBtn = ((System.Windows.Controls.Button)(target));
            
            #line 672 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewDualTopViewBtn.Click += new System.Windows.RoutedEventHandler(this.PreviewBtn_Click);
            
            #line default
            #line hidden
            return;
            case 34:
            this.PreviewDualBottomViewBtn = ((System.Windows.Controls.Button)(target));
            
            #line 682 "..\..\..\UI\ElevationTab.xaml"
            this.PreviewDualBottomViewBtn.Click += new System.Windows.RoutedEventHandler(this.PreviewBtn_Click);
            
            #line default
            #line hidden
            return;
            case 35:
            this.ScaleStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 36:
            this.SingleImageActualSizeStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 37:
            this.ImageScaleLbl = ((System.Windows.Controls.Label)(target));
            return;
            case 38:
            this.SingleImageActualWidthTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 39:
            this.SingleImageActualHeightTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 40:
            this.ScaleButtonStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 41:
            this.IncreaseScaleBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 699 "..\..\..\UI\ElevationTab.xaml"
            this.IncreaseScaleBtn.Click += new System.Windows.RoutedEventHandler(this.ScaleBtn_Click);
            
            #line default
            #line hidden
            return;
            case 42:
            this.DecreaseScaleBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 704 "..\..\..\UI\ElevationTab.xaml"
            this.DecreaseScaleBtn.Click += new System.Windows.RoutedEventHandler(this.ScaleBtn_Click);
            
            #line default
            #line hidden
            return;
            case 43:
            this.ResetScaleBtn = ((System.Windows.Controls.Button)(target));
            
            #line 709 "..\..\..\UI\ElevationTab.xaml"
            this.ResetScaleBtn.Click += new System.Windows.RoutedEventHandler(this.ScaleResetBtn_Click);
            
            #line default
            #line hidden
            return;
            case 44:
            this.SingleImageSizeStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 45:
            this.SingleImageWidthTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 46:
            this.SingleImageHeightTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 47:
            this.DimFontStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 48:
            this.DimFontSizeTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 49:
            this.IncreaseDimScaleBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 730 "..\..\..\UI\ElevationTab.xaml"
            this.IncreaseDimScaleBtn.Click += new System.Windows.RoutedEventHandler(this.DimScaleBtn_Click);
            
            #line default
            #line hidden
            return;
            case 50:
            this.DecreaseDimScaleBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 734 "..\..\..\UI\ElevationTab.xaml"
            this.DecreaseDimScaleBtn.Click += new System.Windows.RoutedEventHandler(this.DimScaleBtn_Click);
            
            #line default
            #line hidden
            return;
            case 51:
            this.ResetDimScaleBtn = ((System.Windows.Controls.Button)(target));
            
            #line 738 "..\..\..\UI\ElevationTab.xaml"
            this.ResetDimScaleBtn.Click += new System.Windows.RoutedEventHandler(this.ResetDimScaleBtn_Click);
            
            #line default
            #line hidden
            return;
            case 52:
            this.TextFontSizeStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 53:
            this.TxtFontSizeTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 54:
            this.IncreaseTxtScaleBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 747 "..\..\..\UI\ElevationTab.xaml"
            this.IncreaseTxtScaleBtn.Click += new System.Windows.RoutedEventHandler(this.TxtScaleBtn_Click);
            
            #line default
            #line hidden
            return;
            case 55:
            this.DecreaseTxtScaleBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 751 "..\..\..\UI\ElevationTab.xaml"
            this.DecreaseTxtScaleBtn.Click += new System.Windows.RoutedEventHandler(this.TxtScaleBtn_Click);
            
            #line default
            #line hidden
            return;
            case 56:
            this.ResetTxtScaleBtn = ((System.Windows.Controls.Button)(target));
            
            #line 755 "..\..\..\UI\ElevationTab.xaml"
            this.ResetTxtScaleBtn.Click += new System.Windows.RoutedEventHandler(this.ResetTxtScaleBtn_Click);
            
            #line default
            #line hidden
            return;
            case 57:
            this.MovementAmountStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 58:
            this.MovementIncTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 59:
            this.MarginOffsetsStack1 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 60:
            this.MarginOffset_Left = ((System.Windows.Controls.TextBox)(target));
            return;
            case 61:
            this.IncreaseLeftMarginBtn = ((System.Windows.Controls.Button)(target));
            
            #line 777 "..\..\..\UI\ElevationTab.xaml"
            this.IncreaseLeftMarginBtn.Click += new System.Windows.RoutedEventHandler(this.ModifyMarginBtn_Click);
            
            #line default
            #line hidden
            return;
            case 62:
            this.DecreaseLeftMarginBtn = ((System.Windows.Controls.Button)(target));
            
            #line 783 "..\..\..\UI\ElevationTab.xaml"
            this.DecreaseLeftMarginBtn.Click += new System.Windows.RoutedEventHandler(this.ModifyMarginBtn_Click);
            
            #line default
            #line hidden
            return;
            case 63:
            this.MarginOffset_Top = ((System.Windows.Controls.TextBox)(target));
            return;
            case 64:
            this.IncreaseTopMarginBtn = ((System.Windows.Controls.Button)(target));
            
            #line 789 "..\..\..\UI\ElevationTab.xaml"
            this.IncreaseTopMarginBtn.Click += new System.Windows.RoutedEventHandler(this.ModifyMarginBtn_Click);
            
            #line default
            #line hidden
            return;
            case 65:
            this.DecreaseTopMarginBtn = ((System.Windows.Controls.Button)(target));
            
            #line 795 "..\..\..\UI\ElevationTab.xaml"
            this.DecreaseTopMarginBtn.Click += new System.Windows.RoutedEventHandler(this.ModifyMarginBtn_Click);
            
            #line default
            #line hidden
            return;
            case 66:
            this.ApplyOffsetBtn = ((System.Windows.Controls.Button)(target));
            
            #line 800 "..\..\..\UI\ElevationTab.xaml"
            this.ApplyOffsetBtn.Click += new System.Windows.RoutedEventHandler(this.ApplyOffsetBtn_Click);
            
            #line default
            #line hidden
            return;
            case 67:
            this.DimensionsListStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 68:
            this.Dim1Stack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 69:
            this.Dim1LeftBtn1 = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            return;
            case 70:
            this.Dim1RightBtn1 = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            return;
            case 71:
            this.Dim1LeftBtn2 = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            return;
            case 72:
            this.Dim1RightBtn2 = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            return;
            case 73:
            this.Dim1LeaderLeftBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            return;
            case 74:
            this.Dim1LeaderRightBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            return;
            case 75:
            this.Dim1LeaderUpBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            return;
            case 76:
            this.Dim1LeaderDownBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            return;
            case 77:
            this.Dim1DataBtn = ((System.Windows.Controls.Button)(target));
            return;
            case 78:
            this.DeleteDimBtn = ((System.Windows.Controls.Button)(target));
            return;
            case 79:
            this.DimListView = ((System.Windows.Controls.ListView)(target));
            return;
            case 80:
            this.DimListFilterButtons = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 81:
            this.ShowHorizontalTopDimsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 925 "..\..\..\UI\ElevationTab.xaml"
            this.ShowHorizontalTopDimsBtn.Click += new System.Windows.RoutedEventHandler(this.FilterDimsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 82:
            this.ShowHorizontalBottomDimsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 930 "..\..\..\UI\ElevationTab.xaml"
            this.ShowHorizontalBottomDimsBtn.Click += new System.Windows.RoutedEventHandler(this.FilterDimsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 83:
            this.ShowVerticalTopDimsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 935 "..\..\..\UI\ElevationTab.xaml"
            this.ShowVerticalTopDimsBtn.Click += new System.Windows.RoutedEventHandler(this.FilterDimsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 84:
            this.ShowVerticalBottomDimsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 940 "..\..\..\UI\ElevationTab.xaml"
            this.ShowVerticalBottomDimsBtn.Click += new System.Windows.RoutedEventHandler(this.FilterDimsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 85:
            this.ShowAllDimsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 945 "..\..\..\UI\ElevationTab.xaml"
            this.ShowAllDimsBtn.Click += new System.Windows.RoutedEventHandler(this.FilterDimsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 86:
            this.AddDimButtonsRow1 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 87:
            this.AddDimensionBtn2 = ((System.Windows.Controls.Button)(target));
            
            #line 952 "..\..\..\UI\ElevationTab.xaml"
            this.AddDimensionBtn2.Click += new System.Windows.RoutedEventHandler(this.AddDimensionBtn_Click);
            
            #line default
            #line hidden
            return;
            case 88:
            this.AddDimButtonsRow2 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 89:
            this.AddDimensionBtn3 = ((System.Windows.Controls.Button)(target));
            
            #line 956 "..\..\..\UI\ElevationTab.xaml"
            this.AddDimensionBtn3.Click += new System.Windows.RoutedEventHandler(this.AddDimensionBtn_Click);
            
            #line default
            #line hidden
            return;
            case 90:
            this.UnitsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 957 "..\..\..\UI\ElevationTab.xaml"
            this.UnitsBtn.Click += new System.Windows.RoutedEventHandler(this.UnitsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 91:
            this.AddDimensionBtn4 = ((System.Windows.Controls.Button)(target));
            
            #line 958 "..\..\..\UI\ElevationTab.xaml"
            this.AddDimensionBtn4.Click += new System.Windows.RoutedEventHandler(this.AddDimensionBtn_Click);
            
            #line default
            #line hidden
            return;
            case 92:
            this.AddDimButtonsRow3 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 93:
            this.AddDimensionBtn1 = ((System.Windows.Controls.Button)(target));
            
            #line 962 "..\..\..\UI\ElevationTab.xaml"
            this.AddDimensionBtn1.Click += new System.Windows.RoutedEventHandler(this.AddDimensionBtn_Click);
            
            #line default
            #line hidden
            return;
            case 94:
            this.PixelScaleTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 95:
            this.TopCropOffsetTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 96:
            this.BottomCropOffsetTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 97:
            this.LeftCropOffsetTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 98:
            this.RightCropOffsetTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 99:
            this.WhiteBackgroundGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 100:
            this.SingleImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 101:
            this.SingleImageBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 102:
            this.SingleImage = ((System.Windows.Controls.Image)(target));
            return;
            case 103:
            this.TempSingleImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 104:
            this.QuadImageBorders = ((System.Windows.Controls.Grid)(target));
            return;
            case 105:
            this.QuadCol0 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 106:
            this.QuadCol1 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 107:
            this.QuadCol2 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 108:
            this.QuadRow0 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 109:
            this.QuadRow1 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 110:
            this.QuadRow2 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 111:
            this.FrontImageBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 112:
            this.FrontImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 113:
            this.FrontImage = ((System.Windows.Controls.Image)(target));
            return;
            case 114:
            this.TempFrontImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 115:
            this.BackImageBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 116:
            this.BackImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 117:
            this.BackImage = ((System.Windows.Controls.Image)(target));
            return;
            case 118:
            this.TempBackImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 119:
            this.LeftImageBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 120:
            this.LeftImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 121:
            this.LeftImage = ((System.Windows.Controls.Image)(target));
            return;
            case 122:
            this.TempLeftImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 123:
            this.RightImageBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 124:
            this.RightImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 125:
            this.RightImage = ((System.Windows.Controls.Image)(target));
            return;
            case 126:
            this.TempRightImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 127:
            this.DualImageBordersV = ((System.Windows.Controls.Grid)(target));
            return;
            case 128:
            this.DIBV_Col0 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 129:
            this.DIBV_Col1 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 130:
            this.DIBV_Col2 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 131:
            this.DIBV_Row0 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 132:
            this.DIBV_ImageBorderLeft = ((System.Windows.Controls.Border)(target));
            return;
            case 133:
            this.DIBV_LeftImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 134:
            this.DIBV_LeftImage = ((System.Windows.Controls.Image)(target));
            return;
            case 135:
            this.DIBV_TempLeftImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 136:
            this.DIBV_ImageBorderRight = ((System.Windows.Controls.Border)(target));
            return;
            case 137:
            this.DIBV_RightImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 138:
            this.DIBV_RightImage = ((System.Windows.Controls.Image)(target));
            return;
            case 139:
            this.DIBV_TempRightImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 140:
            this.DualImageBordersH = ((System.Windows.Controls.Grid)(target));
            return;
            case 141:
            this.DIBH_Col0 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 142:
            this.DIBH_Row0 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 143:
            this.DIBH_Row1 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 144:
            this.DIBH_Row2 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 145:
            this.DIBH_ImageBorderTop = ((System.Windows.Controls.Border)(target));
            return;
            case 146:
            this.DIBH_TopImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 147:
            this.DIBH_TopImage = ((System.Windows.Controls.Image)(target));
            return;
            case 148:
            this.DIBH_TempTopImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 149:
            this.DIBH_ImageBorderBottom = ((System.Windows.Controls.Border)(target));
            return;
            case 150:
            this.DIBH_BottomImageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 151:
            this.DIBH_BottomImage = ((System.Windows.Controls.Image)(target));
            return;
            case 152:
            this.DIBH_TempBottomImageName = ((System.Windows.Controls.Label)(target));
            return;
            case 153:
            this.WaitBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 154:
            this.WaitTb = ((System.Windows.Controls.TextBox)(target));
            return;
            }
            this._contentLoaded = true;
        }

        private enum DimType {
            Vertical,
            Horizontal,
        }
    }
}
