/*
 * Edits a working Preferences object for the preferences dialog. SetEditPreferences loads the
 * values. Edits go to EditPreferences and to a separate integer for the bulk threshold. Save
 * writes that threshold back and closes the dialog with true, and Cancel closes it with false.
 * Save is enabled only while the camera field of view and the threshold are in range.
 */
using GalaSoft.MvvmLight;
using System;

using VoxelBox.Models;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;

namespace VoxelBox.ViewModel
{
    public class PreferencesViewModel : ViewModelBase
    {
        private Preferences _editPreferences = new Preferences();
        
        public PreferencesViewModel() { }

        #region Properties

        public Preferences EditPreferences
        {
            get
            {
                return _editPreferences;
            }

            set
            {
                if (_editPreferences != value)
                {
                    _editPreferences = value;
                    RaisePropertyChanged("EditPreferences");
                }
            }
        }

        /// <summary>
        /// Kept apart from EditPreferences.VoxelBulkThreshold and copied back only by Save, so a
        /// cancelled dialog leaves that preference as it was.
        /// </summary>
        int _voxelBulkThresholdText = 0;
        public int VoxelBulkThresholdText
        { 
            get
            {
                return _voxelBulkThresholdText;
            }

            set
            {
                if (_voxelBulkThresholdText != value)
                {
                    _voxelBulkThresholdText = value;
                    RaisePropertyChanged("VoxelBulkThresholdText");
                }
            }
        }

        public string GetGridOpacityPercentText
        {
            get
            {
                // Rounds the opacity fraction to a whole percent using banker's rounding, so 0.375
                // gives "38%" and 0.125 gives "12%". The setter takes no value and only raises a
                // change notification, so bindings read the text again.
                return string.Format("{0}%",
                    (int)Math.Round(EditPreferences.GridOpacity * 100));
            }

            set
            {
                RaisePropertyChanged("GetGridOpacityPercentText");
            }
        }
        #endregion

        #region Functions
        
        public void SetEditPreferences(Preferences pref)
        {
            // CopyFrom fills the existing instance rather than replacing it, so EditPreferences
            // keeps the same reference and its setter raises no notification here.
            this.EditPreferences.CopyFrom(pref);
            this.VoxelBulkThresholdText = EditPreferences.VoxelBulkThreshold;
        }
        #endregion

        #region Commands
        RelayCommand<Window> _cancelCommand;
        public RelayCommand<Window> CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand<Window>(Cancel));
            }
        }
        private void Cancel(Window win)
        {
            win.DialogResult = false;
        }

        private bool CanSave(Window arg)
        {
            if (EditPreferences == null)
            {
                return false;
            }

            // The field of view must lie above 0 and at most 180: 180 passes, 0 fails.
            if (EditPreferences.CameraFieldOfView <= 0 ||
                EditPreferences.CameraFieldOfView > 180)
            {
                return false;
            }

            // The threshold must be 0 to 1000 inclusive, so 1001 disables Save.
            if (VoxelBulkThresholdText < 0 ||
                VoxelBulkThresholdText > 1000)
            {
                return false;
            }

            return true;
        }

        RelayCommand<Window> _saveCommand;
        public RelayCommand<Window> SaveCommand
        {
            get
            {
                return _saveCommand
                    ?? (_saveCommand = new RelayCommand<Window>(Save, CanSave));
            }
        }

        private void Save(Window win)
        {
            this.EditPreferences.VoxelBulkThreshold =
                VoxelBulkThresholdText;

            win.DialogResult = true;
        }

        #endregion
    }
}
