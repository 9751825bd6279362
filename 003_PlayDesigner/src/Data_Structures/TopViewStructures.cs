/*
 * Two process-wide registries, one for top view structure outputs and one for footing outputs.
 * Each is a single instance created when its type is first used and reached through Instance. Each
 * holds a list of TopViewStructureInformation and can clear the element collections kept on the
 * design tabs those entries point to.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Singleton that holds the top view structure information.
    /// </summary>
    public class TopViewStructures
    {
        public List<TopViewStructureInformation> StructureInformation
        {
            get { return _structureInformation; }
            set { _structureInformation = value; }
        }


        private List<TopViewStructureInformation> _structureInformation = new List<TopViewStructureInformation>();

        private static readonly
            TopViewStructures _Instance = new TopViewStructures();

        private TopViewStructures()
        {
        }

        public static TopViewStructures Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Clears only the design tabs' element collections and leaves this list intact. Every
        /// entry must have an AssociatedDesignTab, since a null one throws NullReferenceException.
        /// </summary>
        public void ClearXElements()
        {
            foreach (TopViewStructureInformation info in _structureInformation)
            {
                if (info.AssociatedDesignTab.TopViewStructureTabElements != null) info.AssociatedDesignTab.TopViewStructureTabElements.Clear();
            }
        }
    }

    public class TopViewFootingStructures
    {
        public List<TopViewStructureInformation> FootingInformation
        {
            get { return _footingInformation; }
            set { _footingInformation = value; }
        }


        private List<TopViewStructureInformation> _footingInformation = new List<TopViewStructureInformation>();

        private static readonly TopViewFootingStructures _Instance = new TopViewFootingStructures();

        private TopViewFootingStructures()
        {
        }

        public static TopViewFootingStructures Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Works like the structure version but clears each tab's footing elements instead.
        /// </summary>
        public void ClearXElements()
        {
            foreach (TopViewStructureInformation info in _footingInformation)
            {
                if (info.AssociatedDesignTab.TopViewFootingElements != null) info.AssociatedDesignTab.TopViewFootingElements.Clear();
            }
        }
    }
}
