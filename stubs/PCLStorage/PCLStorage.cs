// Stand-in for PCLStorage: FileSystem.Current.LocalStorage is the app's data folder on disk (as on Android,
// Environment.SpecialFolder.Personal), with real file reads and writes.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption { GenerateUniqueName = 0, ReplaceExisting = 1, FailIfExists = 2, OpenIfExists = 3 }
    public enum ExistenceCheckResult { NotFound = 0, FileExists = 1, FolderExists = 2 }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task DeleteAsync();
    }

    /// <summary>
    /// PCLStorage's IFolder also has members such as CreateFolderAsync, GetFilesAsync and
    /// DeleteAsync, and its methods take an optional CancellationToken; this stub's do not.
    /// </summary>
    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DeviceFileSystem();

        sealed class DeviceFileSystem : IFileSystem
        {
            public IFolder LocalStorage => new Folder(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }
    }

    sealed class Folder : IFolder
    {
        public Folder(string path) { Path = path; }
        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        /// <summary>
        /// Does its disk work at once on the calling thread and returns a completed task, whereas
        /// PCLStorage's implementation first moves off the calling thread.
        /// </summary>
        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            Directory.CreateDirectory(Path);
            string path = System.IO.Path.Combine(Path, desiredName);
            if (File.Exists(path))
                switch (option)
                {
                    case CreationCollisionOption.FailIfExists: throw new IOException("File already exists: " + path);
                    case CreationCollisionOption.ReplaceExisting: File.Delete(path); break;
                    case CreationCollisionOption.GenerateUniqueName:
                        for (int n = 2; File.Exists(path); n++)
                            path = System.IO.Path.Combine(Path, System.IO.Path.GetFileNameWithoutExtension(desiredName) + " (" + n + ")" + System.IO.Path.GetExtension(desiredName));
                        break;
                }
            if (!File.Exists(path)) File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult<IFile>(new DiskFile(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path)) throw new FileNotFoundException("File does not exist: " + path);
            return Task.FromResult<IFile>(new DiskFile(path));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }
    }

    sealed class DiskFile : IFile
    {
        public DiskFile(string path) { Path = path; }
        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }
        public Task DeleteAsync() { if (!File.Exists(Path)) throw new FileNotFoundException(Path); File.Delete(Path); return Task.CompletedTask; }
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file) => Task.FromResult(File.ReadAllText(file.Path));
        public static Task WriteAllTextAsync(this IFile file, string contents) { File.WriteAllText(file.Path, contents ?? ""); return Task.CompletedTask; }
    }
}
