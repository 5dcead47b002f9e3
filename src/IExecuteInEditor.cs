/// <summary>
/// Lets an object report whether it may run in the editor.
/// </summary>
public interface IExecuteInEditor
{
    bool CanExecuteInEditor();
}
