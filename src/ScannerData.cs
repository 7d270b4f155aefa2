/// <summary>
/// Base for scanner configurations whose Create builds a ScannerBase on an ARManager.
/// </summary>
public abstract class ScannerData : DataBase<ScannerBase, ARManager>
{
}
