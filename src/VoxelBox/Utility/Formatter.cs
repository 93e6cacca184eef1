/*
 * Saves and loads two things as XML. The preferences go to Data\Preferences.xml under the
 * application folder through XmlSerializer. Projects are .vbox files built with LINQ to XML: a
 * Project root holding one Voxels element, then one Prefab element per prefab label carrying Name
 * and FixedColors attributes and its Voxel elements directly. Each voxel is stored as X, Y, Z
 * integers plus a Color string. LoadProject rebuilds the voxels, adds the placed ones' geometry to
 * the scene and replaces the model's voxel and prefab collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using VoxelBox.Models;
using VoxelBox.Models.Prefabs;

namespace VoxelBox.Utility
{
	/// <summary>
	/// Writes and reads the preferences and the project files, as XML.
	/// </summary>
	public static class Formatter
	{
		public const string DataDirName = "Data\\";
		public const string BackupSaveName = "Backup";
		public const string ProjectFileType = "vbox";
		private const string ProjectFilter = "VoxelBox project (*." + ProjectFileType + ")|*." + ProjectFileType;

		private static string DataDirectory {
			get { return Path.Combine (AppDomain.CurrentDomain.BaseDirectory, DataDirName); }
		}

		private static string PreferencesPath {
			get { return Path.Combine (DataDirectory, "Preferences.xml"); }
		}

		public static void SavePreferences(Preferences preferences) {
			// Does nothing if the folder already exists, and is needed before the first save.
			Directory.CreateDirectory (DataDirectory);
			using (FileStream stream = File.Create (PreferencesPath)) {
				new XmlSerializer (typeof(Preferences)).Serialize (stream, preferences);
			}
		}

		/// Fills the preferences from the saved file; without one (the first start) they keep their defaults.
		public static void LoadPreferences(Preferences preferences) {
			if (File.Exists (PreferencesPath)) {
				using (FileStream stream = File.OpenRead (PreferencesPath)) {
					// Deserialized into a separate instance and copied, so the caller's object
					// stays the one in use.
					preferences.CopyFrom ((Preferences)new XmlSerializer (typeof(Preferences)).Deserialize (stream));
				}
			}
		}

		public static void SaveProject(MainModel model) {
			SaveFileDialog fileDialog = new SaveFileDialog ();
			fileDialog.DefaultExt = ProjectFileType;
			fileDialog.Filter = ProjectFilter;

			if (fileDialog.ShowDialog () == true) {
				SaveProjectWithoutWindow (model, fileDialog.FileName);
			}
		}

		public static void SaveProjectWithoutWindow(MainModel model, string path) {
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			// Prefab voxels sit directly inside their Prefab element rather than under a Voxels
			// element, matching how LoadProject reads them.
			new XElement ("Project",
				new XElement ("Voxels", model.PlacedVoxels.Select (VoxelToXml)),
				model.PrefabLabels.Select (prefab => new XElement ("Prefab",
					new XAttribute ("Name", prefab.Name),
					new XAttribute ("FixedColors", prefab.FixedColors),
					prefab.VoxelList.Select (VoxelToXml)))).Save (path);
		}

		/// Returns false when no file was chosen.
		public static bool LoadProject(MainModel model) {
			OpenFileDialog fileDialog = new OpenFileDialog ();
			fileDialog.Filter = ProjectFilter;

			if (fileDialog.ShowDialog () != true) {
				return false;
			}

			XElement project = XElement.Load (fileDialog.FileName);
			// Expects the layout SaveProjectWithoutWindow writes, with a Voxels element under the
			// root.
			List<Voxel> voxels = project.Element ("Voxels").Elements ("Voxel").Select (VoxelFromXml).ToList ();
			foreach (Voxel voxel in voxels) {
				// Only placed voxels are added to the scene; prefab voxels are not, and existing
				// children are not removed here.
				model.ModelGroup.Children.Add (voxel.Geometry);
			}
			model.PlacedVoxels = voxels;
			model.PrefabLabels = new ObservableCollection<Prefab> (project.Elements ("Prefab").Select (prefab =>
				new Prefab (prefab.Elements ("Voxel").Select (VoxelFromXml).ToList (), (string)prefab.Attribute ("Name")) {
					FixedColors = (bool)prefab.Attribute ("FixedColors")
				}));
			return true;
		}

		private static XElement VoxelToXml(Voxel voxel) {
			return new XElement ("Voxel",
				new XAttribute ("X", voxel.PositionX),
				new XAttribute ("Y", voxel.PositionY),
				new XAttribute ("Z", voxel.PositionZ),
				new XAttribute ("Color", voxel.Color.ToString ()));
		}

		private static Voxel VoxelFromXml(XElement element) {
			// The Voxel constructor does not read its camera argument, so null is passed.
			Voxel voxel = new Voxel ((int)element.Attribute ("X"), (int)element.Attribute ("Y"), (int)element.Attribute ("Z"), null);
			voxel.SetColor ((Color)ColorConverter.ConvertFromString ((string)element.Attribute ("Color")));
			return voxel;
		}
	}
}
