using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// A placed part in the 3D scene; its meshes are stored in Geometry rather than in Content, so
    /// clearing Geometry leaves whatever Content was set to untouched.
    /// </summary>
    public class Component3D : ModelVisual3D, IDisposable
    {
        private double _YOffset = 0;
       
        private bool _mirrored = false;

        public Component3D(Guid id)
        {
            ID = id;
            // Keyed by mesh so the same mesh instance cannot be added twice; the string value
            // travels with each mesh.
            Geometry = new Dictionary<MeshGeometry3D, string>();           
        }

        //Hold a reference to the associated 2D boc. 
        // The 2D box is PlayDesigner's Component2D, which this shared library cannot name, so the
        // reference is dynamic: its members are bound when PlayDesigner reads them.
        public dynamic Comp2D { get; set; }
        public double Comp2DX { get; set; }
        public double Comp2DY { get; set; }

        public Guid ID { get; set; }

        //Filename used - id ComponentBox_Id
        public string FileName { get; set; }

        //Geometry of the Component - from the stl files, each file can have more than 1 mesh.
        public Dictionary<MeshGeometry3D, string> Geometry { get; set; }

        //YOffset used in positioning the component in the 3d view, from the component .xml definition in /Resources/Data/components/[component_type]/[YOffset]
        //set when the component is created 
        public double YOffset
        {
            get { return _YOffset; }
            set { _YOffset = value; }
            
        }

        //Flag to tell if a 3D component has been mirrored
        public bool Mirrored
        {
            get
            {
                return _mirrored;
            }
            set
            {
                _mirrored = value;
            }
        }

        //on close of the document
        public void Dispose()
        {
            // Only the mesh map is emptied; Comp2D and the visual tree keep their references, so
            // the object is not unusable after this call.
            Geometry.Clear();
        }



    }
}
