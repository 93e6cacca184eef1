/*
 * Drives the main window, where each user action is a lazily created RelayCommand whose handler
 * works on one shared MainModel and one Preferences object; the constructor loads Preferences from
 * disk and hands it to the model. New scene, load and image import all call ResetScene first and
 * then check whether voxels remain, which tells them the user declined the reset. Saving, loading
 * and backups are delegated to Formatter. Export, preferences and about screens are modal dialogs
 * whose view models are reached through their DataContext. A quitting flag links the normal exit
 * path to the force-quit handler, so the backup prompt is skipped after a confirmed exit.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.Media;
using System.Collections.Generic;

using VoxelBox.Extensions;
using VoxelBox.Models;
using VoxelBox.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using VoxelBox.Utility;
using Microsoft.Win32;

namespace VoxelBox.ViewModel
{
	public class MainViewModel : ViewModelBase
	{
		#region Fields
		private MirrorAxis _selectedMirrorAxis;
		/// <summary>
		/// Set just before a confirmed Shutdown, so that ForceQuitApp then returns without
		/// prompting or saving a backup.
		/// </summary>
		private bool _isQuitting;

		#region Relay Commands
		/// <summary>
		/// Each command is built on the first read of its property and then cached, so bindings
		/// always get the same instance.
		/// </summary>
		private RelayCommand _newSceneCommand;
		private RelayCommand _resetCameraCommand;
		private RelayCommand _resetSceneCommand;
		private RelayCommand _saveSceneCommand;
		private RelayCommand _loadSceneCommand;

		private RelayCommand<MainView> _quitAppCommand;
		private RelayCommand<MainView> _forceQuitAppCommand;
		private RelayCommand _showPreferencesCommand;
		private RelayCommand _showLearnCommand;
		private RelayCommand _showSupportCommand;
		private RelayCommand _showAboutCommand;
		private RelayCommand _exportObjCommand;
		private RelayCommand _exportOvmCommand;

		private RelayCommand _mirrorSceneCommand;
		private RelayCommand<int> _hotkeySelectBrushCommand;
		private RelayCommand _importImageCommand;
		#endregion
		#endregion

		#region Properties
		public enum MirrorAxis { Xaxis, Zaxis, XZaxis }

		/// <summary>
		/// A change notification is raised only when the value differs, so setting the same axis
		/// again is silent.
		/// </summary>
		public MirrorAxis SelectedMirrorAxis {
			get {
				return _selectedMirrorAxis;
			}
			set {
				if (_selectedMirrorAxis != value) {
					_selectedMirrorAxis = value;
					RaisePropertyChanged ("SelectedMirrorAxis");
				}
			}
		}

		private MainModel _mainModel = new MainModel();
		public MainModel MainModel {
			get {
				return _mainModel;
			}
			set {
				if (_mainModel != value) {
					_mainModel = value;
					RaisePropertyChanged ("MainModel");
				}
			}
		}

		/// <summary>
		/// The constructor gives MainModel this same instance, and ShowPreferences copies into it
		/// rather than replacing it.
		/// </summary>
		public Preferences _preferences = new Preferences ();
		public Preferences Preferences {
			get {
				return _preferences;
			}
			set {
				if (_preferences != value) {
					_preferences = value;
					RaisePropertyChanged ("Preferences");
				}
			}
		}

		#region Relay Commands
		public RelayCommand NewSceneCommand {
			get {
				return _newSceneCommand ?? (_newSceneCommand = new RelayCommand (NewScene));
			}
		}
		#endregion
		#endregion

		public MainViewModel ()
		{
			// Preferences are read from disk into the existing object first, so the model receives
			// them already loaded.
			Formatter.LoadPreferences (Preferences);
			MainModel.Preferences = Preferences;
		}

		/// Create a new scene, reset all voxels, prefabs and the color picker.
		private void NewScene()
		{
			// ResetScene leaves the voxels in place if the user answers No, and the count check
			// turns that refusal into an early return. An empty scene passes straight through
			// without any reset, which is why the camera is also reset here.
			ResetScene ();
			if (MainModel.PlacedVoxels.Count > 0) {
				return;
			}

			// Prefabs are reduced to the single default one, which is then selected so
			// SelectedPrefab refers to a label that is still in the list.
			MainModel.PrefabLabels.Clear ();
			MainModel.PrefabLabels.Add (MainModel.GetDefaultPrefab ());
			MainModel.SelectedPrefab = MainModel.PrefabLabels [0];
			MainModel.SavedColors.Clear ();

			ResetCamera ();
		}

		#region Reset camera command
		public RelayCommand ResetCameraCommand {
			get {
				return _resetCameraCommand ?? (_resetCameraCommand = new RelayCommand (ResetCamera));
			}
		}
		private void ResetCamera()
		{
			// ViewCamera must be a PerspectiveCamera; any other camera type makes the cast null,
			// and the next line then throws.
			PerspectiveCamera pCamera = MainModel.ViewCamera as PerspectiveCamera;
			// The camera sits on the diagonal at (15, 14, 15) and looks along (-1, -1, -1), back
			// toward the origin, while the orbit pivot is three units up at (0, 3, 0).
			pCamera.Position = new Point3D (15, 14, 15);
			pCamera.LookDirection = new Vector3D (-1, -1, -1);
			MainModel.OrbitCenter = new Point3D (0, 3, 0);
		}
		#endregion

		#region Reset scene command
		public RelayCommand ResetSceneCommand {
			get {
				return _resetSceneCommand ?? (_resetSceneCommand = new RelayCommand (ResetScene));
			}
		}
		private void ResetScene()
		{
			// Only a non-empty scene is cleared, and only after a Yes; the dialog's default button
			// is No. Prefabs and saved colours are left alone here.
			if (MainModel.PlacedVoxels.Count > 0) {
				if (MessageBoxResult.Yes == MessageBox.Show ("Are you sure you want to reset your scene?\nAll your placed voxels will be lost.", "Reset the scene?", MessageBoxButton.YesNo, MessageBoxImage.Question,MessageBoxResult.No)) {
					// Each voxel's geometry is removed from ModelGroup before the list is emptied,
					// so nothing stays rendered.
					foreach (Voxel voxel in MainModel.PlacedVoxels) {
						MainModel.ModelGroup.Children.Remove (voxel.Geometry);
					}
					MainModel.PlacedVoxels.Clear ();
					// A new list replaces the cleared one, so any code still holding the old list
					// sees it empty.
					MainModel.PlacedVoxels = new List<Voxel> ();
					MainModel.UndoRedoModel.Clear ();
					ResetCamera ();
				}
			}
		}
		#endregion

		#region Save scene command
		public RelayCommand SaveSceneCommand {
			get {
				return _saveSceneCommand ?? (_saveSceneCommand = new RelayCommand (SaveScene));
			}
		}
		private void SaveScene() {
			Formatter.SaveProject (MainModel);
			Formatter.SavePreferences (Preferences);
		}
		#endregion

		#region Load scene command
		public RelayCommand LoadSceneCommand {
			get {
				return _loadSceneCommand ?? ( _loadSceneCommand = new RelayCommand ( LoadScene ) );
			}
		}
		private void LoadScene() {
			// If the user keeps the current scene, nothing is loaded, but the preferences are
			// still reread below.
			ResetScene ();

			if (MainModel.PlacedVoxels.Count <= 0) {
				// The loading steps run only when LoadProject returns true.
				if (Formatter.LoadProject (MainModel)) {
					MainModel.UndoRedoModel.Clear ();

					// A loaded project may hold no prefabs, in which case the default prefab is
					// added so that one is always selected.
					if (MainModel.PrefabLabels.Count > 0) {
						MainModel.SelectedPrefab = MainModel.PrefabLabels [0];
					} else {
						MainModel.PrefabLabels.Add (MainModel.GetDefaultPrefab());
						MainModel.SelectedPrefab = MainModel.PrefabLabels [0];
					}

					// Right after the history is cleared, the loaded voxels are recorded as the
					// first undo state.
					MainModel.UndoRedoModel.SaveUndoAction (MainModel.PlacedVoxels);
				}
			}

			// Preferences are reread into the same object and handed to the model again, as in the
			// constructor.
			Formatter.LoadPreferences (Preferences);
			MainModel.Preferences = Preferences;
		}
		#endregion
		#region Quit application command
		public RelayCommand<MainView> QuitAppCommand {
			get {
				return _quitAppCommand ?? ( _quitAppCommand = new RelayCommand<MainView> ( QuitApp ) );
			}
		}
		private void QuitApp(MainView mv) {
			// The user confirms twice when voxels are placed and once when the scene is empty;
			// both dialogs default to No.
			if (MessageBoxResult.Yes == MessageBox.Show ("Are you sure you want to exit the program?", "Closing...", MessageBoxButton.YesNo, MessageBoxImage.Question,MessageBoxResult.No)) {

				if (MainModel.PlacedVoxels.Count > 0) {
					if (MessageBoxResult.Yes == MessageBox.Show ("You will lose all your unsaved progress.\nQuit the application?", "Closing...", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No)) {
						// The flag is set before Shutdown, so ForceQuitApp returns at once if it
						// runs during the shutdown.
						_isQuitting = true;
						Formatter.SavePreferences (Preferences);
						Application.Current.Shutdown ();
					}
				} else {
					_isQuitting = true;
					Formatter.SavePreferences (Preferences);
					Application.Current.Shutdown ();
				}
			}
		}
		#endregion
		#region Force Quit application command
		public RelayCommand<MainView> ForceQuitAppCommand {
			get {
				return _forceQuitAppCommand ?? (_forceQuitAppCommand = new RelayCommand<MainView> (ForceQuitApp));
			}
		}
		private void ForceQuitApp(MainView mv){
			// Closing follows Shutdown after File > Exit or Esc, which has already asked.
			if (_isQuitting) {
				return;
			}

			// With the warning turned off, a backup is written silently to BaseDirectory +
			// DataDirName + BackupSaveName + "." + ProjectFileType, even if the scene is empty.
			if (Preferences.WarningForceQuit == false) {
				Formatter.SaveProjectWithoutWindow (MainModel, String.Format ("{0}{1}{2}.{3}", AppDomain.CurrentDomain.BaseDirectory, Formatter.DataDirName, Formatter.BackupSaveName, Formatter.ProjectFileType));
				Formatter.SavePreferences (Preferences);
			} else {
				// The prompt appears only when there is something to lose, meaning placed voxels
				// or more than the one default prefab; its default button is Yes.
				if (MainModel.PlacedVoxels.Count > 0 || MainModel.PrefabLabels.Count > 1) {
					if (MessageBoxResult.Yes == MessageBox.Show ("You force-quit the application with an active model or stored prefabs...\nPlease exit the application using the 'File' menu or the ESC hotkey.\n\nDo you wish to create a back-up save?", "Force quit", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.Yes)) {
						Formatter.SaveProjectWithoutWindow (MainModel, String.Format ("{0}{1}{2}.{3}", AppDomain.CurrentDomain.BaseDirectory, Formatter.DataDirName, Formatter.BackupSaveName, Formatter.ProjectFileType));
						// The folder name shown in the message has the backslashes in DataDirName
						// replaced by spaces, and the full path follows on the next line.
						MessageBox.Show (String.Format ("Your backup file is located in the {0} folder:\n{1}", Formatter.DataDirName.Replace ('\\', ' '), String.Format ("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, Formatter.DataDirName)), "Back-up complete", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
					}
				}

				// Preferences are saved whether or not a backup was made.
				Formatter.SavePreferences (Preferences);
			}
		}
		#endregion

		#region Show preference menu
		public RelayCommand ShowPreferencesCommand {
			get {
				return _showPreferencesCommand ?? (_showPreferencesCommand = new RelayCommand(ShowPreferences));
			}
		}
		public void ShowPreferences() {
			PreferencesView PView = new PreferencesView ();
			PreferencesViewModel PViewModel = PView.DataContext as PreferencesViewModel;
			// The dialog's view model receives the current preferences, and they are applied only
			// if the dialog returns true.
			PViewModel.SetEditPreferences (Preferences);

			if (PView.ShowDialog() == true) {
				// CopyFrom updates the shared object in place, so MainModel sees the new values
				// without being given a new object.
				Preferences.CopyFrom (PViewModel.EditPreferences);

				// Field of view and grid opacity are held by the camera and the grid brush, so
				// they are set there directly; this cast assumes a PerspectiveCamera, as
				// ResetCamera does.
				PerspectiveCamera camera = MainModel.ViewCamera as PerspectiveCamera;
				camera.FieldOfView = Preferences.CameraFieldOfView;

				MainModel.GridBrush.Opacity = Preferences.GridOpacity;
			}
		}
		#endregion

		#region Show learn menu
		public RelayCommand ShowLearnCommand {
			get {
				return _showLearnCommand ?? (_showLearnCommand = new RelayCommand(ShowLearn));
			}
		}
		private void ShowLearn() {
			System.Diagnostics.Process.Start("http://www.voxel-author.example");
		}
		#endregion

		#region Show Support menu
		public RelayCommand ShowSupportCommand {
			get {
				return _showSupportCommand ?? (_showSupportCommand = new RelayCommand (ShowSupport));
			}
		}
		private void ShowSupport() {
			// Support and Learn open the same page.
			this.ShowLearn ();
		}
		#endregion

		#region Show about menu
		public RelayCommand ShowAboutCommand {
			get {
				return _showAboutCommand ?? (_showAboutCommand = new RelayCommand(ShowAbout));
			}
		}
		private void ShowAbout() {
			AboutView AView = new AboutView ();

			// The dialog is modal, and its result is not used.
			AView.ShowDialog ();
		}
		#endregion

		#region Export command
		public RelayCommand ExportObjCommand {
			get {
				return _exportObjCommand ?? (_exportObjCommand = new RelayCommand(ExportObj));
			}
		}
		private void ExportObj() {
			// The export dialog receives the scene's PlacedVoxels list and a format index cast
			// from the ExportFormat enum.
			List<Voxel> voxelList = MainModel.PlacedVoxels;

			if (voxelList.Count > 0) {
				OBJExportView objExportView = new OBJExportView ();
				OBJExporterViewModel objExportViewModel = objExportView.DataContext as OBJExporterViewModel;
				objExportViewModel.Exporter.VoxelList = voxelList;
				objExportViewModel.Exporter.SelectedFormatListIndex = (int)ExportFormat.OBJ;

				// The sound and success message appear only when the dialog returns true;
				// cancelling is silent.
				if (objExportView.ShowDialog () == true) {
					SystemSounds.Exclamation.Play();
					MessageBox.Show ("Your model has been sucessfully exported!", "Exporing finished", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			} else {
				MessageBox.Show ("There are no voxels in the scene to export!", "Exporting...", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}
		#endregion

		#region Export as OVM file
		public RelayCommand ExportOvmCommand {
			get {
				return _exportOvmCommand ?? (_exportOvmCommand = new RelayCommand(ExportOvm));
			}
		}
		private void ExportOvm() {
			// Works like ExportObj, except that the preselected format is OVM.
			List<Voxel> voxelList = MainModel.PlacedVoxels;

			if (voxelList.Count > 0) {
				OBJExportView objExportView = new OBJExportView ();
				OBJExporterViewModel objExportViewModel = objExportView.DataContext as OBJExporterViewModel;
				objExportViewModel.Exporter.VoxelList = voxelList;
				objExportViewModel.Exporter.SelectedFormatListIndex = (int)ExportFormat.OVM;

				if (objExportView.ShowDialog () == true) {
					SystemSounds.Exclamation.Play();
					MessageBox.Show ("Your model has been sucessfully exported!", "Exporing finished", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			} else {
				MessageBox.Show ("There are no voxels in the scene to export!", "Exporting...", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}
		#endregion
		#region Mirror Command
		public RelayCommand MirrorSceneCommand {
			get {
				return _mirrorSceneCommand ?? (_mirrorSceneCommand = new RelayCommand (MirrorScene));
			}
		}
		public void MirrorScene() {
			// Going by the cases below, the first flag is set for X and the second for Z, and
			// XZaxis sets both.
			switch (SelectedMirrorAxis) {
			case MirrorAxis.Xaxis:
				_mainModel.MirrorScene (true, false);
				break;
			case MirrorAxis.Zaxis:
				_mainModel.MirrorScene (false, true);
				break;
			case MirrorAxis.XZaxis:
				_mainModel.MirrorScene (true, true);
				break;
			// This branch is reached only by an integer outside the three named values, since an
			// enum variable can hold any int. The axis is reset through the property so the UI is
			// notified.
			default:
				SelectedMirrorAxis = MirrorAxis.Xaxis;
				MessageBox.Show("An error occured during the mirroring process. A false state was triggered.\nState is now set to mirror along the X-axis.", "Mirroring errer", MessageBoxButton.OK, MessageBoxImage.Hand);
				break;
			}
		}
		#endregion

		#region Brush Model commands
		public RelayCommand<int> HotkeySelectBrushCommand {
			get {
				return _hotkeySelectBrushCommand ?? (_hotkeySelectBrushCommand = new RelayCommand<int> (HotkeySelectBrush));
			}
		}
		private void HotkeySelectBrush(int i = 0) {
			// Negative indices are ignored.
			if (i >= 0) {
				// totalBrushes counts the BrushType names; any index equal to or above that count
				// toggles OverrideVoxels instead of choosing a brush.
				int totalBrushes = Enum.GetNames (typeof(BrushType)).Length;

				if (i < totalBrushes) {
					MainModel.SelectedBrushType = (BrushType)totalBrushes;
					// Each in-range index selects the brush with that value, and a value matching
					// none of the listed cases falls back to Default.
					switch ((BrushType)i) {
					case BrushType.Default:
						MainModel.SelectedBrushType = BrushType.Default;
						break;
					case BrushType.Repaint:
						MainModel.SelectedBrushType = BrushType.Repaint;
						break;
					case BrushType.ColorPick:
						MainModel.SelectedBrushType = BrushType.ColorPick;
						break;
					case BrushType.Replace:
						MainModel.SelectedBrushType = BrushType.Replace;
						break;
					case BrushType.Focus:
						MainModel.SelectedBrushType = BrushType.Focus;
						break;
					default:
						MainModel.SelectedBrushType = BrushType.Default;
						break;
					}
				} else {
                    MainModel.OverrideVoxels = (MainModel.OverrideVoxels == false);
				}

			}
		}
		#endregion

		#region Image Import Command
		public RelayCommand ImportImageCommand {
			get {
				return _importImageCommand ?? (_importImageCommand = new RelayCommand (ImportImage));
			}
		}
		private void ImportImage() {
			// The reminder is only informational; the 128 by 128 limit it mentions is checked
			// further down.
			if (Preferences.WarningImageImport) {
				MessageBox.Show (
					String.Format (
						"You are about to import an image and create voxels based on that image.\nAll image files must be of the *.{0} format\n\nThere is a set limit on the amount of pixels ({1}x{2}) ({3}) an image can hold to prevent very large voxel requests.\n\nYou can toggle this reminder on/off in the preference settings menu (F2).", "png", 128, 128, 128 * 128), 
					"Image import warning", 
					MessageBoxButton.OK, 
					MessageBoxImage.Asterisk, 
					MessageBoxResult.OK);
			}

			// As in NewScene, voxels that remain mean the user declined the reset, so the import
			// stops.
			ResetScene ();
			if (MainModel.PlacedVoxels.Count > 0) {
				return;
			}

			OpenFileDialog fileDialog = new OpenFileDialog ();
			fileDialog.DefaultExt = "png";
			// The filter reads "png (.png)|*.PNG"; Windows file matching ignores case, so
			// lowercase .png files are listed too.
			fileDialog.Filter = String.Format ("{0} (.{1})|*.{2}", "png", "png", "PNG");

			if (fileDialog.ShowDialog () == true) {
				BitmapImage image = new BitmapImage (new Uri (fileDialog.FileName));
				int width = image.PixelWidth;
				int height = image.PixelHeight;

				// The limit applies to the total pixel count, not to each side: 256 by 64 is 16384
				// and passes, while 129 by 128 is 16512 and is refused.
				if (width * height > 128 * 128) {
					MessageBox.Show (String.Format ("The selected image was too large.\nThe pixel limit is {0} pixels ({1}x{2}).\n\nThe selected image contained {3} pixels ({4}x{5}).", 128 * 128, 128, 128, width*height, width, height), "Pixel limit reached.", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
					return;
				}

				// Converting to Bgra32 gives four bytes per pixel in blue, green, red, alpha
				// order, which the stride and the byte reads below rely on.
				int stride = image.PixelWidth * 4;
				int size = image.PixelHeight * stride;
				byte[] pixels = new byte[size];
				FormatConvertedBitmap bgraImage = new FormatConvertedBitmap (image, PixelFormats.Bgra32, null, 0);
				bgraImage.CopyPixels (pixels, stride, 0);

				for (int y = 0; y < height; y++) {
					for (int x = 0; x < width; x++) {
						int index = y * stride + 4 * x;

						byte blue = pixels [index++];
						byte green = pixels [index++];
						byte red = pixels [index++];
						byte alpha = pixels [index++];

						// Fully transparent pixels produce no voxel.
						if (alpha > 0) {
							// After negation, tempX is x + 1 - width/2, which centres the image on
							// the origin: for width 4, x 0 gives -1 and x 3 gives 2. Rows map to Z
							// in the same way, and every voxel sits at Y 0.
							int tempX = (width / 2) - x - 1;
							tempX *= -1;
							int tempY = 0;
							int tempZ = (height / 2) - y - 1;
							tempZ *= -1;

							Voxel tempVox = new Voxel (tempX, tempY, tempZ, null);
							// The voxel colour keeps the pixel's alpha.
							tempVox.SetColor(Color.FromArgb (alpha, red, green, blue));
							MainModel.PlacedVoxels.Add (tempVox);
							// The voxel goes both into the list and into ModelGroup, so it is
							// drawn and can later be removed by ResetScene.
							MainModel.ModelGroup.Children.Add (tempVox.Geometry);
						}
					}
				}

				// The whole import is recorded as a single undo step, and then the voxel count
				// display is refreshed.
				MainModel.UndoRedoModel.SaveUndoAction (MainModel.PlacedVoxels);
				MainModel.UpdateVoxelCountText (MainModel.PlacedVoxels.Count);
			}
		}
		#endregion
	}
}
