namespace Basics
{
    /// <summary>
    /// Function delegate to read instance from specified path.
    /// </summary>
    public delegate T FileReader<T>(string FileName);

    /// <summary>
    /// Function delegate to write instance to specified path.
    /// </summary>
    public delegate void FileWriter<T>(T Obj, string FileName);
}
