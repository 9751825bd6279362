/*
 * Extends the WPF Viewport3D with two cameras, one perspective and one orthographic. Orbit-style
 * properties (distance, elevation, azimuth, target, pan) act on whichever camera is currently
 * assigned to Camera, and each camera has its own target. Mouse presses drive selection: each
 * selected component is stored in a dictionary with the wire box drawn around it, and extra
 * leader, height or dimension labels are built from its matching 2D component. A directional light
 * is re-aimed from the camera after camera changes. EndInit or InitializeCameras must run first,
 * since they create both cameras and the two lights the other methods rely on.
 */
namespace PlayDesigner.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// Camera state lives in the two camera objects plus the shared distance and width fields. The
    /// Camera property only decides which camera and which target every getter and setter below
    /// reads or writes.
    /// </summary>
    public class Custom3DViewport : Viewport3D
    {
        #region Data Members
        /// <summary>
        /// Both cameras are built in EndInit or InitializeCameras and kept when switching modes, so
        /// each keeps its own position and look direction between switches.
        /// </summary>
        protected PerspectiveCamera _PCamera;
        protected OrthographicCamera _OCamera;
        /// <summary>
        /// One distance is shared by both modes. ResetCamera sets it to 4985 for perspective and
        /// 2485 for orthographic, and the angle setters place the camera this far from the target.
        /// </summary>
        protected double _currentCameraDist = 1000;

        /// <summary>
        /// Orthographic view width, changed through CameraWidth only within 30 to 3000.
        /// </summary>
        private double _currentCameraWidth = 500;
        /// <summary>
        /// Distance limits per mode: CameraDistance ignores values outside them, and the Target
        /// setter pulls the camera in when the new target lies beyond the maximum.
        /// </summary>
        protected const double _minPCameraDist = 30.0;
        protected const double _maxPCameraDist = 10000.0;
        protected const double _minOCameraDist = 30.0;
        protected const double _maxOCameraDist = 5000.0;
        protected const double _minCameraWidth = 30.0;
        protected const double _maxCameraWidth = 3000.0;
        /// <summary>
        /// Separate targets for the two cameras; Target returns and sets the one that matches the
        /// current Camera type.
        /// </summary>
        protected Point3D _PTarget;
        protected Point3D _OTarget;

        /// <summary>
        /// Light visuals added by AddLight, in order. UpdateLights and UpdateDirectionalLight act
        /// only while there are exactly two, and expect a DirectionalLight at index 1, which is the
        /// order EndInit adds them in.
        /// </summary>
        protected List<ModelVisual3D> _lightList = new List<ModelVisual3D>();
        /// <summary>
        /// Maps each selected model to the wire box drawn for it. A key here is what OnMouseDown
        /// treats as already selected, and UnboxModel reads the stored box Color to redraw the
        /// remaining ones.
        /// </summary>
        protected Dictionary<ModelVisual3D, WireLines> _selectedComponents = new Dictionary<ModelVisual3D, WireLines>();
        /// <summary>
        /// Written as a side effect of reading ExtentsModels: reset to 0, then lowered to the
        /// lowest negative bottom Y among component bounds. Bottoms at -12 and 3 give -12, and it
        /// stays 0 when nothing reaches below zero. Read it only after ExtentsModels.
        /// </summary>
        public double ExtentsModelsCorrection = 0;
        #endregion

        #region Properties
        /// <summary>
        /// Projects the dictionary keys lazily, so the sequence reflects the selection at the
        /// moment it is enumerated, not when the property was read.
        /// </summary>
        public IEnumerable<ModelVisual3D> SelectedComponents => _selectedComponents.Select(sc => sc.Key);


        public double CameraWidth
        {
            get
            {
                return _currentCameraWidth;
            }
            set
            {
                // Out-of-range values are dropped without notice, so 5000 or 10 leaves the width
                // unchanged.
                if (value < _minCameraWidth || value > _maxCameraWidth)
                    return;
                _currentCameraWidth = value;
                // The new width reaches the orthographic camera only while it is active. Otherwise
                // the value is just stored here, and switching modes does not apply it.
                if (Camera is OrthographicCamera)
                    _OCamera.Width = _currentCameraWidth;
            }
        }

        /// <summary>
        /// In perspective mode the camera slides along its current viewing ray. In orthographic
        /// mode the value is only recorded, and the camera is not moved until an angle setter
        /// places it again.
        /// </summary>
        public double CameraDistance
        {
            get
            {
                return _currentCameraDist;
            }
            set
            {
                if (Camera is PerspectiveCamera)
                {
                    if (value < _minPCameraDist || value > _maxPCameraDist)
                        return;
                    // The offset is the reversed look direction scaled to the new length.
                    // LookDirection (0,-1,-1) and value 100 give an offset of about (0, 70.71,
                    // 70.71) from Target.
                    Vector3D dist = -_PCamera.LookDirection;
                    dist.Normalize();
                    dist *= value;
                    _PCamera.Position = Target + dist;

                    _currentCameraDist = value;
                }
                else
                {
                    // Orthographic limits are 30 to 5000; values outside them are ignored.
                    if (value < _minOCameraDist || value > _maxOCameraDist)
                        return;
                    _currentCameraDist = value;
                }
            }
        }


        /// <summary>
        /// Elevation in degrees, computed as 90 minus the angle between the target-to-camera vector
        /// and +Y. A camera straight above gives 90, one level with the target gives 0, and the 45
        /// degree placement of ResetCamera gives 45.
        /// </summary>
        public double CameraAngle
        {
            get
            {
                if (Camera is PerspectiveCamera)
                {
                    // A camera sitting on its target has no direction, so 90 is returned instead.
                    if (_PCamera.Position == Target)
                        return 90.0;
                    else
                        return 90.0 - Vector3D.AngleBetween(_PCamera.Position - Target, new Vector3D(0, 1, 0));
                }
                else
                {
                    if (_OCamera.Position == Target)
                        return 90.0;
                    else
                        return 90.0 - Vector3D.AngleBetween(_OCamera.Position - Target, new Vector3D(0, 1, 0));
                }
            }
            // Places the camera on a sphere around Target, then points it back at Target. The
            // value is the elevation, the current RotationAngle is the azimuth in the x-z plane,
            // and CameraDistance is the radius. Lights are not re-aimed here.
            set
            {
                if (Camera is PerspectiveCamera)
                {
                    // Any exception during placement is swallowed and the setter returns quietly.
                    try
                    {
                        // With elevation 45 and azimuth 90 the direction is (cos45·cos90, sin45,
                        // cos45·sin90), about (0, 0.707, 0.707), which is above the target and
                        // toward +Z.
                        Vector3D newDir = new Vector3D(Math.Cos(value * Math.PI / 180.0) * Math.Cos(RotationAngle * Math.PI / 180.0), Math.Sin(value * Math.PI / 180.0), Math.Cos(value * Math.PI / 180.0) * Math.Sin(RotationAngle * Math.PI / 180.0));
                        newDir.Normalize();
                        _PCamera.Position = Target + newDir * CameraDistance;
                        _PCamera.LookDirection = -newDir;
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        Vector3D newDir = new Vector3D(Math.Cos(value * Math.PI / 180.0) * Math.Cos(RotationAngle * Math.PI / 180.0), Math.Sin(value * Math.PI / 180.0), Math.Cos(value * Math.PI / 180.0) * Math.Sin(RotationAngle * Math.PI / 180.0));
                        newDir.Normalize();
                        _OCamera.Position = Target + newDir * CameraDistance;
                        _OCamera.LookDirection = -newDir;
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Reading the perspective position has a side effect: when its X is NaN, the camera is
        /// rebuilt around Center exactly like the perspective branch of ResetCamera(true).
        /// </summary>
        public Point3D CameraPosition
        {
            get
            {
                if (Camera is PerspectiveCamera)
                {
                    if (_PCamera.Position.X.ToString() == "NaN")
                    {
                        _currentCameraDist = 4985;
                        // The offset (0, 4985·sin45°, 4985·cos45°), about (0, 3524.9, 3524.9),
                        // puts the camera 45 degrees above Center on the +Z side.
                        _PCamera.Position = Center + new Vector3D(0, _currentCameraDist * Math.Sin(Math.PI / 4), _currentCameraDist * Math.Cos(Math.PI / 4));
                        _PCamera.LookDirection = new Vector3D(0, -_currentCameraDist * Math.Sin(Math.PI / 4), -_currentCameraDist * Math.Cos(Math.PI / 4));
                        UpdateLights();
                        // Target is assigned after Position so the setter aims from the new
                        // position. 4985 is below the 10000 limit, so no pull-in happens.
                        Target = Center;
                        return _PCamera.Position;
                    }
                    else
                        return _PCamera.Position;
                }
                else
                    return _OCamera.Position;
            }
            // Only the position changes. LookDirection keeps its old value, so the camera does not
            // turn toward Target.
            set
            {
                if (Camera is PerspectiveCamera)
                    _PCamera.Position = value;
                else
                    _OCamera.Position = value;
            }
        }
        #endregion

        #region Private Events
        /// <summary>
        /// Raised through the Invoke methods below, which swallow handler exceptions. If one
        /// handler throws, the later handlers of the same event do not run.
        /// </summary>
        public event ComponentSelectedEventHandler ComponentSelected;
        public event ComponentDeselectedEventHandler ComponentDeselected;
        /// <summary>
        /// Lets other code push a mouse event through the same hit testing and selection logic as a
        /// real click.
        /// </summary>
        public void MouseDown(MouseButtonEventArgs e) => OnMouseDown(e);
        #endregion

        #region Custom Class Methods

        /// <summary>
        /// Switching only swaps the Camera reference, and each camera keeps its position. Target,
        /// RotationAngle and the other properties then read the newly active camera. Lights are not
        /// re-aimed.
        /// </summary>
        public void SetBaseCameraOrtho() => Camera = _OCamera;
        public void SetBaseCameraPersp() => Camera = _PCamera;

        /// <summary>
        /// Reading returns the stored target of the active mode. Writing also re-aims and possibly
        /// moves the active camera.
        /// </summary>
        public Point3D Target
        {
            get
            {
                if (Camera is PerspectiveCamera)
                    return _PTarget;
                else
                    return _OTarget;
            }
            set
            {
                if (Camera is PerspectiveCamera)
                {
                    // The look direction is aimed at the new target from the unchanged position.
                    // If the target is beyond the maximum, the camera moves along that line by the
                    // excess. With the camera at the origin and target (0,0,12000) in perspective,
                    // the excess of 2000 moves the camera to (0,0,2000), exactly 10000 away.
                    // _currentCameraDist is not updated.
                    _PTarget = value;
                    Vector3D line = value - _PCamera.Position;
                    _PCamera.LookDirection = line;
                    if (line.Length > _maxPCameraDist)
                    {
                        double len = line.Length - _maxPCameraDist;
                        line.Normalize();
                        line *= len;
                        _PCamera.Position = _PCamera.Position + line;
                    }
                }
                else
                {
                    _OTarget = value;
                    // Same rule, using the orthographic limit of 5000.
                    Vector3D line = value - _OCamera.Position;
                    _OCamera.LookDirection = line;
                    if (line.Length > _maxOCameraDist)
                    {
                        double len = line.Length - _maxOCameraDist;
                        line.Normalize();
                        line *= len;
                        _OCamera.Position = _OCamera.Position + line;
                    }
                }
            }
        }

        // returns center of all objects (bounding box)
        public Point3D Center
        {
            get
            {
                // Unions the transformed bounds of every ModelVisual3D child, including wire
                // boxes, labels and ground planes. Light visuals add nothing because their bounds
                // are empty. A single box from (0,0,0) of size (10,4,6) gives a center of (5,2,3).
                Rect3D extents = Rect3D.Empty;
                foreach (Visual3D v in this.Children)
                {
                    if (v is ModelVisual3D)
                    {
                        ModelVisual3D m = (v as ModelVisual3D);
                        Rect3D childExtents =
                            TransformBounds(m.Content.Bounds, m.Transform.Value); ;
                        extents = Rect3D.Union(extents, childExtents);
                    }
                } // end loop for extents
                // With no bounded children, the result is the origin.
                if (extents == Rect3D.Empty)
                    return new Point3D();
                else
                    return new Point3D(extents.X + extents.SizeX / 2,
                        extents.Y + extents.SizeY / 2,
                        extents.Z + extents.SizeZ / 2);
            }
        }
        // This gives the rotation angle in the x-z plane.  It goes from 180 at one end to -180 at the other end.
        public double RotationAngle
        {
            // Azimuth of the camera around Target. The target-to-camera vector is flattened onto
            // x-z and measured from +X, and the value is negative when its Z is negative. After
            // ResetCamera the camera is on +Z, giving 90; a camera on the -X side gives 180.
            get
            {
                if (Camera is PerspectiveCamera)
                {
                    double angle = 0;
                    // A camera on its target returns 90, the same value as the ResetCamera
                    // placement.
                    if (_PCamera.Position == Target)
                        return 90.0;
                    Vector3D v = _PCamera.Position - Target;
                    v.Y = 0; // Ignore y because we're rotating in x-z plane.
                    angle = Vector3D.AngleBetween(v, new Vector3D(1, 0, 0));
                    if (v.Z < 0) angle *= -1; // Restricts angle to [-180,180].
                    return angle;
                }
                else
                {
                    double angle = 0;
                    if (_OCamera.Position == Target)
                        return 90.0;
                    Vector3D v = _OCamera.Position - Target;
                    v.Y = 0; // Ignore y because we're rotating in x-z plane.
                    angle = Vector3D.AngleBetween(v, new Vector3D(1, 0, 0));
                    // When the camera is directly above or below the target, the flattened vector
                    // is zero and AngleBetween yields NaN; this branch replaces that with 90.
                    if (angle.ToString() != "NaN" && v.Z < 0) angle *= -1; // Restricts angle to [-180,180].
                    else if(angle.ToString() == "NaN")
                    {
                        angle = 90;
                    }
                    return angle;
                }
            }
            // Keeps the current elevation and distance, moves the camera to the new azimuth, then
            // re-aims the light. Negative input is shifted by 360, so -90 becomes 270, which names
            // the same direction because cosine and sine repeat every 360 degrees.
            set
            {
                if (Camera is PerspectiveCamera)
                {
                    if (value < 0) value += 360;
                    // Same spherical formula as the CameraAngle setter. CameraAngle is read from
                    // the current position before anything moves.
                    Vector3D newDir = new Vector3D(Math.Cos(this.CameraAngle * Math.PI / 180.0) * Math.Cos(value * Math.PI / 180.0),
                        Math.Sin(this.CameraAngle * Math.PI / 180.0),
                             Math.Cos(this.CameraAngle * Math.PI / 180.0) * Math.Sin(value * Math.PI / 180.0));
                    Vector3D newLook = newDir;
                    newDir *= this.CameraDistance;
                    newLook.Negate();

                    _PCamera.Position = Target + newDir;
                    _PCamera.LookDirection = newLook;
                }
                else
                {
                    if (value < 0) value += 360;
                    Vector3D newDir = new Vector3D(Math.Cos(this.CameraAngle * Math.PI / 180.0) * Math.Cos(value * Math.PI / 180.0),
                        Math.Sin(this.CameraAngle * Math.PI / 180.0),
                             Math.Cos(this.CameraAngle * Math.PI / 180.0) * Math.Sin(value * Math.PI / 180.0));
                    Vector3D newLook = newDir;
                    newDir *= this.CameraDistance;
                    newLook.Negate();

                    // NaN components, for example from a NaN elevation or distance, are not
                    // applied. Instead a fresh orthographic camera is created, and
                    // ResetCamera(true) places it around Center and sets its width to 500.
                    if (newLook.Length.ToString() == "NaN" || newLook.LengthSquared.ToString() == "NaN" || newLook.X.ToString() == "NaN" || newLook.Y.ToString() == "NaN" || newLook.Z.ToString() == "NaN")
                    {
                       
                        if (Camera is PerspectiveCamera)
                        {
                            _PCamera = new PerspectiveCamera
                            {
                                UpDirection = new Vector3D(0, 1, 0),
                                FieldOfView = 45,
                                NearPlaneDistance = 5,
                                FarPlaneDistance = 100000
                            };
                        }
                        else
                        {
                            _OCamera = new OrthographicCamera
                            {
                                UpDirection = new Vector3D(0, 1, 0),
                                Width = 300,
                                NearPlaneDistance = 5,
                                FarPlaneDistance = 100000
                            };
                        }
                        ResetCamera(true);
                    }
                    else
                    {
                        _OCamera.Position = Target + newDir;
                        _OCamera.LookDirection = newLook;
                    }
                }
                // Runs in both modes so the directional light follows the new azimuth.
                UpdateLights();
            }
        }
        /// <summary>
        /// Upper distance limit of the active mode: 10000 in perspective, 5000 in orthographic.
        /// </summary>
        public double MaximumCameraDistance
        {
            get
            {
                if (Camera is PerspectiveCamera)
                    return _maxPCameraDist;
                else
                    return _maxOCameraDist;
            }
        }
        /// <summary>
        /// Lower distance limit of the active mode, 30 in both cases.
        /// </summary>
        public double MinimumCameraDistance
        {
            get
            {
                if (Camera is PerspectiveCamera)
                    return _minPCameraDist;
                else
                    return _minOCameraDist;
            }
        }
        public Rect3D Extents
        {
            get
            {
                // Like Center, but skips ground planes and returns the box itself. Rect3D is a
                // struct, so Union updates this local in place. The result stays Rect3D.Empty when
                // no non-ground child has bounds.
                Rect3D extents = Rect3D.Empty;
                foreach (Visual3D v in this.Children)
                {
                    if ((v is ModelVisual3D) && !(v is GroundPlane))
                    {
                        ModelVisual3D m = (v as ModelVisual3D);
                        extents.Union(TransformBounds(m.Content.Bounds, m.Transform.Value));
                    }
                }
                return extents;
            }
        }

        public Rect3D ExtentsModels
        {
            get
            {
                // Reset on every read, so the correction always describes the last computed
                // extents.
                ExtentsModelsCorrection = 0;
                Rect3D extents = Rect3D.Empty;
                string msg = string.Empty;
                foreach (Visual3D v in this.Children)
                {
                    // Only Component3D children count here, so wire boxes, labels and ground
                    // planes are left out.
                    if ((v is ModelVisual3D) && !(v is GroundPlane) && v is Data_Structures.Component3D)
                    {
                        ModelVisual3D m = (v as ModelVisual3D);

                        string thisName = string.Empty;
                        if (m is Data_Structures.Component3D)
                        {
                            // Each component's matching 2D component is looked up through the
                            // parent DesignTab. Its name, or "---" when there is no match, is
                            // stored in thisName.
                            UI.DesignTab dt = Utilities.Utilities.FindParent<UI.DesignTab>(this);
                            Data_Structures.Component3D c3D = (m as Data_Structures.Component3D);
                            Data_Structures.Component2D c2D = UI.DesignTabFunctions.GetComponent2DFromID(dt, c3D.ID);
                            thisName = c2D != null ? c2D.ComponentName : "---";
                        }
                        Rect3D childBoundsO = m.Content.Bounds;
                        // The bottom of the transformed bounds if it is below zero, else 0.
                        // Keeping the smaller value tracks the lowest point.
                        double thisCorrection = GetYCorrection(TransformBounds(m.Content.Bounds, m.Transform.Value));
                        if (ExtentsModelsCorrection > thisCorrection) ExtentsModelsCorrection = thisCorrection;
                        Rect3D childExtents = TransformBounds(childBoundsO, m.Transform.Value);
                        extents.Union(childExtents);
                    }
                }
                return extents;
            }
        }
        public Rect3D ExtentsWithGround
        {
            get
            {
                // Every ModelVisual3D with content counts here, ground planes included, which
                // Extents leaves out.
                Rect3D extents = Rect3D.Empty;
                foreach (Visual3D v in this.Children)
                {
                    if (v is ModelVisual3D)
                    {
                        ModelVisual3D m = (v as ModelVisual3D);
                        if (m != null)
                            if (m.Content != null)
                                extents.Union(TransformBounds(m.Content.Bounds, m.Transform.Value));
                    }
                }
                return extents;
            }
        }

        protected void InvokeComponentSelected(ModelVisual3D modelVisual3D)
        {
            // The handler is copied to a local first, so an unsubscribe between the null test and
            // the call cannot turn it null.
            ComponentSelectedEventHandler handler = ComponentSelected;
            try
            {
                if (handler != null)
                {
                    handler(this, modelVisual3D);
                }
            }
            catch { }
        }
        /// <summary>
        /// Public variant that lets the caller name the sender viewport. It changes no selection
        /// state and draws nothing.
        /// </summary>
        public void InvokeUpdateComponentSelected(Custom3DViewport viewport3d, ModelVisual3D modelVisual3D)
        {
            ComponentSelectedEventHandler handler = ComponentSelected;
            try
            {
                if (handler != null)
                {
                    handler(viewport3d, modelVisual3D);
                }
            }
            catch { }
        }
        /// <summary>
        /// Raised once for each model that ClearSelected drops, and when a ctrl-click removes a
        /// single model.
        /// </summary>
        protected void InvokeComponentDeselected(ModelVisual3D modelVisual3D)
        {
            try
            {
                ComponentDeselectedEventHandler handler = ComponentDeselected;
                if (handler != null)
                {
                    handler(this, modelVisual3D);
                }
            }
            catch { }
        }

        // OnMouseDown is where we do most of our work.  
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Where did they click?
            Point p = e.GetPosition(this);

            // The top-most visual under the pointer, or null over empty space. The two branch
            // chains below both test this same result.
            var hitResult = VisualTreeHelper.HitTest(this, p);

            // ClickCount 2 marks the second press of a double-click. Its first press already
            // arrived with ClickCount 1 and went through the single-click path.
            bool doubleClicked = (e.ClickCount > 1);
            bool singleClicked = (e.ClickCount == 1);
            // Either Control key counts. Holding it turns the clear-then-select behaviour into
            // adding to or removing from the existing selection.
            bool ctrl = (((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) > 0) ||
                ((Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) > 0));

            // A middle double-click asks the parent DesignTab to zoom to extents. The selection
            // chain further down still runs for this press.
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                UI.DesignTab dt = Utilities.Utilities.FindParent<UI.DesignTab>(this);
                if (dt != null && doubleClicked)
                {
                    dt.ZoomToExtents3D(dt, false, 0);
                    dt.ZoomToExtents3D(dt, false, 0);
                }
            }
            else if (e.RightButton == MouseButtonState.Pressed && hitResult == null)
            {
                // A right click on empty space clears the selection unless Control is held.
                if (!ctrl)
                    ClearSelected();
            }
            else if (e.RightButton == MouseButtonState.Pressed && (hitResult.VisualHit is ModelVisual3D))
            {

                // A right click on a Component3D raises ComponentSelected directly, without boxing
                // it, recording it or catching handler errors. It then also reaches the selection
                // chain below, so a single right click on an unselected component raises the event
                // a second time from there.
                ModelVisual3D modelVisual3D = (hitResult.VisualHit as ModelVisual3D);
                ComponentSelectedEventHandler handler = ComponentSelected;
                if (modelVisual3D is Data_Structures.Component3D) handler = ComponentSelected;
                else handler = null;
                if (handler != null)
                {
                    handler(this, modelVisual3D);
                }
            }

            // This selection chain runs for every button. Empty space and ground planes clear the
            // selection unless Control is held.
            if (hitResult == null)
            {
                if (!ctrl)
                    ClearSelected();
            }
            else if (hitResult.VisualHit is ModelVisual3D)
            {
                ModelVisual3D modelVisual3D = (hitResult.VisualHit as ModelVisual3D);
                if (modelVisual3D is GroundPlane)
                {
                    if (!ctrl)
                        ClearSelected();
                }
                else if (!(modelVisual3D is WireLines) && modelVisual3D is Data_Structures.Component3D)
                {
                    // Without Control the selection is emptied first, so the ContainsKey test
                    // below can only succeed while Control is held.
                    if (!ctrl)
                        ClearSelected();

                    // A Control-click on a selected component removes just that one. A click
                    // without Control has already cleared it, so it falls into the select branch
                    // and becomes the only selected item again.
                    if (_selectedComponents.ContainsKey(modelVisual3D))
                    {
                        if (ctrl)
                        {
                            UnboxModel(modelVisual3D);
                            InvokeComponentDeselected(modelVisual3D);
                        }
                    }
                    else
                    {
                        // A single click boxes the component in blue and announces it.
                        if (singleClicked)
                        {
                            BoxModel(modelVisual3D, Colors.DeepSkyBlue);
                            InvokeComponentSelected(modelVisual3D);
                        }
                        else if (doubleClicked)
                        {
                            // A double-click selects every child whose content is a Model3DGroup,
                            // not just the clicked one. Without Control, the first press selected
                            // the clicked item, and the second press clears it and then boxes
                            // every group-backed model. With Control, the second press finds the
                            // item already selected and removes it instead.
                            List<ModelVisual3D> cMvList = new List<ModelVisual3D>();
                            foreach (Visual3D v in this.Children)
                            {
                                if (v is ModelVisual3D && !(v is GroundPlane))
                                {
                                    ModelVisual3D m = (v as ModelVisual3D);
                                    if (m.Content is Model3DGroup)
                                    {
                                        cMvList.Add(m);
                                    }
                                }
                            }

                            foreach (ModelVisual3D cMv in cMvList)
                            {
                                BoxModel(cMv, Colors.DeepSkyBlue);
                                InvokeComponentSelected(cMv);
                            }
                        }
                    }
                }
            }

            // Called last so the routed MouseDown event is still raised after the selection has
            // been updated.
            base.OnMouseDown(e);
        }

        protected void UnboxModel(ModelVisual3D modelVisual3D)
        {
            // Removes every wire box and every text label from the scene, not only those of this
            // model. It then drops this model from the dictionary and redraws the others.
            if (_selectedComponents.Count > 0 && _selectedComponents.ContainsKey(modelVisual3D))
            {
                WireLines w = _selectedComponents[modelVisual3D];
                // Stepping back with i-- after RemoveAt keeps the index on the element that slid
                // into the removed slot.
                for (int i = 0; i < this.Children.Count; i++)
                {
                    if (this.Children[i] is WireLines)
                        this.Children.RemoveAt(i--);
                    else
                    {
                        // A label is recognized by shape: a GeometryModel3D whose DiffuseMaterial
                        // has a VisualBrush showing a TextBlock, TextBox or Border, which is what
                        // CreateTextLabel3D produces. Ground planes use solid or image brushes, so
                        // they stay.
                        if (this.Children[i] is ModelVisual3D && (this.Children[i] as ModelVisual3D).Content is GeometryModel3D && ((this.Children[i] as ModelVisual3D).Content as GeometryModel3D).Material is DiffuseMaterial)
                        {
                            DiffuseMaterial dMaterial = ((this.Children[i] as ModelVisual3D).Content as GeometryModel3D).Material as DiffuseMaterial;
                            if (dMaterial.Brush is VisualBrush)
                            {
                                VisualBrush dBrush = dMaterial.Brush as VisualBrush;
                                if (dBrush.Visual is TextBlock || dBrush.Visual is TextBox || dBrush.Visual is Border)
                                    this.Children.RemoveAt(i--);
                            }
                        }
                    }
                }
                _selectedComponents.Remove(modelVisual3D);
                // Each remaining model is removed from the dictionary before BoxModel is called,
                // because BoxModel only adds visuals for models that are not keys yet. Its saved
                // box color is reused, and its labels are rebuilt for the current view angle.
                foreach (ModelVisual3D remaining in _selectedComponents.Keys.ToList())
                {
                    System.Windows.Media.Color boxColor = _selectedComponents[remaining].Color;
                    _selectedComponents.Remove(remaining);
                    BoxModel(remaining, boxColor);
                }
            }
        }
        protected void BoxModel(ModelVisual3D modelVisual3D, System.Windows.Media.Color color)
        {
            // Draws the selection box for a model and records it. Decks get a leader line and a
            // height label; other components get dimension labels when the user setting allows.
            bool showCornerAccent = true;
            int height = 0;
            Data_Structures.Component2D comp2D = null;
            // The DesignTab is found through the visual tree. Failing that, when the viewport sits
            // in a Grid inside a Window, it is taken from the window's Tag list, whose first item
            // must be a Grid tagged with the DesignTab.
            UI.DesignTab dt = Utilities.Utilities.FindParent<UI.DesignTab>(this);
            if (dt != null)
            {
                if (modelVisual3D is Data_Structures.Component3D)
                {
                    comp2D = UI.DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Data_Structures.Component3D).ID);
                    if (comp2D != null)
                        height = comp2D.DesignHeight;
                    // Only the "Decks" family keeps the corner accent; a missing 2D component or
                    // any other family turns it off.
                    if (comp2D == null || comp2D.Family != "Decks")
                        showCornerAccent = false;
                }
            }
            else
            {
                if (this.Parent is Grid && (this.Parent as Grid).Parent is Window && ((this.Parent as Grid).Parent as Window).Tag is List<object>)
                {
                    List<object> parentObj = ((this.Parent as Grid).Parent as Window).Tag as List<object>;
                    if (parentObj[0] is Grid && (parentObj[0] as Grid).Tag is UI.DesignTab)
                    {
                        dt = (parentObj[0] as Grid).Tag as UI.DesignTab;
                        if (dt != null)
                        {
                            if (modelVisual3D is Data_Structures.Component3D)
                            {
                                comp2D = UI.DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Data_Structures.Component3D).ID);
                                if (comp2D != null)
                                    height = comp2D.DesignHeight;
                                if (comp2D == null || comp2D.Family != "Decks")
                                    showCornerAccent = false;
                            }
                        }
                    }
                }
            }

            Rect3D boundsFull = TransformBounds(modelVisual3D.Content.Bounds, modelVisual3D.Transform.Value);

            WireLines _boundsWiresFull = CreateWireBox(boundsFull, 2, color, false);
            WireLines _boundsWiresLine = null;
            ModelVisual3D _tbModVis = null;
            List<ModelVisual3D> _matDims = new List<ModelVisual3D>();
            // The accent needs a 2D component with a nonzero DesignHeight. When no DesignTab is
            // found, comp2D stays null and neither the accent nor the dimensions are built.
            if (showCornerAccent && comp2D != null && height != 0)
            {
                Point3D TbCenter = new Point3D(boundsFull.X, boundsFull.Y, boundsFull.Z);
                _boundsWiresLine = CreateLineLeader(comp2D, boundsFull, 0, 1, Colors.White, out TbCenter);

                // The view quadrant comes from the rounded azimuth: 90..179 gives SW, -180..-91
                // NW, 1..90 SE and -90..-1 NE. Exactly 0 or 180 leaves dir empty. For example,
                // 135.4 rounds to 135 and gives SW.
                double rotY = Math.Round(RotationAngle, 0);
                string dir = string.Empty;
                if (rotY >= 90 && rotY <= 179)
                    dir = "SW";
                if (rotY >= -180 && rotY <= -091)
                    dir = "NW";
                if (rotY >= 001 && rotY <= 090)
                    dir = "SE";
                if (rotY <= -001 && rotY >= -090)
                    dir = "NE";

                // For an empty dir, SW and SE, the label is shifted 4 units toward +X from the
                // leader end; for NE and NW it is shifted 4 units toward -X.
                if (dir == string.Empty || dir == "SW" || dir == "SE")
                    _tbModVis = CreateTextLabel3D(height.ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.Black, Brushes.White, true, 4, TbCenter, 4, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), false);
                else
                {
                    if (dir == "NE")
                        _tbModVis = CreateTextLabel3D(height.ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.Black, Brushes.White, true, 4, TbCenter, -4, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), false);
                    else if (dir == "NW")
                        _tbModVis = CreateTextLabel3D(height.ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.Black, Brushes.White, true, 4, TbCenter, -4, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), false);
                }

            }
            else
            {
                // Dimension labels are shown only when Show3DSelectionDims is on. The
                // untransformed content bounds are passed along so the label code can compare the
                // model's own bottom with its placed bottom.
                if (comp2D != null && Data_Structures.PDU.Instance.Show3DSelectionDims)
                {
                    _matDims = CreateDimTextBoxes(comp2D, boundsFull, modelVisual3D.Content.Bounds);
                }
            }
            // A model that is already a key gets nothing new, and the visuals built above are
            // discarded.
            if (!_selectedComponents.ContainsKey(modelVisual3D))
            {
                // The full box is stored as the dictionary value. The leader, height label and
                // dimension labels are only added to Children, and are found again later by type
                // and brush when the selection is cleared.
                _selectedComponents.Add(modelVisual3D, _boundsWiresFull);
                this.Children.Add(_boundsWiresFull);
                if (showCornerAccent && _boundsWiresLine != null)
                    this.Children.Add(_boundsWiresLine);
                if (showCornerAccent && _tbModVis != null)
                    this.Children.Add(_tbModVis);
                if (_matDims.Count > 0)
                {
                    foreach (ModelVisual3D md in _matDims)
                        this.Children.Add(md);
                }
            }
        }
        /// <summary>
        /// Draws a box for arbitrary bounds without recording a selection. ClearSelected and
        /// UnboxModel still remove it, since they remove every WireLines child.
        /// </summary>
        public void BoxModel(Rect3D Bounds, Matrix3D matrix, System.Windows.Media.Color color)
        {
            WireLines _boundsWiresFull = CreateWireBox(TransformBounds(Bounds, matrix), 2, color, false);
            this.Children.Add(_boundsWiresFull);
        }

        public override void EndInit()
        {
            // Set up cameras
            _OCamera = new OrthographicCamera
            {
                UpDirection = new Vector3D(0, 1, 0),
                Width = _currentCameraWidth,
                NearPlaneDistance = 5,
                FarPlaneDistance = 100000
            };
            _PCamera = new PerspectiveCamera
            {
                UpDirection = new Vector3D(0, 1, 0),
                FieldOfView = 45,
                NearPlaneDistance = 5,
                FarPlaneDistance = 100000
            };
            // ResetCamera runs before Camera is assigned, so the branch it takes depends on the
            // Camera value at this moment. It is called with false because no lights exist yet.
            ResetCamera(false);
            this.Camera = _PCamera;

            // Build a lights structure in the scene so we can refer to it later.
            AddLight(new AmbientLight());
            // The ambient light is added first so the directional light lands at index 1, where
            // UpdateLights looks for it.
            AddLight(new DirectionalLight(Colors.White, new Vector3D(1, 1, 1)));
            UpdateLights();
            // The base EndInit is called last, after the cameras and lights are in place.
            base.EndInit();
        }

        /// <summary>
        /// Repeats the EndInit setup without calling the base EndInit. Each call adds another pair
        /// of lights, and UpdateLights and UpdateDirectionalLight act only while exactly two lights
        /// are listed.
        /// </summary>
        public void InitializeCameras()
        {
            // Set up cameras
            _OCamera = new OrthographicCamera
            {
                UpDirection = new Vector3D(0, 1, 0),
                Width = _currentCameraWidth,
                NearPlaneDistance = 5,
                FarPlaneDistance = 100000
            };
            _PCamera = new PerspectiveCamera
            {
                UpDirection = new Vector3D(0, 1, 0),
                FieldOfView = 45,
                NearPlaneDistance = 5,
                FarPlaneDistance = 100000
            };
            ResetCamera(false);
            this.Camera = _PCamera;

            // Build a lights structure in the scene so we can refer to it later.
            AddLight(new AmbientLight());
            AddLight(new DirectionalLight(Colors.White, new Vector3D(1, 1, 1)));
            UpdateLights();
        }

        public void ResetAllCameras()
        {
            // Restores the projection settings of both cameras in place. ResetCamera(true) then
            // repositions only the camera of the active mode.
            _OCamera.UpDirection = new Vector3D(0, 1, 0);
            _OCamera.Width = 500;
            _OCamera.NearPlaneDistance = 5;
            _OCamera.FarPlaneDistance = 100000;

            _PCamera.UpDirection = new Vector3D(0, 1, 0);
            _PCamera.FieldOfView = 45;
            _PCamera.NearPlaneDistance = 5;
            _PCamera.FarPlaneDistance = 100000;

            ResetCamera(true);
        }

        public void AddLight(Light light)
        {
            // Wrapping each light in its own visual lets ClearScene recognize and keep it by its
            // Light content.
            ModelVisual3D visual = new ModelVisual3D();
            visual.Content = light;
            _lightList.Add(visual);
            this.Children.Add(visual);
        }
        public void UpdateLights()
        {
            // Aims the directional light along the active camera's look direction. The rounded
            // azimuth decides whether the orthographic adjustment below applies.
            double rotY = Math.Round(RotationAngle, 0);
            bool specialRot = (rotY == 0 || rotY == 90 || rotY == -090 || rotY == 180 || rotY == 270 ? true : false);
            if (_lightList.Count == 2)
            {
                ModelVisual3D visual = _lightList[1];
                DirectionalLight directionalLight = visual.Content as DirectionalLight;
                // ux, uy and uz are zero, so in perspective mode the light direction equals the
                // look direction.
                double ux = 0;
                double uy = 0;
                double uz = 0;

                if (Camera is PerspectiveCamera)
                {
                    Vector3D cameraDir = _PCamera.LookDirection;
                    directionalLight.Direction = new Vector3D(cameraDir.X + ux, cameraDir.Y + uy, cameraDir.Z + uz);
                }
                else
                {
                    Vector3D cameraDir = _OCamera.LookDirection;
                    // In orthographic mode at azimuth 0, 90, -90 or 180, Z is raised to at least
                    // -1 and X and Y get a unit nudge: X +1 at 180, X -1 otherwise, and Y -1. The
                    // ResetCamera look (0, -1757.2, -1757.2) at azimuth 90 becomes (-1, -1758.2,
                    // -1).
                    if (specialRot)
                    {
                        double corAdj = 1.0;
                        if (cameraDir.Z < -001)
                            cameraDir.Z = -001;

                        if (rotY == 180)
                            directionalLight.Direction = new Vector3D(cameraDir.X + ux + (corAdj * 01), cameraDir.Y + uy + (corAdj * -001), cameraDir.Z + uz);
                        else
                            directionalLight.Direction = new Vector3D(cameraDir.X + ux + (corAdj * -001), cameraDir.Y + uy + (corAdj * -001), cameraDir.Z + uz);
                    }
                    else
                        directionalLight.Direction = new Vector3D(cameraDir.X + ux, cameraDir.Y + uy, cameraDir.Z + uz);
                }
            }
        }
        public void UpdateDirectionalLight(RotateTransform3D rotateTransform3D)
        {
            if (_lightList.Count == 2)
            {
                ModelVisual3D visual = _lightList[1];
                DirectionalLight directionalLight = visual.Content as DirectionalLight;
                // Turns the existing light direction by the same rotation applied to the camera,
                // instead of re-reading the look direction.
                directionalLight.Direction = rotateTransform3D.Transform(directionalLight.Direction);
            }
        }

        // Clear all of the actual data in the viewport. Leave the lights.
        public void ClearScene()
        {
            // Walks backward so removals do not shift items not yet visited. The selection
            // dictionary is left as it is.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is ModelVisual3D)
                {
                    ModelVisual3D m = (this.Children[i] as ModelVisual3D);
                    if (m.Content is Light) continue;   // Leave the lights  
                }
                this.Children.RemoveAt(i);    // This is where we remove the actual data, everything except the lights.
            }
        }

        public void ClearSelected()
        {
            //remove the bounding boxes, if any exist.
            try
            {
                if (_selectedComponents.Count > 0)
                {
                    // A snapshot of the keys is taken, and Deselected is raised for each before
                    // the dictionary is cleared or any visual is removed.
                    List<ModelVisual3D> Mv3DList = _selectedComponents.Keys.ToList();
                    for (int i = 0; i < Mv3DList.Count; i++)
                    {
                        ModelVisual3D Mv3D = Mv3DList[i];
                        InvokeComponentDeselected(Mv3D);
                    }
                }
                
                _selectedComponents.Clear();

                // Same removal of wire boxes and text labels as in UnboxModel.
                for (int i = 0; i < this.Children.Count; i++)
                {
                    if (this.Children[i] is WireLines)
                        this.Children.RemoveAt(i--);
                    else
                    {
                        if (this.Children[i] is ModelVisual3D && (this.Children[i] as ModelVisual3D).Content is GeometryModel3D && ((this.Children[i] as ModelVisual3D).Content as GeometryModel3D).Material is DiffuseMaterial)
                        {
                            DiffuseMaterial dMaterial = ((this.Children[i] as ModelVisual3D).Content as GeometryModel3D).Material as DiffuseMaterial;
                            if (dMaterial.Brush is VisualBrush)
                            {
                                VisualBrush dBrush = dMaterial.Brush as VisualBrush;
                                if (dBrush.Visual is TextBlock || dBrush.Visual is TextBox || dBrush.Visual is Border)
                                    this.Children.RemoveAt(i--);
                            }
                        }
                    }
                }
            }
            catch { }        
        }
        public void RotateCameraByDegrees(double rotationDegrees)
        {
            if (Camera is PerspectiveCamera)
            {
                // Rotates the target-to-camera vector about the vertical axis by the given
                // degrees, the same turn as the AxisAngleRotation3D applied to the light. Length
                // is preserved, so the camera distance does not change. For example, an offset of
                // (0, h, d) turned by 90 becomes (d, h, 0).
                double alphaRads = rotationDegrees * Math.PI / 180;
                Vector3D rotVector = (_PCamera.Position - Target);
                Vector3D newVector = new Vector3D(rotVector.X * Math.Cos(alphaRads) + rotVector.Z * Math.Sin(alphaRads),
                    rotVector.Y,
                    rotVector.Z * Math.Cos(alphaRads) - rotVector.X * Math.Sin(alphaRads));
                RotateTransform3D rotTransform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), rotationDegrees));
                UpdateDirectionalLight(rotTransform);
                _PCamera.Position = Point3D.Add(Target, newVector);
                newVector.Negate();
                // The look direction is reset to point from the new position back at Target.
                _PCamera.LookDirection = newVector;
            }
            else
            {
                double alphaRads = rotationDegrees * Math.PI / 180;
                Vector3D rotVector = (_OCamera.Position - Target);
                Vector3D newVector = new Vector3D(rotVector.X * Math.Cos(alphaRads) + rotVector.Z * Math.Sin(alphaRads),
                    rotVector.Y,
                    rotVector.Z * Math.Cos(alphaRads) - rotVector.X * Math.Sin(alphaRads));
                RotateTransform3D rotTransform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), rotationDegrees));
                UpdateDirectionalLight(rotTransform);
                _OCamera.Position = Point3D.Add(Target, newVector);
                newVector.Negate();
                _OCamera.LookDirection = newVector;
            }
        }

        public void PanCameraHorizontal(double offset)
        {
            if (Camera is PerspectiveCamera)
            {
                // Slides camera and target sideways by offset along the horizontal right vector,
                // which is the flattened look direction crossed with +Y. A look of (0,-1,-1)
                // flattens to (0,0,-1), whose cross product with (0,1,0) is (1,0,0), so a positive
                // offset moves toward +X.
                Vector3D perpVector = _PCamera.LookDirection;
                perpVector.Y = 0;   // so we don't move up into the air.  Stay in x-z plane.
                perpVector = Vector3D.CrossProduct(perpVector, new Vector3D(0, 1, 0));
                perpVector.Normalize();
                perpVector *= offset;
                // The camera moves first. The Target setter then aims from the moved position,
                // which gives the same direction as before since both moved by the same vector.
                _PCamera.Position = _PCamera.Position + perpVector;
                this.Target = this.Target + perpVector;
            }
            else
            {
                Vector3D perpVector = _OCamera.LookDirection;
                perpVector.Y = 0;   // so we don't move up into the air.  Stay in x-z plane.
                perpVector = Vector3D.CrossProduct(perpVector, new Vector3D(0, 1, 0));
                perpVector.Normalize();
                perpVector *= offset;
                _OCamera.Position = _OCamera.Position + perpVector;
                this.Target = this.Target + perpVector;
            }
        }
        public void PanCameraVertical(double offset)
        {
            if (Camera is PerspectiveCamera)
            {
                // Moves camera and target together along world +Y by offset, leaving the look
                // direction unchanged.
                Vector3D perpVector = new Vector3D(0, 1, 0);
                perpVector *= offset;
                _PCamera.Position = _PCamera.Position + perpVector;
                this.Target = this.Target + perpVector;
            }
            else
            {
                Vector3D perpVector = new Vector3D(0, 1, 0);
                perpVector *= offset;
                _OCamera.Position = _OCamera.Position + perpVector;
                this.Target = this.Target + perpVector;
            }
        }
        public void PanCameraCenter()
        {
            // Moves the target over the scene's x-z center at its current height; the camera stays
            // put and turns toward it. Center is computed twice, each a full pass over Children.
            Target = new Point3D(Center.X, Target.Y, Center.Z);
        }
        public void ResetCamera(bool resetLights)
        {
            // Places the active camera 45 degrees above Center on the +Z side, looking at it. The
            // distance is 4985 in perspective; in orthographic it is 2485, about 1757.2 up and
            // 1757.2 along +Z, with width 500.
            if (Camera is PerspectiveCamera)
            {
                _currentCameraDist = 4985;
                _PCamera.Position = Center + new Vector3D(0, _currentCameraDist * Math.Sin(Math.PI / 4), _currentCameraDist * Math.Cos(Math.PI / 4));
                _PCamera.LookDirection = new Vector3D(0, -_currentCameraDist * Math.Sin(Math.PI / 4), -_currentCameraDist * Math.Cos(Math.PI / 4));
                if (resetLights) UpdateLights();
                // Setting Target recomputes the same look direction from the new position toward
                // Center. Both distances are under their limits, so the camera is not moved again.
                Target = Center;
            }
            else
            {
                _currentCameraDist = 2485;
                _OCamera.Position = Center + new Vector3D(0, _currentCameraDist * Math.Sin(Math.PI / 4), _currentCameraDist * Math.Cos(Math.PI / 4));
                _OCamera.LookDirection = new Vector3D(0, -_currentCameraDist * Math.Sin(Math.PI / 4), -_currentCameraDist * Math.Cos(Math.PI / 4));
                _OCamera.Width = 500;
                if (resetLights) UpdateLights();
                Target = Center;
            }
        }

        public void ClearGroundPlane()
        {
            // Delegates to ClearGroundPlanes.
            ClearGroundPlanes();
        }

        public void ClearGroundPlanes()
        {
            // Backward loop that removes every GroundPlane, including the walls built by
            // CreateSolidBox.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is GroundPlane)
                {
                    this.Children.RemoveAt(i);
                }
            }
        }

        public void AddGroundPlane(Point3D ll, Point3D ur, double offset, System.Windows.Media.Color color, double thickness)
        {
            //Used to add a simple plane to viewport
            if (thickness == 0)
            {
                // A zero thickness builds a single flat quad at y = 0, and the Y values of ll and
                // ur are ignored. ll and ur are structs passed by value, so growing them by offset
                // does not change the caller's points.
                if (ll.X > ur.X || ll.Z > ur.Z)
                {
                    // The corners must satisfy ll.X <= ur.X and ll.Z <= ur.Z; equal values pass.
                    throw new System.ArgumentException("Lower left point must be less than upper right point");
                }

                // Each side grows by offset: ll (0,0,0) and ur (100,0,50) with offset 10 span x
                // -10..110 and z -10..60.
                ll.X -= offset;
                ll.Z -= offset;
                ur.X += offset;
                ur.Z += offset;
                GroundPlane _groundPlane = new GroundPlane();
                GeometryModel3D model = new GeometryModel3D();
                MeshGeometry3D geom = new MeshGeometry3D();
                geom.Positions.Add(new Point3D(ll.X, 0, ll.Z));
                geom.Positions.Add(new Point3D(ur.X, 0, ll.Z));
                geom.Positions.Add(new Point3D(ll.X, 0, ur.Z));
                geom.Positions.Add(new Point3D(ur.X, 0, ur.Z));
                geom.Normals.Add(new Vector3D(0, 1, 0));
                geom.Normals.Add(new Vector3D(0, 1, 0));
                geom.Normals.Add(new Vector3D(0, 1, 0));
                geom.Normals.Add(new Vector3D(0, 1, 0));
                geom.TextureCoordinates.Add(new Point(0, 1));
                geom.TextureCoordinates.Add(new Point(1, 1));
                geom.TextureCoordinates.Add(new Point(0, 0));
                geom.TextureCoordinates.Add(new Point(1, 0));
                // Triangles 0-2-1 and 1-2-3 wind so their front face points to +Y, matching the
                // normals, so the plane is seen from above.
                geom.TriangleIndices.Add(0);
                geom.TriangleIndices.Add(2);
                geom.TriangleIndices.Add(1);
                geom.TriangleIndices.Add(1);
                geom.TriangleIndices.Add(2);
                geom.TriangleIndices.Add(3);
                model.Geometry = geom;
                SolidColorBrush s = new SolidColorBrush(color);
                model.Material = new DiffuseMaterial(s);
                _groundPlane.Content = model;
                this.Children.Add(_groundPlane);
            }
            else
            {
                //Adds a solid box made of planes
                List<GroundPlane> gpl = CreateSolidBox(ll, ur, thickness, offset, color);
                // A nonzero thickness builds a colored top at y = 0 with white walls reaching down
                // to -thickness, and each piece is added as its own child.
                foreach (GroundPlane gp in gpl)
                {
                    this.Children.Add(gp);
                }
            }
        }
        public void AddTexturedGroundPlane(string path, Point3D ll, Point3D ur, double offset, System.Windows.Media.Color color, string textureName)
        {
            // This first value appears only in the error message, if an exception occurs before
            // the real path is built below.
            string textName = path + "IMAGES\\textureName";
            try
            {
                if (ll.X > ur.X || ll.Z > ur.Z)
                {
                    throw new System.ArgumentException("Lower left point must be less than upper right point");
                }

                ll.X -= offset;
                ll.Z -= offset;
                ur.X += offset;
                ur.Z += offset;
                GroundPlane _groundPlane = new GroundPlane();
                GeometryModel3D model = new GeometryModel3D();
                MeshGeometry3D geom = new MeshGeometry3D();
                geom.Positions.Add(new Point3D(ll.X, 0, ll.Z));
                geom.Positions.Add(new Point3D(ur.X, 0, ll.Z));
                geom.Positions.Add(new Point3D(ll.X, 0, ur.Z));
                geom.Positions.Add(new Point3D(ur.X, 0, ur.Z));
                geom.Normals.Add(new Vector3D(0, 1, 0));
                geom.Normals.Add(new Vector3D(0, 1, 0));
                geom.Normals.Add(new Vector3D(0, 1, 0));
                geom.Normals.Add(new Vector3D(0, 1, 0));
                geom.TextureCoordinates.Add(new Point(0, 1));
                geom.TextureCoordinates.Add(new Point(1, 1));
                geom.TextureCoordinates.Add(new Point(0, 0));
                geom.TextureCoordinates.Add(new Point(1, 0));
                geom.TriangleIndices.Add(0);
                geom.TriangleIndices.Add(2);
                geom.TriangleIndices.Add(1);
                geom.TriangleIndices.Add(1);
                geom.TriangleIndices.Add(2);
                geom.TriangleIndices.Add(3);
                model.Geometry = geom;

                double xLen = model.Bounds.SizeX;
                double zLen = model.Bounds.SizeZ;

                DiffuseMaterial material = new DiffuseMaterial();
                ImageBrush bmb = new ImageBrush();
                // The file is expected in an IMAGES folder inside path, so path must end with a
                // separator.
                textName = path + "IMAGES\\" + textureName;
                if (System.IO.File.Exists(textName))
                {
                    bmb.ImageSource = new BitmapImage(new Uri(textName, UriKind.Absolute));
                    bmb.TileMode = TileMode.Tile;
                    int scaling = 100;
                    // Tiles are sized relative to the plane bounds so that each covers 100 world
                    // units. A plane 400 units wide gets a viewport width of 100/400 = 0.25,
                    // giving four tiles across.
                    bmb.Viewport = new Rect(0, 0, (1 / (xLen / scaling)), (1 / (zLen / scaling)));
                    bmb.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;

                    material.Brush = bmb;
                    model.Material = material;
                }
                else
                    System.Windows.MessageBox.Show("TexturePath Invalid:" + textName);

                // When the file is missing, a message is shown and the plane is still added,
                // without any material.
                _groundPlane.Content = model;
                this.Children.Add(_groundPlane);
            }
            catch
            {
                // Any failure, including the corner check above, ends here with a message, and no
                // plane is added.
                System.Windows.MessageBox.Show("TexturePath Invalid:" + textName);
            }

        }
        #endregion

        #region Private Methods     
        private static List<GroundPlane> CreateSolidBox(Point3D ll, Point3D ur, double height, double offset, System.Windows.Media.Color color)
        {
            //Method creates a large bounding box made of GeometryModel3D
            List<GroundPlane> lGroundPlanes = new List<GroundPlane>();

            // Builds five GroundPlane pieces: a top quad at y = 0 and four walls from y = -height
            // to 0, along z = ur.Z, z = ll.Z, x = ll.X and x = ur.X. Because they are
            // GroundPlanes, ClearGroundPlanes removes them, Extents skips them, and clicking them
            // clears the selection.
            if (ll.X > ur.X || ll.Z > ur.Z)
            {
                throw new System.ArgumentException("Lower left point must be less than upper right point");
            }

            ll.X -= offset;
            ll.Z -= offset;
            ur.X += offset;
            ur.Z += offset;
            SolidColorBrush s = new SolidColorBrush(Colors.White);
            SolidColorBrush s2 = new SolidColorBrush(color);

            // Group plane
            GroundPlane _groundPlane = new GroundPlane();
            GeometryModel3D model = new GeometryModel3D();
            MeshGeometry3D geom = new MeshGeometry3D();
            geom.Positions.Add(new Point3D(ll.X, 0, ll.Z));
            geom.Positions.Add(new Point3D(ur.X, 0, ll.Z));
            geom.Positions.Add(new Point3D(ll.X, 0, ur.Z));
            geom.Positions.Add(new Point3D(ur.X, 0, ur.Z));
            geom.Normals.Add(new Vector3D(0, 1, 0));
            geom.Normals.Add(new Vector3D(0, 1, 0));
            geom.Normals.Add(new Vector3D(0, 1, 0));
            geom.Normals.Add(new Vector3D(0, 1, 0));
            geom.TextureCoordinates.Add(new Point(0, 1));
            geom.TextureCoordinates.Add(new Point(1, 1));
            geom.TextureCoordinates.Add(new Point(0, 0));
            geom.TextureCoordinates.Add(new Point(1, 0));
            geom.TriangleIndices.Add(0);
            geom.TriangleIndices.Add(2);
            geom.TriangleIndices.Add(1);
            geom.TriangleIndices.Add(1);
            geom.TriangleIndices.Add(2);
            geom.TriangleIndices.Add(3);
            model.Geometry = geom;
            // Only the top uses the caller's color; all four walls use the white brush s.
            model.Material = new DiffuseMaterial(s2);
            _groundPlane.Content = model;
            lGroundPlanes.Add(_groundPlane);

            // Left plane
            GroundPlane _groundPlane1 = new GroundPlane();
            GeometryModel3D model1 = new GeometryModel3D();
            MeshGeometry3D geom1 = new MeshGeometry3D();
            geom1.Positions.Add(new Point3D(ll.X, -height, ur.Z));
            geom1.Positions.Add(new Point3D(ur.X, -height, ur.Z));
            geom1.Positions.Add(new Point3D(ll.X, 0, ur.Z));
            geom1.Positions.Add(new Point3D(ur.X, 0, ur.Z));
            geom1.Normals.Add(new Vector3D(0, 1, 0));
            geom1.Normals.Add(new Vector3D(0, 1, 0));
            geom1.Normals.Add(new Vector3D(0, 1, 0));
            geom1.Normals.Add(new Vector3D(0, 1, 0));
            geom1.TextureCoordinates.Add(new Point(0, 1));
            geom1.TextureCoordinates.Add(new Point(1, 1));
            geom1.TextureCoordinates.Add(new Point(0, 0));
            geom1.TextureCoordinates.Add(new Point(1, 0));
            // Listing this wall as 1-3-0 and 0-3-2 gives it a front face toward +Z, away from the
            // box. The other walls' orders likewise face -Z, -X and +X, so every wall is seen from
            // outside.
            geom1.TriangleIndices.Add(1);
            geom1.TriangleIndices.Add(3);
            geom1.TriangleIndices.Add(0);
            geom1.TriangleIndices.Add(0);
            geom1.TriangleIndices.Add(3);
            geom1.TriangleIndices.Add(2);
            SolidColorBrush s3 = new SolidColorBrush(Colors.Green);
            model1.Geometry = geom1;
            model1.Material = new DiffuseMaterial(s);
            _groundPlane1.Content = model1;
            lGroundPlanes.Add(_groundPlane1);

            // Back plane
            GroundPlane _groundPlane2 = new GroundPlane();
            GeometryModel3D model2 = new GeometryModel3D();
            MeshGeometry3D geom2 = new MeshGeometry3D();
            geom2.Positions.Add(new Point3D(ll.X, -height, ll.Z));
            geom2.Positions.Add(new Point3D(ur.X, -height, ll.Z));
            geom2.Positions.Add(new Point3D(ll.X, 0, ll.Z));
            geom2.Positions.Add(new Point3D(ur.X, 0, ll.Z));
            geom2.Normals.Add(new Vector3D(0, 1, 0));
            geom2.Normals.Add(new Vector3D(0, 1, 0));
            geom2.Normals.Add(new Vector3D(0, 1, 0));
            geom2.Normals.Add(new Vector3D(0, 1, 0));
            geom2.TextureCoordinates.Add(new Point(0, 1));
            geom2.TextureCoordinates.Add(new Point(1, 1));
            geom2.TextureCoordinates.Add(new Point(0, 0));
            geom2.TextureCoordinates.Add(new Point(1, 0));
            geom2.TriangleIndices.Add(0);
            geom2.TriangleIndices.Add(2);
            geom2.TriangleIndices.Add(1);
            geom2.TriangleIndices.Add(1);
            geom2.TriangleIndices.Add(2);
            geom2.TriangleIndices.Add(3);
            SolidColorBrush s4 = new SolidColorBrush(Colors.Orange);
            model2.Geometry = geom2;
            model2.Material = new DiffuseMaterial(s);
            _groundPlane2.Content = model2;
            lGroundPlanes.Add(_groundPlane2);

            // Right plane
            GroundPlane _groundPlane3 = new GroundPlane();
            GeometryModel3D model3 = new GeometryModel3D();
            MeshGeometry3D geom3 = new MeshGeometry3D();
            geom3.Positions.Add(new Point3D(ll.X, -height, ur.Z));
            geom3.Positions.Add(new Point3D(ll.X, -height, ll.Z));
            geom3.Positions.Add(new Point3D(ll.X, 0, ur.Z));
            geom3.Positions.Add(new Point3D(ll.X, 0, ll.Z));
            geom3.Normals.Add(new Vector3D(0, 1, 0));
            geom3.Normals.Add(new Vector3D(0, 1, 0));
            geom3.Normals.Add(new Vector3D(0, 1, 0));
            geom3.Normals.Add(new Vector3D(0, 1, 0));
            geom3.TextureCoordinates.Add(new Point(0, 1));
            geom3.TextureCoordinates.Add(new Point(1, 1));
            geom3.TextureCoordinates.Add(new Point(0, 0));
            geom3.TextureCoordinates.Add(new Point(1, 0));
            geom3.TriangleIndices.Add(0);
            geom3.TriangleIndices.Add(2);
            geom3.TriangleIndices.Add(1);
            geom3.TriangleIndices.Add(1);
            geom3.TriangleIndices.Add(2);
            geom3.TriangleIndices.Add(3);
            SolidColorBrush s5 = new SolidColorBrush(Colors.Salmon);
            model3.Geometry = geom3;
            model3.Material = new DiffuseMaterial(s);
            _groundPlane3.Content = model3;
            lGroundPlanes.Add(_groundPlane3);

            // Front plane
            GroundPlane _groundPlane4 = new GroundPlane();
            GeometryModel3D model4 = new GeometryModel3D();
            MeshGeometry3D geom4 = new MeshGeometry3D();
            geom4.Positions.Add(new Point3D(ur.X, -height, ll.Z));
            geom4.Positions.Add(new Point3D(ur.X, -height, ur.Z));
            geom4.Positions.Add(new Point3D(ur.X, 0, ll.Z));
            geom4.Positions.Add(new Point3D(ur.X, 0, ur.Z));
            geom4.Normals.Add(new Vector3D(0, 1, 0));
            geom4.Normals.Add(new Vector3D(0, 1, 0));
            geom4.Normals.Add(new Vector3D(0, 1, 0));
            geom4.Normals.Add(new Vector3D(0, 1, 0));
            geom4.TextureCoordinates.Add(new Point(0, 1));
            geom4.TextureCoordinates.Add(new Point(1, 1));
            geom4.TextureCoordinates.Add(new Point(0, 0));
            geom4.TextureCoordinates.Add(new Point(1, 0));
            geom4.TriangleIndices.Add(0);
            geom4.TriangleIndices.Add(2);
            geom4.TriangleIndices.Add(1);
            geom4.TriangleIndices.Add(1);
            geom4.TriangleIndices.Add(2);
            geom4.TriangleIndices.Add(3);
            SolidColorBrush s6 = new SolidColorBrush(Colors.DeepSkyBlue);
            model4.Geometry = geom4;
            model4.Material = new DiffuseMaterial(s);
            _groundPlane4.Content = model4;
            lGroundPlanes.Add(_groundPlane4);

            return lGroundPlanes;
        }
        private static WireLines CreateWireBox(Rect3D bounds, int thickness, System.Windows.Media.Color BoxColor, bool fullsize)
        {
            Point3DCollection points = new Point3DCollection();
            // Bottom edges are lifted to at least 0.01, so a model reaching below ground is boxed
            // from just above y = 0. A bounds.Y of -5 gives 0.01; a bounds.Y of 3 gives 3. With
            // fullsize, bottomTop uses the real bounds.Y and the color is forced to LightGreen.
            double bottom = Math.Max(.01, bounds.Y);
            double top = bounds.Y;

            double bottomTop = (fullsize) ? top : bottom;

            // Points are listed as start and end pairs, one pair per edge: four bottom edges, then
            // four top edges, then the four verticals, 24 points in all.
            points.Add(new Point3D(bounds.X, bottomTop, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bottomTop, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bottomTop, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bottomTop, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bottomTop, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bottomTop, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bottomTop, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bottomTop, bounds.Z));

            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));

            points.Add(new Point3D(bounds.X, bottomTop, bounds.Z));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bottomTop, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bottomTop, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bottomTop, bounds.Z + bounds.SizeZ));
            points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            WireLines wl = new WireLines();
            wl.Lines = points;
            wl.Color = (fullsize) ? System.Windows.Media.Colors.LightGreen : BoxColor;
            wl.Thickness = thickness;

            return wl;

        }
        private WireLines CreateLineLeader(Data_Structures.Component2D comp2D, Rect3D bounds, double textOffset, int thickness, System.Windows.Media.Color BoxColor, out Point3D TbCenter)
        {
            Point3DCollection points = new Point3DCollection();
            WireLines wl = new WireLines();
            TbCenter = new Point3D();
            // Picks a top corner by the rounded azimuth and draws two segments from it. The first
            // goes up 5 and out 5 along X, the second a further 5 along X, and TbCenter is the end
            // point plus textOffset. A rounded azimuth of 0 or 180 matches no branch: Lines stays
            // unset and TbCenter stays at the origin.
            double rotY = Math.Round(RotationAngle, 0);
            if (rotY >= 90 && rotY <= 179)
            {
                //XFront
                double top = bounds.Y + bounds.SizeY;
                // For bounds at the origin of size (10,8,6) seen at 135, the segments run (10,8,6)
                // to (15,13,6) and (15,13,6) to (20,13,6), and TbCenter is (20,13,6).
                points.Add(new Point3D(bounds.X + bounds.SizeX, top, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X + bounds.SizeX + 5, top + 5, bounds.Z + bounds.SizeZ));

                points.Add(new Point3D(bounds.X + bounds.SizeX + 5, top + 5, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X + bounds.SizeX + 10, top + 5, bounds.Z + bounds.SizeZ));

                wl.Lines = points;
                wl.Color = BoxColor;
                wl.Thickness = thickness;
                TbCenter = new Point3D(bounds.X + bounds.SizeX + 10 + textOffset, top + 5, bounds.Z + bounds.SizeZ);
            }
            else if (rotY >= -180 && rotY <= -091)
            {
                //X BACK
                double top = bounds.Y + bounds.SizeY;
                points.Add(new Point3D(bounds.X, top, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X - 5, top + 5, bounds.Z + bounds.SizeZ));

                points.Add(new Point3D(bounds.X - 5, top + 5, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X - 10, top + 5, bounds.Z + bounds.SizeZ));

                wl.Lines = points;
                wl.Color = BoxColor;
                wl.Thickness = thickness;
                TbCenter = new Point3D(bounds.X - 10 - textOffset, top + 5, bounds.Z + bounds.SizeZ);
            }
            else if (rotY >= 001 && rotY <= 090)
            {
                //Z Front
                double top = bounds.Y + bounds.SizeY;
                points.Add(new Point3D(bounds.X + bounds.SizeX, top, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX + 5, top + 5, bounds.Z));

                points.Add(new Point3D(bounds.X + bounds.SizeX + 5, top + 5, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX + 10, top + 5, bounds.Z));

                wl.Lines = points;
                wl.Color = BoxColor;
                wl.Thickness = thickness;
                TbCenter = new Point3D(bounds.X + bounds.SizeX + 10 + textOffset, top + 5, bounds.Z);
            }
            else if (rotY <= -001 && rotY >= -090)//SW Back 
            {
                double top = bounds.Y + bounds.SizeY;
                points.Add(new Point3D(bounds.X, top, bounds.Z));
                points.Add(new Point3D(bounds.X - 5, top + 5, bounds.Z));

                points.Add(new Point3D(bounds.X - 5, top + 5, bounds.Z));
                points.Add(new Point3D(bounds.X - 10, top + 5, bounds.Z));

                wl.Lines = points;
                wl.Color = BoxColor;
                wl.Thickness = thickness;
                TbCenter = new Point3D(bounds.X - 10 - textOffset, top + 5, bounds.Z);
            }


            return wl;
        }
        private List<ModelVisual3D> CreateDimTextBoxes(Data_Structures.Component2D comp2D, Rect3D bounds, Rect3D FullBounds)
        {
            List<ModelVisual3D> lmat = new List<ModelVisual3D>();
            // Returns size labels 3 units tall: red for X, blue for Y and green for Z. Families
            // containing "Post Caps" get none. Posts and other families use separate placement
            // tables, chosen by the rounded azimuth.
            double height = 3;
            // The blue label shows SizeY unless the below-ground case further down replaces it.
            double Yvalue = bounds.SizeY;
            if (comp2D != null && !comp2D.Family.Contains("Post Caps"))
            {
                // Bottom center of the placed bounds. The exact 0 and 180 cases rotate points and
                // labels about it.
                Point3D center = new Point3D(bounds.X + (bounds.SizeX / 2), bounds.Y, bounds.Z + (bounds.SizeZ / 2));
                if (comp2D.Family.Contains("Posts"))
                {
                    Point3D RedPoint, BluePoint, GreenPoint;
                    RedPoint = new Point3D(); BluePoint = new Point3D(); GreenPoint = new Point3D();
                    // RotationAngle already lies in -180..180, so % 360 leaves it unchanged.
                    double rotY = Math.Round(RotationAngle % 360, 0);

                    if (rotY >= 90 && rotY < 180)
                    {

                        double x = bounds.X + (bounds.SizeX);
                        double y = bounds.Y;
                        double z = bounds.Z + (bounds.SizeZ);

                        // Points sit 0.30 outside the relevant face and 2 above the bottom, so the
                        // labels float just off the box.
                        RedPoint = new Point3D(x - bounds.SizeX / 2, y + 2, z + bounds.SizeZ / 2 - 2);
                        BluePoint = new Point3D(x, y + bounds.SizeY / 2, z + .30);
                        GreenPoint = new Point3D(x + (.30), y + 2, z - (bounds.SizeZ / 2));
                    }
                    else if (rotY == 180)
                    {
                        double x = bounds.X + (bounds.SizeX);
                        double y = bounds.Y;
                        double z = bounds.Z + (bounds.SizeZ);

                        // At exactly 180 the points start as in the 90..179 case and are turned
                        // -90 degrees about Y around the bottom center. At exactly 0 the blue
                        // point starts on the -X side and the turn is +90.
                        double rot = -90;

                        RedPoint = new Point3D(x - bounds.SizeX / 2, y + 2, z + bounds.SizeZ / 2 - 2);
                        BluePoint = new Point3D(x, y + bounds.SizeY / 2, z + .30);
                        GreenPoint = new Point3D(x + (.3), y + 2, z - (bounds.SizeZ / 2));

                        if (rot != 0)
                        {
                            RedPoint = GetRotatedPoint(RedPoint, center, new Vector3D(0, 1, 0), rot);
                            BluePoint = GetRotatedPoint(BluePoint, center, new Vector3D(0, 1, 0), rot);
                            GreenPoint = GetRotatedPoint(GreenPoint, center, new Vector3D(0, 1, 0), rot);
                        }
                    }
                    else if (rotY == 0)
                    {
                        double x = bounds.X + (bounds.SizeX);
                        double y = bounds.Y;
                        double z = bounds.Z + (bounds.SizeZ);

                        double rot = 90;

                        RedPoint = new Point3D(x - bounds.SizeX / 2, y + 2, z + bounds.SizeZ / 2 - 2);
                        BluePoint = new Point3D(x - bounds.SizeX, y + bounds.SizeY / 2, z + .30);
                        GreenPoint = new Point3D(x + (.30), y + 2, z - (bounds.SizeZ / 2));

                        if (rot != 0)
                        {
                            RedPoint = GetRotatedPoint(RedPoint, center, new Vector3D(0, 1, 0), rot);
                            BluePoint = GetRotatedPoint(BluePoint, center, new Vector3D(0, 1, 0), rot);
                            GreenPoint = GetRotatedPoint(GreenPoint, center, new Vector3D(0, 1, 0), rot);
                        }
                    }
                    else if (rotY >= -181 && rotY <= -91)
                    {
                        double x = bounds.X;
                        double y = bounds.Y;
                        double z = bounds.Z + (bounds.SizeZ);

                        RedPoint = new Point3D(x + (bounds.SizeX / 2), y + 2, z - (bounds.SizeZ) - .30);
                        BluePoint = new Point3D(x, y + bounds.SizeY / 2, z - (bounds.SizeZ) - .30);
                        GreenPoint = new Point3D(x - (.30), y + 2, z - (bounds.SizeZ / 2));
                    }
                    else if (rotY >= 001 && rotY <= 090)
                    {
                        double x = bounds.X + (bounds.SizeX);
                        double y = bounds.Y;
                        double z = bounds.Z;

                        RedPoint = new Point3D(x - (bounds.SizeX / 2), y + 2, z + (bounds.SizeZ) + .30);
                        BluePoint = new Point3D(x, y + bounds.SizeY / 2, z + (bounds.SizeZ) + .30);
                        GreenPoint = new Point3D(x + (.30), y + 2, z + (bounds.SizeZ / 2));
                    }
                    else if (rotY <= -001 && rotY >= -090)//SW Back 
                    {
                        double x = bounds.X;
                        double y = bounds.Y;
                        double z = bounds.Z;

                        RedPoint = new Point3D(x + (bounds.SizeX / 2), y + 2, z - .30);
                        BluePoint = new Point3D(x, y + bounds.SizeY / 2, z - .30);
                        GreenPoint = new Point3D(x - (.30), y + 2, z + (bounds.SizeZ / 2));
                    }
                    //End degrees check here
                    if (rotY == 0)
                    {
                        //Distance between all axis red, blue, and green
                        ModelVisual3D tb2 = CreateTextLabel3D(Math.Round(bounds.SizeY, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.White, Brushes.DeepSkyBlue, true, height, BluePoint, 0, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), true);
                        // At 0 and 180 only the Y label is made, and it is turned ±90 degrees
                        // about Y around the bottom center. Every other azimuth gets all three
                        // labels, with the Z label laid along Z.
                        RotateTransform3D rt3d = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), 90), center);
                        tb2.Transform = rt3d;

                        lmat.Add(tb2);
                    }
                    else if (rotY == 180)
                    {
                        //Distance between all axis red, blue, and green
                        ModelVisual3D tb2 = CreateTextLabel3D(Math.Round(bounds.SizeY, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.White, Brushes.DeepSkyBlue, true, height, BluePoint, 0, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), true);
                        RotateTransform3D rt3d = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), -90), center);
                        tb2.Transform = rt3d;

                        lmat.Add(tb2);
                    }
                    else
                    {
                        //Distance between all axis red, blue, and green
                        ModelVisual3D tb1 = CreateTextLabel3D(Math.Round(bounds.SizeX, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.White, Brushes.Red, true, height, RedPoint, 0, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), false);
                        ModelVisual3D tb2 = CreateTextLabel3D(Math.Round(bounds.SizeY, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.White, Brushes.DeepSkyBlue, true, height, BluePoint, 0, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), true);
                        ModelVisual3D tb3 = CreateTextLabel3D(Math.Round(bounds.SizeZ, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.White, Brushes.Green, true, height, GreenPoint, 0, 0, new Vector3D(0, 0, 1), new Vector3D(0, 1, 0), false);
                        lmat.Add(tb1);
                        lmat.Add(tb2);
                        lmat.Add(tb3);
                    }
                }
                else
                {
                    Point3D RedPoint, BluePoint, GreenPoint;
                    RedPoint = new Point3D(); BluePoint = new Point3D(); GreenPoint = new Point3D();
                    double rotY = Math.Round(RotationAngle, 0);

                    if (rotY >= 90 && rotY < 180)
                    {
                        //X Front or Y Front
                        bool plusYOffset = false;
                        // The 2D rotation is reduced modulo 360, with 270 folded to -90 and -270
                        // to 90. Rotation 270 becomes -90, which differs from 90 and is nonzero,
                        // so plusYOffset moves the blue and green labels to the -X side of the
                        // box. Rotation 90 keeps them on the +X side.
                        double rot = Math.Round(comp2D.Rotation % 360, 0);
                        switch (rot)
                        {
                            case 270:
                                rot = -90;
                                break;
                            case -270:
                                rot = 90;
                                break;
                        }
                        if (rot != 90 && comp2D.Rotation != 0)
                            plusYOffset = true;

                        double x = bounds.X + (bounds.SizeX);
                        double y = bounds.Y;
                        double z = bounds.Z + (bounds.SizeZ);

                        RedPoint = new Point3D(x - (bounds.SizeX / 2), y + 2, z - (.30));
                        if (plusYOffset)
                        {
                            BluePoint = new Point3D(x - (bounds.SizeX), y + bounds.SizeY / 2, z + (.30));
                            GreenPoint = new Point3D(x - (bounds.SizeX) - .30, y + 2, z - (bounds.SizeZ / 2));
                        }
                        else
                        {
                            BluePoint = new Point3D(x, y + bounds.SizeY / 2, z + (.30));
                            GreenPoint = new Point3D(x + (.30), y + 2, z - (bounds.SizeZ / 2));
                        }
                    }
                    else if (rotY == 180)
                    {
                        double x = bounds.X + (bounds.SizeX);
                        double y = bounds.Y;
                        double z = bounds.Z + (bounds.SizeZ);

                        double rot = -90;

                        RedPoint = new Point3D(x - bounds.SizeX / 2, y + 2, z + bounds.SizeZ / 2 - 2);
                        BluePoint = new Point3D(x, y + bounds.SizeY / 2, z + .30);
                        GreenPoint = new Point3D(x + (.3), y + 2, z - (bounds.SizeZ / 2));

                        if (rot != 0)
                        {
                            RedPoint = GetRotatedPoint(RedPoint, center, new Vector3D(0, 1, 0), rot);
                            BluePoint = GetRotatedPoint(BluePoint, center, new Vector3D(0, 1, 0), rot);
                            GreenPoint = GetRotatedPoint(GreenPoint, center, new Vector3D(0, 1, 0), rot);
                        }
                    }
                    else if (rotY == 0)
                    {
                        double x = bounds.X + (bounds.SizeX);
                        double y = bounds.Y;
                        double z = bounds.Z + (bounds.SizeZ);

                        double rot = 90;

                        RedPoint = new Point3D(x - bounds.SizeX / 2, y + 2, z + bounds.SizeZ / 2 - 2);
                        BluePoint = new Point3D(x - bounds.SizeX, y + bounds.SizeY / 2, z + .30);
                        GreenPoint = new Point3D(x + (.30), y + 2, z - (bounds.SizeZ / 2));

                        if (rot != 0)
                        {
                            RedPoint = GetRotatedPoint(RedPoint, center, new Vector3D(0, 1, 0), rot);
                            BluePoint = GetRotatedPoint(BluePoint, center, new Vector3D(0, 1, 0), rot);
                            GreenPoint = GetRotatedPoint(GreenPoint, center, new Vector3D(0, 1, 0), rot);
                        }
                    }
                    else if (rotY >= -180 && rotY <= -91)
                    {
                        bool plusYOffset = false;
                        double rot = Math.Round(comp2D.Rotation % 360, 0);
                        switch (rot)
                        {
                            case 270:
                                rot = -90;
                                break;
                            case -270:
                                rot = 90;
                                break;
                            // This back view also folds -180 to -90, which here counts as the
                            // unshifted case.
                            case -180:
                                rot = -90;
                                break;
                        }
                        // In the back views the unshifted rotation is -90 instead of 90.
                        if (rot != -90 && comp2D.Rotation != 0)
                            plusYOffset = true;
                        //X Front
                        double x = bounds.X;
                        double y = bounds.Y;
                        double z = bounds.Z + (bounds.SizeZ);

                        RedPoint = new Point3D(x + (bounds.SizeX / 2), y + 2, z - (bounds.SizeZ) - 1);
                        if (plusYOffset)
                        {
                            BluePoint = new Point3D(x + (bounds.SizeX), y + bounds.SizeY / 2, z - (bounds.SizeZ) - 1);
                            GreenPoint = new Point3D(x + (bounds.SizeX), y + 2, z - (bounds.SizeZ / 2));
                        }
                        else
                        {
                            BluePoint = new Point3D(x, y + bounds.SizeY / 2, z - (bounds.SizeZ) - 1);
                            GreenPoint = new Point3D(x - (1), y + 2, z - (bounds.SizeZ / 2));
                        }
                    }
                    else if (rotY >= 1 && rotY <= 90)
                    {
                        //Z Front
                        bool plusYOffset = false;
                        double rot = Math.Round(comp2D.Rotation % 360, 0);
                        switch (rot)
                        {
                            case 270:
                                rot = -90;
                                break;
                            case -270:
                                rot = 90;
                                break;
                        }
                        if (rot != 90 && comp2D.Rotation != 0)
                            plusYOffset = true;
                        double x = bounds.X + (bounds.SizeX);
                        double y = bounds.Y;
                        double z = bounds.Z;

                        RedPoint = new Point3D(x - (bounds.SizeX / 2), y + 2, z + (bounds.SizeZ) + .30);
                        if (plusYOffset)
                        {
                            BluePoint = new Point3D(x - (bounds.SizeX), y + bounds.SizeY / 2, z + (bounds.SizeZ) + .30);
                            GreenPoint = new Point3D(x - (bounds.SizeX) - .30, y + 2, z + (bounds.SizeZ / 2));
                        }
                        else
                        {
                            BluePoint = new Point3D(x, y + bounds.SizeY / 2, z + (bounds.SizeZ) + .30);
                            GreenPoint = new Point3D(x + (.30), y + 2, z + (bounds.SizeZ / 2));
                        }
                    }
                    else if (rotY <= -1 && rotY >= -90)//SW Back 
                    {
                        //X back
                        bool plusYOffset = false;
                        double rot = Math.Round(comp2D.Rotation % 360, 0);
                        switch (rot)
                        {
                            case 270:
                                rot = -90;
                                break;
                            case -270:
                                rot = 90;
                                break;
                        }
                        if (rot != -90 && comp2D.Rotation != 0)
                            plusYOffset = true;

                        double x = bounds.X;
                        double y = bounds.Y;
                        double z = bounds.Z;

                        RedPoint = new Point3D(x + (bounds.SizeX / 2), y + 2, z - .30);
                        if (plusYOffset)
                        {
                            BluePoint = new Point3D(x + (bounds.SizeX), y + bounds.SizeY / 2, z - .30);
                            GreenPoint = new Point3D(x + (bounds.SizeX) + .30, y + 2, z + (bounds.SizeZ / 2));
                        }
                        else
                        {
                            BluePoint = new Point3D(x, y + bounds.SizeY / 2, z - .30);
                            GreenPoint = new Point3D(x - (.30), y + 2, z + (bounds.SizeZ / 2));
                        }
                    }
                    //End degrees check here
                    if (bounds.Y != 0 && bounds.Y < 0 && FullBounds.Y < 0 && FullBounds.Y != bounds.Y && !comp2D.Family.ToUpper().Contains("ROOFS") && !comp2D.Family.ToUpper().Contains("CANOPIES"))
                    {
                        // Applies to a non-roof, non-canopy model whose placed bottom is below
                        // zero and differs from its own content bottom. The three points are
                        // raised by -bounds.Y, and the blue label shows only the height above
                        // ground, SizeY + Y. For Y = -2 and SizeY = 10 the label reads 8, and the
                        // labels are lifted 2 units.
                        double diff = FullBounds.Y > bounds.Y ? Math.Round(FullBounds.Y - bounds.Y, 2) : FullBounds.Y < bounds.Y ? Math.Round(bounds.Y - FullBounds.Y, 2) : bounds.Y;
                        double diff2 = Math.Round(bounds.SizeY + bounds.Y, 2);

                        RedPoint = new Point3D(RedPoint.X, RedPoint.Y - bounds.Y, RedPoint.Z);
                        BluePoint = new Point3D(BluePoint.X, BluePoint.Y - bounds.Y, BluePoint.Z);
                        GreenPoint = new Point3D(GreenPoint.X, GreenPoint.Y - bounds.Y, GreenPoint.Z);

                        Yvalue = diff2;
                    }
                    // Same 0 and 180 rule as for posts, using the possibly corrected Yvalue.
                    if (rotY == 0)
                    {
                        ModelVisual3D tb2 = CreateTextLabel3D(Math.Round(Yvalue, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.White, Brushes.DeepSkyBlue, true, height, BluePoint, 0, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), true);
                        RotateTransform3D rt3d = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), 90), center);
                        tb2.Transform = rt3d;

                        lmat.Add(tb2);
                    }
                    else if (rotY == 180)
                    {
                        //Distance between all axis red, blue, and green
                        ModelVisual3D tb2 = CreateTextLabel3D(Math.Round(Yvalue, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.White, Brushes.DeepSkyBlue, true, height, BluePoint, 0, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), true);
                        RotateTransform3D rt3d = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), -90), center);
                        tb2.Transform = rt3d;

                        lmat.Add(tb2);
                    }
                    else
                    {
                        //Distance between all axis red, blue, and green
                        ModelVisual3D tb1 = CreateTextLabel3D(Math.Round(bounds.SizeX, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultQuoteFont, Brushes.White, Brushes.Red, true, height, RedPoint, 0, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), false);
                        ModelVisual3D tb2 = CreateTextLabel3D(Math.Round(Yvalue, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultOutputFont, Brushes.White, Brushes.DeepSkyBlue, true, height, BluePoint, 0, 0, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), true);
                        ModelVisual3D tb3 = CreateTextLabel3D(Math.Round(bounds.SizeZ, 2).ToString(), Data_Structures.PlayDesignerUserExt.DefaultQuoteFont, Brushes.White, Brushes.Green, true, height, GreenPoint, 0, 0, new Vector3D(0, 0, 1), new Vector3D(0, 1, 0), false);
                        lmat.Add(tb1);
                        lmat.Add(tb2);
                        lmat.Add(tb3);
                    }
                }
            }

            return lmat;
        }
        private Point3D GetRotatedPoint(Point3D rotate, Point3D center, Vector3D up, double i)
        {
            // Rotates a point by i degrees, rounded to whole degrees, about an axis through
            // center. (10,0,0) turned 90 degrees about +Y around the origin ends at (0,0,-10).
            Matrix3D matrix = new Matrix3D();
            Quaternion q = new Quaternion(up, Math.Round(i, 0));
            matrix.RotateAt(q, center);
            return matrix.Transform(rotate);
        }

        public static ModelVisual3D CreateTextLabel3D(string text, string fontfam, Brush foreColor, Brush backColor, bool bDoubleSided, double height, Point3D center, double xAdj, double yAdj, Vector3D over, Vector3D up, bool vertical)
        {
            // xAdj shifts along X and yAdj along Z, whatever the over and up vectors are.
            center = new Point3D(center.X + xAdj, center.Y, center.Z + yAdj);
            double width = 0;
            DiffuseMaterial material = new DiffuseMaterial();
            // Without a visible background, the TextBox goes straight into the brush. With one, a
            // Border with 4-unit rounded corners carries the background behind a transparent
            // TextBox.
            if (backColor == null || backColor == Brushes.Transparent)
            {
                TextBox tb = new TextBox
                {
                    Text = text,
                    BorderThickness = new Thickness(0),
                    IsReadOnly = true,
                    IsHitTestVisible = false,
                    IsTabStop = false,
                    Padding = new Thickness(0)
                };
                if (foreColor != null)
                    tb.Foreground = foreColor;
                if (backColor != null)
                    tb.Background = backColor;
                else
                    tb.Background = Brushes.Transparent;
                tb.FontFamily = new FontFamily(fontfam);
                material.Brush = new VisualBrush(tb);
                // The quad width is estimated as character count times height, not measured: "120"
                // at height 4 is 12 wide.
                width = text.Length * height;
                if (backColor != null && backColor != Brushes.Transparent)
                    tb.Padding = new Thickness(3, 3, 3, 3);
            }
            else
            {
                Border border = new Border { CornerRadius = new CornerRadius(4) };
                TextBox tb = new TextBox
                {
                    Text = text,
                    BorderThickness = new Thickness(0),
                    IsReadOnly = true,
                    IsHitTestVisible = false,
                    IsTabStop = false,
                    Padding = new Thickness(0),
                    Background = Brushes.Transparent
                };
                if (foreColor != null)
                    tb.Foreground = foreColor;
                if (backColor != null)
                    border.Background = backColor;
                else
                    border.Background = Brushes.Transparent;
                tb.FontFamily = new FontFamily(fontfam);
                border.Child = tb;
                material.Brush = new VisualBrush(border);
                width = text.Length * height;
                // In the bordered form, a decimal point takes 4 off the width: "12.5" at height 3
                // gives 12 - 4 = 8.
                if (text.Contains("."))
                    width -= 4;
                if (backColor != null && backColor != Brushes.Transparent)
                    tb.Padding = new Thickness(3, 3, 3, 3);
            }

            double margin = 0.5;
            // p0 is the lower-left corner: half the width back along over, and half of height plus
            // the 0.5 margin down along up. For center (0,0,0), width 8, height 3, over +X and up
            // +Y: p0 is (-4,-1.75,0), p1 (-4,1.75,0), p2 (4,-1.75,0) and p3 (4,1.75,0).
            Point3D p0 = center - width / 2 * over - (height + margin) / 2 * up;
            Point3D p1 = p0 + up * 1 * (height + margin);
            Point3D p2 = p0 + over * width;
            Point3D p3 = p0 + up * 1 * (height + margin) + over * width;

            MeshGeometry3D mg = new MeshGeometry3D();
            mg.Positions = new Point3DCollection();
            mg.Positions.Add(p0);
            mg.Positions.Add(p1);
            mg.Positions.Add(p2);
            mg.Positions.Add(p3);
            // The double-sided copy repeats the four corners so the back face can have its own
            // winding and texture coordinates.
            if (bDoubleSided)
            {
                mg.Positions.Add(p0);
                mg.Positions.Add(p1);
                mg.Positions.Add(p2);
                mg.Positions.Add(p3);
            }

            // Triangles 0-3-1 and 0-2-3 give a front face toward over × up, which is +Z in the
            // example above.
            mg.TriangleIndices.Add(0);
            mg.TriangleIndices.Add(3);
            mg.TriangleIndices.Add(1);
            mg.TriangleIndices.Add(0);
            mg.TriangleIndices.Add(2);
            mg.TriangleIndices.Add(3);
            if (bDoubleSided)
            {
                // The reversed winding, 4-5-7 and 4-7-6, makes these triangles face the opposite
                // way.
                mg.TriangleIndices.Add(4);
                mg.TriangleIndices.Add(5);
                mg.TriangleIndices.Add(7);
                mg.TriangleIndices.Add(4);
                mg.TriangleIndices.Add(7);
                mg.TriangleIndices.Add(6);
            }

            // Texture v runs from 1 at the bottom to 0 at the top, so the text stands upright.
            mg.TextureCoordinates.Add(new Point(0, 1));
            mg.TextureCoordinates.Add(new Point(0, 0));
            mg.TextureCoordinates.Add(new Point(1, 1));
            mg.TextureCoordinates.Add(new Point(1, 0));
            if (bDoubleSided)
            {
                // The back copy mirrors u, so from behind the text reads left to right instead of
                // mirrored.
                mg.TextureCoordinates.Add(new Point(1, 1));
                mg.TextureCoordinates.Add(new Point(1, 0));
                mg.TextureCoordinates.Add(new Point(0, 1));
                mg.TextureCoordinates.Add(new Point(0, 0));
            }

            ModelVisual3D mv3d = new ModelVisual3D();
            mv3d.Content = new GeometryModel3D(mg, material);
            // Vertical labels are turned -90 degrees about Z around their center. This takes +X to
            // -Y, so the text runs downward.
            if (vertical)
            {
                RotateTransform3D rt3d = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -90), center);
                mv3d.Transform = rt3d;
            }
            return mv3d;
        }

        private abstract class RoundMesh3D
        {
            /// <summary>
            /// Base for generated round meshes: setting Radius or Separators stores the value and
            /// recomputes the geometry. Points and TriangleIndices stay null until one of them is
            /// set.
            /// </summary>
            protected Point3DCollection points;
            protected Int32Collection triangleIndices;
            /// <summary>
            /// The countdown length of one quarter of a line.
            /// </summary>
            protected int n = 10;
            /// <summary>
            /// The radius of the circle.
            /// </summary>
            protected int r = 20;
            /// <summary>
            /// Calculates the points and triangleindices collections of the mesh.
            /// </summary>
            protected abstract void CalculateGeometry();
            /// <summary>
            /// Gets or sets the radius of the circle. This property has no limits.
            /// </summary>
            public virtual int Radius
            {
                get { return r; }
                set
                {
                    r = value;
                    CalculateGeometry();
                }
            }
            /// <summary>
            /// Gets or sets the length, in corners, of one quarter of the radius.
            /// </summary>
            public virtual int Separators
            {
                get { return n; }
                set
                {
                    n = value;
                    CalculateGeometry();
                }
            }
            /// <summary>
            /// Gets the points of the mesh.
            /// </summary>
            public Point3DCollection Points
            {
                get { return points; }
            }
            /// <summary>
            /// Gets the triangleindices of the mesh.
            /// </summary>
            public Int32Collection TriangleIndices
            {
                get { return triangleIndices; }
            }
        }
        private class DiscGeometry3D : RoundMesh3D
        {
            protected override void CalculateGeometry()
            {
                // 4n + 4 rim points spaced (π/2)/(n+1) apart cover exactly one full turn; n = 10
                // gives 44 points about 8.18 degrees apart.
                int LineCount = 4 * n + 4;
                points = new Point3DCollection(LineCount + 1);
                triangleIndices = new Int32Collection((LineCount + 1) * 3);

                // Index 0 is the center. Each triangle fans from it to two neighbouring rim
                // points, and the last one wraps back to rim point 1. The disc lies in the x-z
                // plane, with positive angles toward -Z.
                points.Add(new Point3D(0, 0, 0));
                for (int c = 0; c < LineCount; c++)
                {
                    //Pat radians and determine where next point is
                    double pat = (Math.PI / 2) / (n + 1) * c;
                    points.Add(new Point3D(r * Math.Cos(pat), 0, -1 * r * Math.Sin(pat)));
                    triangleIndices.Add(0);
                    triangleIndices.Add(c + 1);
                    triangleIndices.Add(c == LineCount - 1 ? 1 : c + 2);
                }
            }
        }
        private class SphereGeometry3D : RoundMesh3D
        {
            protected override void CalculateGeometry()
            {
                int i;
                // Rings run from -n to n steps of elevation, 2n + 1 in all, each with 4n + 4
                // points. The top and bottom rings stop one step short of the poles. n = 10 gives
                // 21 rings of 44, 924 points.
                double pat = (Math.PI / 2) / (n + 1);
                int LineCount = 4 * n + 4;
                points = new Point3DCollection();
                triangleIndices = new Int32Collection();
                for (i = -1 * n; i <= n; i++)
                {
                    double y = r * Math.Cos(pat * i);
                    double z = r * Math.Sin(pat * i);
                    for (int c = 0; c <= LineCount - 1; c++)
                    {
                        double x = y * Math.Sin(pat * c) * -1;
                        double _y = y * Math.Cos(pat * c);
                        points.Add(new Point3D(_y, z, x));
                    }
                }
                // The poles follow the rings: the top at index LineCount·(2n+1) and the bottom one
                // after it, 924 and 925 when n = 10.
                points.Add(new Point3D(0, r, 0));
                points.Add(new Point3D(0, -1 * r, 0));
                // Each pair of neighbouring rings is joined by two triangles per step, and (c + 1)
                // % LineCount closes the ring.
                for (i = 00; i < 2 * n; i++)
                {
                    for (int c = 0; c < LineCount; c++)
                    {
                        triangleIndices.Add(i * LineCount + c);
                        triangleIndices.Add(i * LineCount + c + LineCount);
                        triangleIndices.Add(i * LineCount + (c + 1) % LineCount + LineCount);
                        triangleIndices.Add(i * LineCount + (c + 1) % LineCount + LineCount);
                        triangleIndices.Add(i * LineCount + (c + 1) % LineCount);
                        triangleIndices.Add(i * LineCount + c);
                    }
                }
                // After the loop, i equals 2n, the last ring, which is fanned to the top pole. The
                // next loop fans ring 0 to the bottom pole.
                for (int c = 0; c < LineCount; c++)
                {
                    triangleIndices.Add(i * LineCount + c);
                    triangleIndices.Add(i * LineCount + (c + 1) % LineCount);
                    triangleIndices.Add(LineCount * (2 * n + 1));
                }
                for (int c = 0; c < LineCount; c++)
                {
                    triangleIndices.Add(c);
                    triangleIndices.Add((c + 1) % LineCount);
                    triangleIndices.Add(LineCount * (2 * n + 1) + 1);
                }
            }
        }

        public class MainWindow : Window
        {
        }

        private static double GetYCorrection(Rect3D bounds)
        {
            // Returns the bottom Y of the bounds when it is negative, else 0: -7.5 gives -7.5, and
            // 2 gives 0.
            Point3DCollection points = new Point3DCollection();
            points.Add(new Point3D(bounds.X, bounds.Y, bounds.Z));
            WireLines wl = new WireLines();
            wl.Lines = points;
            double start = wl.Lines.First().Y;
            if (start < 0)
                return start;
            else
                return 0;
        }

        private static WireLines CreateBox(Rect3D bounds, int thickness, System.Windows.Media.Color BoxColor, bool fullsize, bool top, bool bottom, bool sides, bool all)
        {
            // Like CreateWireBox, but draws only the chosen edge groups, and all turns every group
            // on. Only all uses the caller's color, or LightGreen when fullsize. Top alone is red,
            // bottom alone blue and sides alone orange, each at thickness 3; other combinations
            // keep the WireLines defaults.
            Point3DCollection points = new Point3DCollection();
            // Same 0.01 floor for the bottom as CreateWireBox, with topY holding the real bounds.Y
            // for the fullsize case.
            double bottomY = Math.Max(.01, bounds.Y);
            double topY = bounds.Y;

            if (all)
            {
                top = true;
                bottom = true;
                sides = true;
            }

            if (bottom)
            {
                points.Add(new Point3D(bounds.X, fullsize ? topY : bottomY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, fullsize ? topY : bottomY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, fullsize ? topY : bottomY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, fullsize ? topY : bottomY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X + bounds.SizeX, fullsize ? topY : bottomY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X, fullsize ? topY : bottomY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X, fullsize ? topY : bottomY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X, fullsize ? topY : bottomY, bounds.Z));
            }

            if (top)
            {
                points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));
            }

            if (sides)
            {
                points.Add(new Point3D(bounds.X, fullsize ? topY : bottomY, bounds.Z));
                points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, fullsize ? topY : bottomY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
                points.Add(new Point3D(bounds.X + bounds.SizeX, fullsize ? topY : bottomY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X, fullsize ? topY : bottomY, bounds.Z + bounds.SizeZ));
                points.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            }

            WireLines wl = new WireLines();
            wl.Lines = points;
            if (all)
            {
                wl.Color = (fullsize) ? System.Windows.Media.Colors.LightGreen : BoxColor;
                wl.Thickness = thickness;
            }
            else if (!all && top && !bottom && !sides)
            {
                wl.Color = System.Windows.Media.Colors.Red;
                wl.Thickness = 3;
            }
            else if (!all && !top && bottom && !sides)
            {
                wl.Color = System.Windows.Media.Colors.Blue;
                wl.Thickness = 3;
            }
            else if (!all && !top && !bottom && sides)
            {
                wl.Color = System.Windows.Media.Colors.Orange;
                wl.Thickness = 3;
            }

            return wl;
        }

        protected static Rect3D TransformBounds(Rect3D bounds, Matrix3D transform)
        {
            // Empty bounds pass through unchanged, which lets callers union results for visuals
            // without geometry.
            if (bounds == Rect3D.Empty)
            {
                return bounds;
            }
            else
            {
                double x1 = bounds.X;
                double y1 = bounds.Y;
                double z1 = bounds.Z;
                double x2 = bounds.X + bounds.SizeX;
                double y2 = bounds.Y + bounds.SizeY;
                double z2 = bounds.Z + bounds.SizeZ;

                // All eight corners are transformed because a rotation can move any of them to an
                // extreme.
                Point3D[] corners = new Point3D[]
                {
                    new Point3D(x1, y1, z1),
                    new Point3D(x1, y1, z2),
                    new Point3D(x1, y2, z1),
                    new Point3D(x1, y2, z2),
                    new Point3D(x2, y1, z1),
                    new Point3D(x2, y1, z2),
                    new Point3D(x2, y2, z1),
                    new Point3D(x2, y2, z2),
                };

                // Matrix3D.Transform on an array replaces the points in place.
                transform.Transform(corners);

                Point3D first = corners[0];
                x1 = x2 = first.X;
                y1 = y2 = first.Y;
                z1 = z2 = first.Z;
                for (int i = 1; i < corners.Length; ++i)
                {
                    Point3D pt = corners[i];
                    x1 = Math.Min(x1, pt.X);
                    y1 = Math.Min(y1, pt.Y);
                    z1 = Math.Min(z1, pt.Z);
                    x2 = Math.Max(x2, pt.X);
                    y2 = Math.Max(y2, pt.Y);
                    z2 = Math.Max(z2, pt.Z);
                }

                // The result is the axis-aligned box around the moved corners. (0,0,0) of size
                // (10,2,4) turned 90 degrees about +Y spans x 0..4 and z -10..0, giving
                // Rect3D(0,0,-10, 4,2,10).
                return new Rect3D(x1, y1, z1, x2 - x1, y2 - y1, z2 - z1);
            }
        }
        #endregion
    }
}
