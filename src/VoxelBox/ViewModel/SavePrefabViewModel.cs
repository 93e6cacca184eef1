/*
 * Holds the prefab being named in the save dialog. SetEditPrefab replaces the placeholder with a
 * new Prefab built from the source's voxel list, name and fixed colors. Confirm is enabled only
 * while the name is usable and closes the dialog with true. Cancel closes it with false.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VoxelBox.Models.Prefabs;

namespace VoxelBox.ViewModel
{
    public class SavePrefabViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Placeholder until SetEditPrefab runs: one voxel at the origin and an empty name, so the
        /// confirm guard returns false.
        /// </summary>
        Prefab _editPrefab = new Prefab(new Models.Voxel(0, 0, 0, null), "");
        public Prefab EditPrefab
        {
            get
            {
                return _editPrefab;
            }

            set
            {
                if (_editPrefab != value)
                {
                    _editPrefab = value;
                    RaisePropertyChanged("EditPrefab");
                    // VoxelCountText is worked out from EditPrefab, so it is refreshed only when
                    // the prefab is replaced, not when its voxel list changes.
                    RaisePropertyChanged("VoxelCountText");
                }
            }
        }

        public string VoxelCountText
        {
            get
            {
                if(this.EditPrefab == null ||
                    this.EditPrefab.VoxelList == null)
                {
                    return "Voxels: --";
                }

                return string.Format("Voxels: {0}",
                      EditPrefab.VoxelList.Count);
            }
        }
        #endregion

        public SavePrefabViewModel() { }

        public void SetEditPrefab(Prefab source)
        {
            EditPrefab = new Prefab(source.VoxelList, source.Name);
            EditPrefab.VoxelList = source.VoxelList;
            EditPrefab.Name = source.Name;
            EditPrefab.FixedColors = source.FixedColors;
        }
        public bool CanExecuteApplyEdit(Window arg)
        {
            // A blank name such as "  ", or a name equal to Prefab.ErrorName, disables
            // confirmation. Any other name enables it.
            if (string.IsNullOrWhiteSpace(_editPrefab.Name))
            {
                return false;
            }
            if (_editPrefab.Name == Prefab.ErrorName)
            {
                return false;
            }
            return true;
        }

        private RelayCommand<Window> _confirmCommand;
        public RelayCommand<Window> ConfirmCommand
        {
            get
            {
                return _confirmCommand
                    ?? (_confirmCommand = new RelayCommand<Window>(
                                          w => w.DialogResult = true,
                                          CanExecuteApplyEdit));

            }
        }

        private RelayCommand<Window> _cancelCommand;
        public RelayCommand<Window> CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand<Window>(
                                          w => w.DialogResult = false));

            }
        }
    }
}
