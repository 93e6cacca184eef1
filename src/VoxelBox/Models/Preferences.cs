/*
 * Keeps the user settings as change-notifying properties, with their defaults in the field
 * initialisers. Formatter saves an instance with XmlSerializer and, when loading, reads a fresh
 * instance and passes it to CopyFrom on the existing one. The instance in use is therefore never
 * replaced, and anything bound to it keeps its binding while the loaded values arrive through the
 * normal setters.
 */
using GalaSoft.MvvmLight;

namespace VoxelBox.Models {
    public class Preferences : ObservableObject {
        /// <summary>
        /// These initial values are what a first start keeps when no saved file exists, and also
        /// what XmlSerializer leaves in place for any element missing from a saved file.
        /// </summary>
        private double _cameraFieldOfView = 45;
        private double _gridOpacity = 0.5;
        private int _voxelBulkThreshold = 100;
        private bool _warningVoxelBulk = true;
        private bool _warningForceQuit = true;
        private bool _warningImageImport = true;
        private double _cameraSensitivityX = 0.02;
        private double _cameraSensitivityY = 0.5;

        public double CameraFieldOfView {
            get { return _cameraFieldOfView; }
            set {
                // An exact comparison on doubles, so any difference, however small, counts as a
                // change and raises the event.
                if (_cameraFieldOfView != value) {
                    _cameraFieldOfView = value;
                    RaisePropertyChanged("CameraFieldOfView");
                }
            }
        }
        /// <summary>
        /// Opacity of the grid, from 0 to 1.
        /// </summary>
        public double GridOpacity {
            get { return _gridOpacity; }
            set {
                if (_gridOpacity != value) {
                    _gridOpacity = value;
                    RaisePropertyChanged("GridOpacity");
                }
            }
        }
        public int VoxelBulkThreshold {
            get { return _voxelBulkThreshold; }
            set {
                if (_voxelBulkThreshold != value) {
                    _voxelBulkThreshold = value;
                    RaisePropertyChanged("VoxelBulkThreshold");
                }
            }
        }
        public bool WarningVoxelBulk {
            get { return _warningVoxelBulk; }
            set {
                if (_warningVoxelBulk != value) {
                    _warningVoxelBulk = value;
                    RaisePropertyChanged("WarningVoxelBulk");
                }
            }
        }
        public bool WarningForceQuit {
            get { return _warningForceQuit; }
            set {
                if (_warningForceQuit != value) {
                    _warningForceQuit = value;
                    RaisePropertyChanged("WarningForceQuit");
                }
            }
        }
        public bool WarningImageImport {
            get { return _warningImageImport; }
            set {
                if (_warningImageImport != value) {
                    _warningImageImport = value;
                    RaisePropertyChanged("WarningImageImport");
                }
            }
        }
        public double CameraSensitivityX {
            get { return _cameraSensitivityX; }
            set {
                if (_cameraSensitivityX != value) {
                    _cameraSensitivityX = value;
                    RaisePropertyChanged("CameraSensitivityX");
                }
            }
        }
        public double CameraSensitivityY {
            get { return _cameraSensitivityY; }
            set {
                if (_cameraSensitivityY != value) {
                    _cameraSensitivityY = value;
                    RaisePropertyChanged("CameraSensitivityY");
                }
            }
        }

        /// <summary>
        /// Each value goes through its setter, so only values that differ raise PropertyChanged. A
        /// newly added property must also be copied here, or loading preferences will not restore
        /// it. A null source throws on the first read.
        /// </summary>
        public void CopyFrom(Preferences source) {
            CameraFieldOfView = source.CameraFieldOfView;
            GridOpacity = source.GridOpacity;
            VoxelBulkThreshold = source.VoxelBulkThreshold;
            WarningVoxelBulk = source.WarningVoxelBulk;
            WarningForceQuit = source.WarningForceQuit;
            WarningImageImport = source.WarningImageImport;
            CameraSensitivityX = source.CameraSensitivityX;
            CameraSensitivityY = source.CameraSensitivityY;
        }
    }
}
