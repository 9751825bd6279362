/*
 * Holds one shared, observable list of integer layer numbers and tracks which layer is current,
 * raising change notifications so bound views update. Callers reach it through Instance, and the
 * list stays empty until Initialize resets it to the single layer 0. AddLayer and SetLayers grow
 * the list, SetCurrentLayer only moves to a layer already in it, and setting CurrentLayer keeps
 * CurrentLayerText in step.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PlayDesigner.Data_Structures
{
    public class LayerManager : INotifyPropertyChanged
    {
        private LayerManager()
        {
            Layers = new ObservableCollection<int>();
        }

        public static LayerManager Instance
        {
            get
            {
                return _Instance;
            }
        }

        public ObservableCollection<int> Layers
        {
            get;
            private set;
        }

        private int _currentLayer;

        public int CurrentLayer
        {
            get
            {
                return _currentLayer;
            }
            set
            {
                _currentLayer = value;
                // The text field is written directly, not through CurrentLayerText, and both
                // property names are then announced so bindings on either one refresh.
                _currentLayerText = _currentLayer.ToString();
                NotifyPropertyChanged("CurrentLayer");
                NotifyPropertyChanged("CurrentLayerText");
            }
        }

        private string _currentLayerText = "0";

        /// <summary>
        /// Assigning this only replaces the stored text; it neither changes CurrentLayer nor raises
        /// a notification.
        /// </summary>
        public string CurrentLayerText
        {
            get
            {
                return _currentLayerText;
            }
            set
            {
                _currentLayerText = value;
            }
        }

        public void Initialize()
        {
            Layers.Clear();
            Layers.Add(0);
            CurrentLayer = 0;
        }
        public void AddLayer(int layerName)
        {
            // Duplicate layer numbers are rejected with ArgumentException, so each number appears
            // at most once through this method.
            if(Layers.Contains(layerName))
            {
                throw new System.ArgumentException(layerName.ToString() + " already exists.");
            }
            Layers.Add(layerName);
        }

        public void SetCurrentLayer(int layerName)
        {
            if (!Layers.Contains(layerName))
            {
                throw new System.ArgumentException(layerName.ToString() + " does not exist.");
            }
            CurrentLayer = layerName;

        }

        public void SetLayers(int layerName)
        {
            // Appends the next consecutive number until the last index reaches layerName: from
            // {0}, SetLayers(3) adds 1, 2 and 3, then stops when Count - 1 equals 3. A value that
            // is already covered, or negative, adds nothing.
            while (Layers.Count - 1 < layerName)
            {
                Layers.Add(Layers.Count);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private static readonly LayerManager _Instance = new LayerManager();
    }
}
