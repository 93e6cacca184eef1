/*
 * Holds the state of a voxel editor and exposes it to a WPF view as change-notifying properties
 * and lazily created relay commands. Mouse commands hit-test the Viewport3D and turn hit points
 * into integer grid cells. Depending on SelectedBrushType, a left click places prefab voxels,
 * repaints, picks or replaces colors, or moves OrbitCenter; right click deletes a voxel, and the
 * wheel and middle button move the camera around OrbitCenter. Every edit changes PlacedVoxels and
 * the children of ModelGroup together, then stores a copy of the voxel list in UndoRedoModel,
 * which Undo and Redo later swap back into the scene. LoadScene has to run before the scene and
 * camera commands, because it sets the ModelGroup and ViewCamera they use.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using VoxelBox.Models.Prefabs;
using VoxelBox.Utility;
using VoxelBox.ViewModel;
using VoxelBox.Views;

namespace VoxelBox.Models
{
    /// <summary>
    /// Setters raise PropertyChanged through ObservableObject only when the new value differs, so
    /// assigning the same value again neither notifies bindings nor runs the follow-up work in the
    /// setter.
    /// </summary>
    public class MainModel : ObservableObject {
        #region Public && Private Fields 
        /// <summary>
        /// Size, in device-independent units, of each swatch Rectangle that SaveColor adds to
        /// SavedColors.
        /// </summary>
        public static int ColorRectWidth = 100, ColorRectHeight = 25;
        /// <summary>
        /// Starts as opaque red; it changes whenever a slider, a saved swatch or the color-pick
        /// brush sets SelectedColor.
        /// </summary>
        private Color _selectedColor = Color.FromRgb(255, 0, 0);
        private float _saturation = 1, _intensity = 1, _opacity = 1;
        private ObservableCollection<Rectangle> _savedColors = new ObservableCollection<Rectangle>();
        private ObservableCollection<Prefab> _prefabLabels = new ObservableCollection<Prefab>();
        /// <summary>
        /// Point that ZoomCamera and OrbitCamera move the camera around; the Focus brush moves it
        /// onto a clicked voxel.
        /// </summary>
        public Point3D OrbitCenter = new Point3D(0, 5, 0);
        /// <summary>
        /// Raised with the current PlacedVoxels.Count after placement, deletion, mirroring, undo
        /// and redo; the constructor subscribes UpdateVoxelCountText.
        /// </summary>
        public delegate void UpdateVoxelCount(int i);
        public event UpdateVoxelCount MyVoxelCountEvent;

        private Model3DGroup _modelGroup;
        private BrushType _selectedBrushType;
        private bool _canRemoveColor;
        private float _hue;
        private Rectangle _selectedSavedRectangle;
        private Point3D _hitLocation;
        private Brush _gridBrush;
        private Prefab _selectedPrefab;
        private bool _overrideVoxels;
        /// <summary>
        /// Last cursor position, in window coordinates, that OrbitCamera compares the new position
        /// with to find the drag direction.
        /// </summary>
        private double _oldMiddleMouseButtonDownPosX;
        private double _oldMiddleMouseButtonDownPosY;
        /// <summary>
        /// Every voxel in the scene; each entry's Geometry is also a child of ModelGroup, so edits
        /// have to change both together.
        /// </summary>
        private List<Voxel> _placedVoxels = new List<Voxel>();
        private string _voxelCountText = "Voxel count: --";
        /// <summary>
        /// Raw 3D point hit when the left button went down; SceneLeftClickUp floors it into the
        /// first corner cell of the drag.
        /// </summary>
        private Vector3D _mouseLeftDownStart = new Vector3D(0, 0, 0);
        /// <summary>
        /// Whatever the left-button-down hit test returned, including null; a null here makes the
        /// next left button up do nothing.
        /// </summary>
        private HitTestResult _mouseButtonDownHitTestResult;

        private RelayCommand _undoCommand;
        private RelayCommand _redoCommand;
        private RelayCommand _saveColorCommand;
        private RelayCommand _removeColorCommand;
        private RelayCommand<object> _loadColorCommand;
        private RelayCommand<MouseButtonEventArgs> _sceneLeftClickDownCommand;
        private RelayCommand<MouseButtonEventArgs> _sceneLeftClickUpCommand;
        private RelayCommand<MouseButtonEventArgs> _sceneRightClickCommand;
        private RelayCommand<RoutedEventArgs> _loadModelGroupCommand;
        private RelayCommand<MouseWheelEventArgs> _zoomCameraCommand;
        private RelayCommand<MouseEventArgs> _orbitCameraCommand;
        private RelayCommand<RoutedEventArgs> _loadedPrefabListBoxCommand;
        private RelayCommand _saveAsPrefabCommand;
        private RelayCommand _doubleClickPrefabLabelsCommand;

        #endregion

        #region Properties 
        // Voxel
        public Model3DGroup ModelGroup {
            get { return _modelGroup; }
            set {
                if (_modelGroup != value) {
                    _modelGroup = value;
                    RaisePropertyChanged("ModelGroup");
                    // Assigning the group also reports the current voxel count, so the count text
                    // is refreshed once the scene is loaded.
                    if (MyVoxelCountEvent != null)
                        MyVoxelCountEvent(PlacedVoxels.Count);
                }
            }
        }
        public Camera ViewCamera { get; private set; }
        public BrushType SelectedBrushType {
            get { return _selectedBrushType; }
            set {
                if (_selectedBrushType != value) {
                    _selectedBrushType = value;
                    RaisePropertyChanged("SelectedBrushType");
                }
            }
        }

        // Colors
        public Color SelectedColor {
            get { return _selectedColor; }
            set {
                if (_selectedColor != value) {
                    _selectedColor = value;
                    RaisePropertyChanged("SelectedColor");
                }
            }
        }
        public bool CanRemoveColor {
            get { return _canRemoveColor; }
            set {
                if (_canRemoveColor != value) {
                    _canRemoveColor = value;
                    RaisePropertyChanged("CanRemoveColor");
                }
            }
        }
        public float Hue {
            get { return _hue; }
            set {
                if (_hue != value) {
                    _hue = value;
                    RaisePropertyChanged("Hue");
                    // Each HSV or opacity change rebuilds SelectedColor from all four slider
                    // values, which keeps the color in step with the sliders.
                    SelectedColor = UpdateSelectedColor();
                }
            }
        }
        public float Saturation {
            get { return _saturation; }
            set {
                if (_saturation != value) {
                    _saturation = value;
                    RaisePropertyChanged("Saturation");
                    SelectedColor = UpdateSelectedColor();
                }
            }
        }
        public float Intensity {
            get { return _intensity; }
            set {
                if (_intensity != value) {
                    _intensity = value;
                    RaisePropertyChanged("Intensity");
                    SelectedColor = UpdateSelectedColor();
                }
            }
        }
        public float Opacity {
            get { return _opacity; }
            set {
                if (_opacity != value) {
                    _opacity = value;
                    RaisePropertyChanged("Opacity");
                    SelectedColor = UpdateSelectedColor();
                }
            }
        }
        public ObservableCollection<Rectangle> SavedColors {
            get { return _savedColors; }
            set {
                if (_savedColors != value) {
                    _savedColors = value;
                    RaisePropertyChanged("SavedColors");
                }
            }
        }
        public Rectangle SelectedSavedRectangle {
            get { return _selectedSavedRectangle; }
            set {
                // Null is ignored, and so is a rectangle whose fill color equals the current one,
                // so reselecting an equal swatch does not reset the sliders. Both Fill values are
                // expected to be SolidColorBrush, as SaveColor creates them.
                if (value != null && (_selectedSavedRectangle == null || !(_selectedSavedRectangle.Fill as SolidColorBrush).Color.Equals((value.Fill as SolidColorBrush).Color))) {
                    _selectedSavedRectangle = value;
                    RaisePropertyChanged("SelectedSavedRectangle");
                    Brush newColor = _selectedSavedRectangle.Fill;
                    // SelectedColor is set before the sliders are updated because
                    // UpdateSliderFromColorRect reads it; the slider setters then rebuild
                    // SelectedColor from the HSV values.
                    SelectedColor = (newColor as SolidColorBrush).Color;
                    UpdateSliderFromColorRect();
                }
            }
        }

        // Scene
        public Point3D HitLocation {
            get { return _hitLocation; }
            set {
                if (_hitLocation != value) {
                    _hitLocation = value;
                    RaisePropertyChanged("HitLocation");
                }
            }
        }
        public Brush GridBrush {
            get {
                if (_gridBrush == null) {
                    // The brush is built once, on first read, with Preferences.GridOpacity as it
                    // is at that moment; later changes to that preference do not reach this brush.
                    _gridBrush = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri(@".\Resources\Textures\Grid20x20.png", UriKind.Relative)));
                    _gridBrush.Opacity = Preferences.GridOpacity;
                }
                return _gridBrush;
            }
        }
        public ObservableCollection<Prefab> PrefabLabels {
            get { return _prefabLabels; }
            set {
                if (_prefabLabels != value) {
                    _prefabLabels = value;
                    RaisePropertyChanged("PrefabLabels");
                    // Replacing the prefab list also triggers a refresh of the voxel count text.
                    VoxelCountText = string.Empty;
                }
            }
        }
        public List<Voxel> PlacedVoxels {
            get { return _placedVoxels; }
            set {
                if (_placedVoxels != value) {
                    _placedVoxels = value;
                    RaisePropertyChanged("PlacedVoxels");
                    // Replacing the whole list, as Undo and Redo do, reports the new count; adding
                    // to or removing from the list does not, so the edit methods raise the event
                    // themselves.
                    if (MyVoxelCountEvent != null) {
                        MyVoxelCountEvent(PlacedVoxels.Count);
                    }
                }
            }
        }
        public string VoxelCountText {
            get { return _voxelCountText; }
            set {
                // The assigned value is not used; the setter rebuilds the text from
                // PlacedVoxels.Count and only notifies when that text differs.
                string newText = string.Format("Voxel count: {0}", PlacedVoxels != null ? PlacedVoxels.Count : 45);
                if (this._voxelCountText != newText) {
                    this._voxelCountText = newText;
                    this.RaisePropertyChanged("VoxelCountText");
                }
            }
        }
        public Prefab SelectedPrefab {
            get { return _selectedPrefab; }
            set {
                if (_selectedPrefab != value) {
                    _selectedPrefab = value;
                    RaisePropertyChanged("SelectedPrefab");
                }
            }
        }
        public bool OverrideVoxels {
            get { return _overrideVoxels; }
            set {
                if (_overrideVoxels != value) {
                    _overrideVoxels = value;
                    RaisePropertyChanged("OverrideVoxels");
                }
            }
        }
        /// <summary>
        /// Holds the snapshot history that Undo, Redo and every edit use; it is created in the
        /// constructor.
        /// </summary>
        public UndoRedoModel UndoRedoModel { get; private set; }
        public Preferences Preferences { get; set; }

        #endregion

        #region Constructors 
        public MainModel() {
            UndoRedoModel = new UndoRedoModel();
            // With this subscription every MyVoxelCountEvent call refreshes VoxelCountText.
            this.MyVoxelCountEvent += UpdateVoxelCountText;
            Preferences = new Preferences();
        }

        #endregion

        #region Private Methods 

        #region Undo/Redo

        public RelayCommand UndoCommand {
            get { return _undoCommand ?? (_undoCommand = new RelayCommand(() => Undo())); }
        }
        /// <summary>
        /// UndoRedoModel.Undo returns a fresh list holding the previous snapshot, or null when only
        /// the current state is stored. On success every current geometry is taken out of
        /// ModelGroup before the snapshot's voxels are put in, so no voxel from the undone state
        /// stays visible.
        /// </summary>
        public void Undo() {
            List<Voxel> undoVoxels = UndoRedoModel.Undo();
            if (undoVoxels != null) {
                for (int i = 0; i < PlacedVoxels.Count; i++) {
                    ModelGroup.Children.Remove(PlacedVoxels[i].Geometry);
                }

                PlacedVoxels = undoVoxels;
                foreach (Voxel v in PlacedVoxels) {
                    ModelGroup.Children.Add(v.Geometry);
                }
            }

            // The count is reported even when nothing was undone.
            if (MyVoxelCountEvent != null) {
                MyVoxelCountEvent(PlacedVoxels.Count);
            }
        }

        public RelayCommand RedoCommand {
            get { return _redoCommand ?? (_redoCommand = new RelayCommand(() => Redo())); }
        }
        /// <summary>
        /// Works like Undo in the other direction; the returned list is copied once more before it
        /// becomes PlacedVoxels, so later in-place edits of PlacedVoxels do not reach the list
        /// stored in UndoRedoModel.
        /// </summary>
        public void Redo() {
            List<Voxel> redoVoxels = UndoRedoModel.Redo();

            if (redoVoxels != null) {
                for (int i = 0; i < PlacedVoxels.Count; i++) {
                    ModelGroup.Children.Remove(PlacedVoxels[i].Geometry);
                }


                PlacedVoxels = new List<Voxel>(redoVoxels);
                foreach (Voxel v in PlacedVoxels) {
                    ModelGroup.Children.Add(v.Geometry);
                }
            }

            if (MyVoxelCountEvent != null) {
                MyVoxelCountEvent(PlacedVoxels.Count);
            }
        }

        #endregion

        #region Colors

        /// <summary>
        /// Starts from the current color only to get a Color value; all four channels are then
        /// overwritten. Opacity is expected in 0 to 1: 0.5 gives 127.5, which Convert.ToByte rounds
        /// to the even value 128, while a value such as 1.01 gives 257.55 and makes Convert.ToByte
        /// throw an OverflowException.
        /// </summary>
        private Color UpdateSelectedColor() {
            Color color = SelectedColor;
            Color newColor = Utility.Utility.HSVToRGB(Hue, Saturation, Intensity);
            color.R = newColor.R;
            color.G = newColor.G;
            color.B = newColor.B;
            color.A = Convert.ToByte(255 * Opacity);
            return color;
        }
        /// <summary>
        /// Color bytes are scaled into 0 to 1 for RGBtoHSV, whose result is read as hue, saturation
        /// and value at indexes 0, 1 and 2. Each assignment below runs that property's setter,
        /// which rebuilds SelectedColor, so the last setter that actually changes a value leaves
        /// SelectedColor built from all four new values.
        /// </summary>
        private void UpdateSliderFromColorRect() {
            Color color = SelectedColor;
            var hsv = Utility.Utility.RGBtoHSV(color.R / 255f, color.G / 255f, color.B / 255f);
            Hue = hsv[0];
            Saturation = hsv[1];
            Intensity = hsv[2];
            Opacity = color.A / 255f;
        }

        public RelayCommand SaveColorCommand {
            get { return _saveColorCommand ?? (_saveColorCommand = new RelayCommand(() => SaveColor())); }
        }
        /// <summary>
        /// The duplicate test compares the brushes' string forms, which for SolidColorBrush give
        /// the color in hex including alpha, so the same ARGB color cannot be saved twice even from
        /// different swatch objects.
        /// </summary>
        public void SaveColor() {
            SolidColorBrush brush = new SolidColorBrush(SelectedColor);
            if (SavedColors.Any(color => color.Fill.ToString() == brush.ToString())) {
                MessageBox.Show("This color already exists in your saved colors collection.", "Color saving error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            } else {
                Rectangle rect = new Rectangle();
                rect.Fill = brush;
                rect.Height = ColorRectHeight;
                rect.Width = ColorRectWidth;
                SavedColors.Add(rect);
                CanRemoveColor = SavedColors.Count >= 0;
            }
        }

        public RelayCommand RemoveColorCommand {
            get { return _removeColorCommand ?? (_removeColorCommand = new RelayCommand(() => RemoveColor())); }
        }
        public void RemoveColor() {
            // With no swatches the command only sets CanRemoveColor to false and shows no prompt.
            if (SavedColors.Count == 0) {
                CanRemoveColor = SavedColors.Count > 0;
                return;
            }
            MessageBoxResult result = MessageBox.Show("Are you sure you want to remove this color?", "Removing color", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

            if (result == MessageBoxResult.Yes) {
                // Removes the currently selected swatch; if it is null or no longer in the
                // collection, Remove changes nothing.
                SavedColors.Remove(SelectedSavedRectangle);
                CanRemoveColor = SavedColors.Count > 0;
            }

        }

        public RelayCommand<object> LoadColorCommand {
            get { return _loadColorCommand ?? (_loadColorCommand = new RelayCommand<object>(LoadColor)); }
        }
        public void LoadColor(object arg) {
            MessageBox.Show("load color command", ":)");
        }

        #endregion

        #region Scene Interaction

        public RelayCommand<MouseButtonEventArgs> SceneLeftClickDownCommand {
            get { return _sceneLeftClickDownCommand ?? (_sceneLeftClickDownCommand = new RelayCommand<MouseButtonEventArgs>(SceneLeftClickDown)); }
        }
        /// <summary>
        /// The hit test result is stored before it is checked, so pressing over empty space leaves
        /// null behind and the matching button up is ignored.
        /// </summary>
        public void SceneLeftClickDown(MouseButtonEventArgs args) {
            Viewport3D vp3d = args.Source as Viewport3D;
            if (vp3d == null)
                return;

            Point p = args.GetPosition(vp3d);
            HitTestResult hit = VisualTreeHelper.HitTest(vp3d, p);
            _mouseButtonDownHitTestResult = hit;
            if (hit == null)
                return;
            // Only hits on mesh geometry carry a 3D point; any other hit keeps the previous start
            // point.
            RayMeshGeometry3DHitTestResult result = hit as RayMeshGeometry3DHitTestResult;
            if (result == null)
                return;
            _mouseLeftDownStart.X = result.PointHit.X;
            _mouseLeftDownStart.Y = result.PointHit.Y;
            _mouseLeftDownStart.Z = result.PointHit.Z;
        }

        public RelayCommand<MouseButtonEventArgs> SceneLeftClickUpCommand {
            get { return _sceneLeftClickUpCommand ?? (_sceneLeftClickUpCommand = new RelayCommand<MouseButtonEventArgs>(SceneLeftClickUp)); }
        }
        public void SceneLeftClickUp(MouseButtonEventArgs args) {
            // Placement needs a selected prefab and a left-button-down that hit something; without
            // either the release does nothing.
            if (SelectedPrefab == null || _mouseButtonDownHitTestResult == null)
                return;

            Viewport3D vp3d = args.Source as Viewport3D;
            if (vp3d == null)
                return;

            Point p = args.GetPosition(vp3d);
            HitTestResult hit = VisualTreeHelper.HitTest(vp3d, p);
            if (hit == null)
                return;
            RayMeshGeometry3DHitTestResult result = hit as RayMeshGeometry3DHitTestResult;
            if (result == null)
                return;
            // Y gets a small upward nudge before flooring so a hit just under a whole number maps
            // to the cell above it: a Y of 0.9995 becomes 1.0005 and floors to 1, while without
            // the nudge it would floor to 0. X and Z are floored without it.
            double hackOffset = 0.001;

            //Setting up the mouse down click and up click coordinates
            int x1 = (int)Math.Floor(_mouseLeftDownStart.X);
            int y1 = (int)Math.Floor(_mouseLeftDownStart.Y + hackOffset);
            int z1 = (int)Math.Floor(_mouseLeftDownStart.Z);

            int x2 = (int)Math.Floor(result.PointHit.X);
            int y2 = (int)Math.Floor(result.PointHit.Y + hackOffset);
            int z2 = (int)Math.Floor(result.PointHit.Z);

            // The two corner cells span a box; for example x1 = 2 and x2 = -1 give diffX = -3 and
            // signX = -1, so the loops visit x = 2, 1, 0, -1. When a difference is zero the sign
            // is -1, but the loop then runs only for i = 0, so the sign has no effect.
            int diffX = x2 - x1;
            int diffY = y2 - y1;
            int diffZ = z2 - z1;

            int signX = diffX > 0 ? 1 : -1;
            int signY = diffY > 0 ? 1 : -1;
            int signZ = diffZ > 0 ? 1 : -1;

            switch (SelectedBrushType) {
                case BrushType.Default:
                    if (Preferences.WarningVoxelBulk) {
                        // The box holds one more cell than the difference on each axis: a drag
                        // from (0,0,0) to (3,0,1) gives 4 * 1 * 2 = 8 placements of the prefab.
                        int value = (Math.Abs(diffX) + 1) * (Math.Abs(diffY) + 1) * (Math.Abs(diffZ) + 1);

                        if (value > Preferences.VoxelBulkThreshold && MessageBox.Show(
                            string.Format("You are about to place {0} voxels, which exceeds your set threshold ({1}).\nYou can alter this threshold in the preference menu (F2).\n\nAre you sure you want to continue?", value, Preferences.VoxelBulkThreshold),
                            "Voxel bulk warning", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No) {
                            // Answering No leaves the switch before the loops, so nothing is
                            // placed and no undo snapshot is saved.
                            break;
                        }
                    }
                    for (int k = 0; k <= Math.Abs(diffZ); k++) {
                        for (int j = 0; j <= Math.Abs(diffY); j++) {
                            for (int i = 0; i <= Math.Abs(diffX); i++) {
                                int holdX = x1 + signX * i;
                                int holdY = y1 + signY * j;
                                int holdZ = z1 + signZ * k;
                                // Place returns the voxels of the prefab positioned at this cell,
                                // so one cell can add several voxels.
                                List<Voxel> placedVoxels = SelectedPrefab.Place(holdX, holdY, holdZ);
                                foreach (var newVoxel in placedVoxels) {
                                    /* If the newVoxel is at or above 0 in the Y axis, check if there already is
                                     * a placed voxel at exactly the same X, Y and Z coordinates. */
                                    if (newVoxel.PositionY >= 0 && PlacedVoxels.Any(placedVoxel => placedVoxel.PositionX == newVoxel.PositionX && placedVoxel.PositionY == newVoxel.PositionY && placedVoxel.PositionZ == newVoxel.PositionZ)) {
                                        /* If the override flag is set, the voxels at that position are removed
                                         * from the group and the new voxel is placed. Otherwise the new voxel is skipped. */
                                        if (OverrideVoxels) {
                                            // The matches are copied with ToList because
                                            // PlacedVoxels is changed inside the loop, which would
                                            // break a live Where enumeration over it.
                                            foreach (var placedVoxel in PlacedVoxels.Where(placedVoxel => placedVoxel.PositionY == newVoxel.PositionY && placedVoxel.PositionX == newVoxel.PositionX && placedVoxel.PositionZ == newVoxel.PositionZ).ToList()) {
                                                ModelGroup.Children.Remove(placedVoxel.Geometry);
                                                PlacedVoxels.Remove(placedVoxel);
                                            }
                                        } else
                                            continue;
                                    }

                                    // Prefabs with FixedColors keep their own voxel colors; all
                                    // others are painted with SelectedColor.
                                    if (!SelectedPrefab.FixedColors) {
                                        newVoxel.SetColor(SelectedColor);
                                    }
                                    PlacedVoxels.Add(newVoxel);
                                    ModelGroup.Children.Add(newVoxel.Geometry);
                                }
                            }
                        }
                    }
                    if (MyVoxelCountEvent != null) {
                        MyVoxelCountEvent(PlacedVoxels.Count);
                    }
                    // One snapshot covers the whole drag, so a single Undo takes back every voxel
                    // it placed.
                    UndoRedoModel.SaveUndoAction(PlacedVoxels);
                    break;


                case BrushType.Repaint:
                    /* If the drag distance is zero on every axis, searches in the PlacedVoxels for
                     * one where the Geometry is the same as the clicked model. If there is one, it changes
                     * the color with the ChangeVoxelColor() method, and breaks out of the loop. */
                    if (diffX == 0 && diffY == 0 && diffZ == 0) {
                        var mouseDownModel3D = result.ModelHit;
                        foreach (var voxel in PlacedVoxels.Where(placedVoxel => placedVoxel.Geometry.Equals(mouseDownModel3D))) {
                            /* Method activated when single clicking with the repaint tool */
                            ChangeVoxelColor(voxel.PositionX, voxel.PositionY, voxel.PositionZ, SelectedColor);
                            // The loop stops after the first match because ChangeVoxelColor
                            // replaces an entry of PlacedVoxels, and advancing the Where
                            // enumeration after that would throw an InvalidOperationException.
                            break;
                        }
                    }
                    /* Otherwise the mouse was dragged. The voxels hit on mouse down and mouse up are looked up,
                     * and if found, their positions are used as the corners of the area to repaint. */
                    else {
                        Voxel firstVoxel = null;
                        if (_mouseButtonDownHitTestResult != null) {
                            //Gets the Voxel that was hit when the mouse button was pressed
                            var hitTestResultOne = _mouseButtonDownHitTestResult as RayMeshGeometry3DHitTestResult;
                            if (hitTestResultOne != null) {
                                var mouseDownModel3D = hitTestResultOne.ModelHit;
                                foreach (var voxel in PlacedVoxels.Where(placedVoxel => placedVoxel.Geometry.Equals(mouseDownModel3D))) {
                                    firstVoxel = voxel;
                                    break;
                                }
                            }
                        }
                        // When the pressed or released point is on a placed voxel, that voxel's
                        // own position becomes the corner of the box; if a lookup finds nothing,
                        // the floored hit point stays as that corner.
                        if (firstVoxel != null) {
                            x1 = firstVoxel.PositionX;
                            y1 = firstVoxel.PositionY;
                            z1 = firstVoxel.PositionZ;
                        }
                        Voxel secondVoxel = null;
                        var mouseUpModel3D = result.ModelHit;
                        foreach (var voxel in PlacedVoxels.Where(placedVoxel => placedVoxel.Geometry.Equals(mouseUpModel3D))) {
                            secondVoxel = voxel;
                            break;
                        }
                        if (secondVoxel != null) {
                            x2 = secondVoxel.PositionX;
                            y2 = secondVoxel.PositionY;
                            z2 = secondVoxel.PositionZ;
                        }

                        /* Because the values has been changed, they need to be recalculated */
                        diffX = x2 - x1;
                        diffY = y2 - y1;
                        diffZ = z2 - z1;

                        signX = diffX > 0 ? 1 : -1;
                        signY = diffY > 0 ? 1 : -1;
                        signZ = diffZ > 0 ? 1 : -1;

                        /* Method activated when the drad values are != 0. In this method, we call the ChangeVoxelColor() function, bypassing the
                         * SelectedPrefab.Place() function, because it is unecasary to create a new voxel, if you are just going to overwrite it.
                         * This limits problem that could occur from overwriting. */
                        for (int k = 0; k <= Math.Abs(diffZ); k++) {
                            for (int j = 0; j <= Math.Abs(diffY); j++) {
                                for (int i = 0; i <= Math.Abs(diffX); i++) {
                                    int holdX = x1 + signX * i;
                                    int holdY = y1 + signY * j;
                                    int holdZ = z1 + signZ * k;

                                    // Cells in the box that hold no voxel are skipped inside
                                    // ChangeVoxelColor, so repainting never adds voxels.
                                    ChangeVoxelColor(holdX, holdY, holdZ, SelectedColor);
                                }
                            }
                        }
                    }
                    // A snapshot is saved for every repaint release, even when no voxel changed
                    // color.
                    UndoRedoModel.SaveUndoAction(PlacedVoxels);
                    break;


                case BrushType.ColorPick:

                    var modelHitColorPick = result.ModelHit;
                    // Every matching voxel overwrites SelectedColor, so the last match wins;
                    // afterwards the sliders are set from SelectedColor even when nothing matched.
                    foreach (var placedVoxel in PlacedVoxels.Where(placedVoxel => placedVoxel.Geometry.Equals(modelHitColorPick))) {
                        SelectedColor = placedVoxel.Color;
                    }
                    UpdateSliderFromColorRect();
                    break;


                case BrushType.Replace:

                    var modelHitReplace = result.ModelHit;
                    Color? clickedColor = null;
                    foreach (var placedVoxel in PlacedVoxels.Where(placedVoxel => placedVoxel.Geometry.Equals(modelHitReplace))) {
                        clickedColor = placedVoxel.Color;
                        break;
                    }
                    // Clicking something that is not a placed voxel ends the Replace brush without
                    // a snapshot.
                    if (clickedColor == null)
                        break;

                    // A copy is enumerated because ChangeVoxelColor replaces entries of
                    // PlacedVoxels, which would break enumeration of the list itself. Every voxel
                    // in the scene whose color equals the clicked one gets SelectedColor.
                    List<Voxel> voxelsList = new List<Voxel>(PlacedVoxels);
                    foreach (var voxel in voxelsList.Where(placedVoxel => placedVoxel.Color.Equals(clickedColor.Value))) {
                        ChangeVoxelColor(voxel.PositionX, voxel.PositionY, voxel.PositionZ, SelectedColor);
                    }
                    UndoRedoModel.SaveUndoAction(PlacedVoxels);
                    break;


                case BrushType.Focus:
                    var hitModelFocusResult = result.ModelHit;

                    foreach (Voxel voxel in PlacedVoxels.Where(placedVoxel => placedVoxel.Geometry.Equals(hitModelFocusResult))) {
                        // The first matching voxel becomes the new orbit center and the method
                        // returns; without a match the center falls back to (0, 3, 0).
                        OrbitCenter = new Point3D(voxel.PositionX, voxel.PositionY, voxel.PositionZ);
                        return;
                    }

                    OrbitCenter = new Point3D(0, 3, 0);
                    break;
                default:
                    MessageBox.Show("An invalid brush type was used!\nResetting the brush type to voxel placement (default).", "Brush type error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // An unknown brush value is reported and reset to Default without placing
                    // anything.
                    SelectedBrushType = BrushType.Default;
                    break;
            }
        }

        /// <summary>
        /// Only the first voxel at the given cell is changed, and nothing happens when none is
        /// there. The copy and PlacedVoxels share indexes because no entry is removed before the
        /// method returns. The voxel is replaced by a new Voxel rather than recolored and its
        /// geometry is swapped in ModelGroup, so undo snapshots holding the old instance keep the
        /// old color.
        /// </summary>
        private void ChangeVoxelColor(int x, int y, int z, Color newColor) {
            List<Voxel> tempVoxelList = new List<Voxel>(PlacedVoxels);
            for (int i = 0; i < tempVoxelList.Count; i++) {

                if (tempVoxelList[i].PositionX == x && tempVoxelList[i].PositionY == y && tempVoxelList[i].PositionZ == z) {
                    ModelGroup.Children.Remove(PlacedVoxels[i].Geometry);
                    PlacedVoxels[i] = new Voxel(tempVoxelList[i].PositionX, tempVoxelList[i].PositionY, tempVoxelList[i].PositionZ, null);
                    PlacedVoxels[i].SetColor(newColor);
                    ModelGroup.Children.Add(PlacedVoxels[i].Geometry);
                    return;
                }
            }
        }

        public RelayCommand<MouseButtonEventArgs> SceneRightClickCommand {
            get { return _sceneRightClickCommand ?? (_sceneRightClickCommand = new RelayCommand<MouseButtonEventArgs>(SceneRightClick)); }
        }
        /// <summary>
        /// Deletes the placed voxel under the cursor; a hit on anything that is not a placed
        /// voxel's geometry finds nothing and changes nothing.
        /// </summary>
        public void SceneRightClick(MouseButtonEventArgs args) {
            Viewport3D vp3d = args.Source as Viewport3D;
            if (vp3d == null)
                return;

            Point p = args.GetPosition(vp3d);
            HitTestResult hit = VisualTreeHelper.HitTest(vp3d, p);

            if (hit == null)
                return;

            RayMeshGeometry3DHitTestResult result = hit as RayMeshGeometry3DHitTestResult;
            if (result == null)
                return;

            GeometryModel3D geomModel = (GeometryModel3D)result.ModelHit;

            // Check any of the placedVoxels if the geom matches the current model
            Voxel toDelete = PlacedVoxels.Find(v => v.Geometry.Equals(geomModel));

            if (toDelete == null)
                return;

            ModelGroup.Children.Remove(geomModel);
            PlacedVoxels.Remove(toDelete);
            if (MyVoxelCountEvent != null) {
                MyVoxelCountEvent(PlacedVoxels.Count);
            }
            // Each deletion saves its own snapshot, so Undo restores one voxel at a time.
            UndoRedoModel.SaveUndoAction(PlacedVoxels);
        }

        #endregion

        #region Camera

        public RelayCommand<RoutedEventArgs> LoadModelGroupCommand {
            get { return _loadModelGroupCommand ?? (_loadModelGroupCommand = new RelayCommand<RoutedEventArgs>(LoadScene)); }
        }
        public void LoadScene(RoutedEventArgs args) {
            Viewport3D viewport = args.Source as Viewport3D;
            if (viewport != null) {
                // Assigning ModelGroup here also fires the first voxel count update.
                ModelGroup = GetModel3DGroup(viewport);
                ViewCamera = viewport.Camera;
            } else {
                MessageBox.Show("Error during scene loading.!\nNO Viewport3D cast possible");
            }
        }
        /// <summary>
        /// Returns the first child found in a viewport 3D that is a model3Dgroup
        /// </summary>
        /// <param name="vp3d">Send in the viewport3D holding the model3Dgroup</param>
        /// <returns>Returns either a model3Dgroup if found or null.</returns>
        private Model3DGroup GetModel3DGroup(Viewport3D vp3d) {
            // The group is found by a fixed path: the viewport's first visual child, then that
            // child's first child, which has to be a ModelVisual3D whose Content is the group.
            DependencyObject obj = VisualTreeHelper.GetChild(vp3d, 0);
            obj = VisualTreeHelper.GetChild(obj, 0);

            ModelVisual3D mv3d = obj as ModelVisual3D;
            return mv3d.Content as Model3DGroup;
        }

        public RelayCommand<MouseWheelEventArgs> ZoomCameraCommand {
            get { return _zoomCameraCommand ?? (_zoomCameraCommand = new RelayCommand<MouseWheelEventArgs>(ZoomCamera)); }
        }
        /// <summary>
        /// The camera moves along the line from OrbitCenter to itself by a fifth of the current
        /// distance: at distance 100 a forward wheel step gives 80 and a backward step gives 120.
        /// Only the sign of Delta matters. The limits are checked before the move, so the distance
        /// can end past them: 6 zooms in to 4.8 and 499 zooms out to 598.8.
        /// </summary>
        public void ZoomCamera(MouseWheelEventArgs args) {
            int delta = args.Delta;
            PerspectiveCamera cam = ViewCamera as PerspectiveCamera;
            double factor = 0.2;
            Vector3D lookDir = Point3D.Subtract(cam.Position, OrbitCenter);

            if (delta > 0 && lookDir.Length > 5) {
                cam.Position = Point3D.Subtract(cam.Position, lookDir * factor);
            } else if (delta < 0 && lookDir.Length < 500) {
                cam.Position = Point3D.Add(cam.Position, lookDir * factor);
            }
        }

        public RelayCommand<MouseEventArgs> OrbitCameraCommand {
            get { return _orbitCameraCommand ?? (_orbitCameraCommand = new RelayCommand<MouseEventArgs>(OrbitCamera)); }
        }
        /// <summary>
        /// Acts only while the middle button is held. Each call moves the camera one fixed step per
        /// axis, scaled by the sensitivity preferences, in the direction the cursor moved since the
        /// stored position; how far the cursor moved does not change the step.
        /// </summary>
        public void OrbitCamera(MouseEventArgs args) {
            if (args.MiddleButton != MouseButtonState.Pressed) {
                return;
            }

            var cam = (PerspectiveCamera)this.ViewCamera;
            double dXSens = Preferences.CameraSensitivityX;
            double dYSens = Preferences.CameraSensitivityY;

            double oldDistance, newDistance, distDiff;
            Vector3D normalizeVector;
            Vector3D n = Vector3D.CrossProduct(cam.LookDirection, cam.UpDirection);
            Point3D newPos;

            Point newPosition = args.GetPosition(Window.GetWindow(ModelGroup));
            double dX = newPosition.X, dY = newPosition.Y;

            // Moving the cursor right gives moveX = -1 and moving it down gives moveY = 1; no
            // change on an axis gives 0 and no step on that axis.
            int moveX = 0;
            if (dX > _oldMiddleMouseButtonDownPosX) {
                moveX = -1;
            } else if (dX < _oldMiddleMouseButtonDownPosX) {
                moveX = 1;
            }

            int moveY = 0;
            if (dY > _oldMiddleMouseButtonDownPosY) {
                moveY = 1;
            } else if (dY < _oldMiddleMouseButtonDownPosY) {
                moveY = -1;
            }
            Vector3D centerToCamera = Point3D.Subtract(cam.Position, OrbitCenter);
            oldDistance = centerToCamera.Length;
            double height = cam.Position.Y;

            n = Vector3D.CrossProduct(cam.LookDirection, cam.UpDirection);
            // The horizontal step goes along LookDirection × UpDirection, sideways to the view.
            // Such a step moves the camera off the circle around OrbitCenter, so when the distance
            // grows the camera is pulled back toward the center along its old direction by the
            // excess, keeping the orbit radius close to what it was.
            newPos = cam.Position + n * dXSens * moveX;

            centerToCamera = Point3D.Subtract(newPos, OrbitCenter);
            newDistance = centerToCamera.Length;
            if (newDistance > oldDistance) {
                distDiff = newDistance - oldDistance;

                normalizeVector = Point3D.Subtract(cam.Position, OrbitCenter);
                normalizeVector.Normalize();
                cam.Position = newPos - normalizeVector * distDiff;
            }
            // After the sideways step the camera may not end lower than it started.
            if (cam.Position.Y < height) {
                cam.Position = new Point3D(cam.Position.X, height, cam.Position.Z);
            }

            // The camera is re-aimed at OrbitCenter before the vertical step so that step starts
            // from the updated position and view.
            cam.LookDirection = new Vector3D(OrbitCenter.X - cam.Position.X, OrbitCenter.Y - cam.Position.Y, OrbitCenter.Z - cam.Position.Z);

            centerToCamera = Point3D.Subtract(cam.Position, OrbitCenter);
            oldDistance = centerToCamera.Length;

            n = cam.UpDirection;
            newPos = cam.Position + n * dYSens * moveY;

            newDistance = Point3D.Subtract(newPos, OrbitCenter).Length;
            // distDiff is signed here, so the correction along the old center-to-camera direction
            // restores the radius whether the vertical step made it longer or shorter.
            distDiff = newDistance - oldDistance;

            normalizeVector = Point3D.Subtract(cam.Position, OrbitCenter);
            normalizeVector.Normalize();
            cam.Position = newPos - normalizeVector * distDiff;
            cam.LookDirection = new Vector3D(OrbitCenter.X - cam.Position.X, OrbitCenter.Y - cam.Position.Y, OrbitCenter.Z - cam.Position.Z);

            // The stored position changes only when the cursor moved more than 0.1 on that axis,
            // so smaller movements are still compared with the older position on the next call.
            if (Math.Abs(_oldMiddleMouseButtonDownPosX - dX) > 0.1) {
                _oldMiddleMouseButtonDownPosX = dX;
            }

            if (Math.Abs(_oldMiddleMouseButtonDownPosY - dY) > 0.1) {
                _oldMiddleMouseButtonDownPosY = dY;
            }
        }

        #endregion

        #region Prefab Labels

        public RelayCommand<RoutedEventArgs> LoadedPrefabListBoxCommand {
            get { return _loadedPrefabListBoxCommand ?? (_loadedPrefabListBoxCommand = new RelayCommand<RoutedEventArgs>(LoadedPrefabListBox)); }
        }
        /// <summary>
        /// Starts a fresh list holding only the default prefab at index 0, which
        /// DoubleClickPrefabLabels refuses to delete, and selects it so placement has a prefab.
        /// </summary>
        public void LoadedPrefabListBox(RoutedEventArgs args) {
            PrefabLabels = new ObservableCollection<Prefab>();
            Prefab defaultPrefab = GetDefaultPrefab();
            PrefabLabels.Add(defaultPrefab);
            SelectedPrefab = defaultPrefab;
        }

        public RelayCommand SaveAsPrefabCommand {
            get { return _saveAsPrefabCommand ?? (_saveAsPrefabCommand = new RelayCommand(SaveAsPrefab)); }
        }
        /// <summary>
        /// An empty scene is refused. The dialog works on newPrefab.Copy(), and CopyFrom takes its
        /// edits back only when ShowDialog returns true, so cancelling adds nothing to the list.
        /// </summary>
        public void SaveAsPrefab() {
            if (PlacedVoxels.Count <= 0) {
                MessageBox.Show("There are no voxels in the scene to save as a prefab!", "Too few voxels", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            SavePrefabView dlg = new SavePrefabView();
            SavePrefabViewModel savePrefabViewModel = dlg.DataContext as SavePrefabViewModel;
            Prefab newPrefab = new Prefab(new List<Voxel>(PlacedVoxels), "Nameless prefab");
            savePrefabViewModel.EditPrefab = newPrefab.Copy();
            if (dlg.ShowDialog() == true) {
                newPrefab.CopyFrom(savePrefabViewModel.EditPrefab);
                PrefabLabels.Add(newPrefab);
                SelectedPrefab = newPrefab;
            }
        }

        public RelayCommand DoubleClickPrefabLabelsCommand {
            get { return _doubleClickPrefabLabelsCommand ?? (_doubleClickPrefabLabelsCommand = new RelayCommand(DoubleClickPrefabLabels)); }
        }
        /// <summary>
        /// Deletes the selected prefab after confirmation, then selects index 0, the default
        /// prefab.
        /// </summary>
        public void DoubleClickPrefabLabels() {
            if (SelectedPrefab == null)
                return;
            int index = PrefabLabels.IndexOf(SelectedPrefab);
            //return if index is somehow -1
            if (index < 0)
                return;
            //can't delete the default voxel prefab
            if (index == 0) {
                MessageBox.Show("You cannot delete the default voxel prefab!", "Essencial prefab warning", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            MessageBoxResult result = MessageBox.Show(
                string.Format("You are about to delete the following prefab:\n\nName:  {0}\nVoxels: {1}\nFixed colors: {2}\n\nAre you sure you want to delete this prefab?",
                SelectedPrefab.Name, SelectedPrefab.VoxelList.Count, SelectedPrefab.FixedColors ? "True" : "False"), "Deleting prefab", 
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            // Only No cancels; the dialog offers just Yes and No.
            if (result == MessageBoxResult.No)
                return;
            PrefabLabels.Remove(SelectedPrefab);
            SelectedPrefab = PrefabLabels[0];
        }

        #endregion

        #region Misc
        /// <summary>
        /// Updates the voxel text
        /// </summary>
        /// <param name="i">Number of voxels. Takes in the PlaceVoxels.Count as an parameter through the event</param>
        public void UpdateVoxelCountText(int i) {
            VoxelCountText = PlacedVoxels == null ? string.Format("{0}{1}", "Voxel count: ", PlacedVoxels.Count) : string.Format("{0}--", "Voxel count: ");
        }

        /// <summary>
        /// A single voxel at the origin; its magenta color is replaced on placement because
        /// FixedColors is false.
        /// </summary>
        public static Prefab GetDefaultPrefab() {
            Voxel v = new Voxel(0, 0, 0, null);
            v.SetColor(Color.FromRgb(255, 0, 255));
            return new Prefab(v, "Default Voxel") { FixedColors = false };
        }

        /// <summary>
        /// Each voxel's X and/or Z becomes its negated value minus one, so cells pair up as 0 with
        /// -1 and 2 with -3. The loop runs over a copy taken before anything is added, so voxels
        /// created here are not mirrored again in the same call.
        /// </summary>
        public void MirrorScene(bool mirrorX, bool mirrorZ) {
            int modX = mirrorX ? -1 : 1;
            int modZ = mirrorZ ? -1 : 1;

            List<Voxel> tempList = new List<Voxel>(PlacedVoxels);
            foreach (var voxel in tempList) {

                int xPos = voxel.PositionX * modX;
                if (mirrorX)
                    xPos -= 1;

                int zPos = voxel.PositionZ * modZ;
                if (mirrorZ)
                    zPos -= 1;

                // With OverrideVoxels, a voxel that already sat at the mirror position before the
                // call takes the source voxel's color, and no new voxel is created.
                if (OverrideVoxels) {
                    Voxel originalVoxel = tempList.FirstOrDefault(v => v.PositionX == xPos && v.PositionY == voxel.PositionY && v.PositionZ == zPos);
                    if (originalVoxel != null) {
                        originalVoxel.SetColor(voxel.Color);
                        continue;
                    }
                }

                /* If there are no voxels at the mirror points, it creates new ones.*/
                if (PlacedVoxels.All(v => v.PositionX != xPos || v.PositionY != voxel.PositionY || v.PositionZ != zPos)) {
                    Voxel newVoxel = new Voxel(xPos, voxel.PositionY, zPos, null);
                    newVoxel.SetColor(voxel.Color);
                    PlacedVoxels.Add(newVoxel);
                    ModelGroup.Children.Add(newVoxel.Geometry);
                }
            }

            if(MyVoxelCountEvent != null) {
                MyVoxelCountEvent(PlacedVoxels.Count);
            }
            // The whole mirror operation is saved as one undo step.
            UndoRedoModel.SaveUndoAction(PlacedVoxels);
        }

        #endregion

        #endregion
    }
}
