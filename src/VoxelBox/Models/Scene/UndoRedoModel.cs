/*
 * Keeps the edit history as voxel-list snapshots in two lists used as stacks, with index 0 as the
 * top. UndoStack[0] is the current scene and starts as one empty snapshot, so undo stops at an
 * empty scene. Undo moves the top to RedoStack and returns a copy of the new top, Redo moves it
 * back, and SaveUndoAction pushes a copy and clears RedoStack. Only the lists are copied, not the
 * voxels in them.
 */
using System.Collections.Generic;

namespace VoxelBox.Models
{
    public class UndoRedoModel
    {
        public List<List<Voxel>> UndoStack { get; private set; }
        public List<List<Voxel>> RedoStack { get; private set; }
        public int UndoIndex { get; private set; }
        public int RedoIndex { get; private set; }

        public List<List<Voxel>> TempPlayerModel { get; private set; }

        public UndoRedoModel()
        {
            UndoStack = new List<List<Voxel>>();
            RedoStack = new List<List<Voxel>>();

            TempPlayerModel = new List<List<Voxel>>();
            UndoIndex = 0;

            UndoStack.Add(new List<Voxel>());
        }

        public List<Voxel> Undo()
        {
            // Fewer than two snapshots means only the current state is stored, so there is nothing
            // earlier to return.
            if (UndoStack.Count < 2)
                return null;

            RedoStack.Insert(0, UndoStack[0]);
            UndoStack.RemoveAt(0);

            return new List<Voxel>(UndoStack[0]);
        }
        public List<Voxel> Redo()
        {
            if (RedoStack.Count == 0)
                return null;

            UndoStack.Insert(0, RedoStack[0]);
            RedoStack.RemoveAt(0);

            return new List<Voxel>(UndoStack[0]);
        }

        public void SaveUndoAction(List<Voxel> voxels)
        {
            RedoStack.Clear();

            UndoStack.Insert(0, new List<Voxel>(voxels));
        }

        public void Clear()
        {
            UndoStack.Clear();
            RedoStack.Clear();
            UndoStack.Add(new List<Voxel>());
        }

        public string UndoStackData()
        {
            string debugNumber = "";

            foreach(List<Voxel> v in UndoStack)
            {
                debugNumber += v.Count + ", ";
            }
            return "UndoStack{" + debugNumber + "} :: UndoIndex: " + UndoIndex + " :: RedoIndex: " + RedoIndex + "\n";
        }

        public string RedoStackData()
        {
            string debugNumber = "";

            foreach (List<Voxel> v in RedoStack)
            {
                debugNumber += v.Count + ", ";
            }
            return "RedoStack{" + debugNumber + "} :: UndoIndex: " + UndoIndex + " :: RedoIndex: " + RedoIndex + "\n";
        }
    }
}
