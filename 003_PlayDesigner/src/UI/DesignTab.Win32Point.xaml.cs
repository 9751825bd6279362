/*
 * Declares, inside the partial DesignTab tab class, a nested internal struct holding an X and a Y
 * coordinate as 32-bit signed integers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Management;

using StringHelper;
using System.Windows.Ink;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using Microsoft.Win32;


namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        internal struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };
    }
}
