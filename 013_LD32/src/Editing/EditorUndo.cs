/*
 * An undo snapshot: the scene's level undo state, copies of the layer data and the camera, and the
 * current theme number.
 */
namespace LD32.Editing
{
	public class EditorUndo
	{
		public UndoState LevelUndo;
		public LayerData Data;
		public EditorCamera Camera;
		public int Theme;
		
		public static EditorUndo From(LayerData data, LevelScene level, EditorCamera camera, int theme)
		{
			return new EditorUndo { LevelUndo = level.CreateUndo(), Data = data.Clone(), Camera = camera.Clone(), Theme = theme };
		}
	}
}
