// Stand-in for PCLExt.FileStorage (not served by any registry). Only the members the built code calls, on
// System.IO: a folder from a path, its files, a file from a path, and the Base types the app derives from.
// Path is kept beside Name, as the app's own file classes need it to read the file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PCLExt.FileStorage.Files;

namespace PCLExt.FileStorage
{
    public interface IFile
    {
        string Name { get; }

        string Path { get; }
    }

    public interface IFolder
    {
        IList<IFile> GetFiles(string searchPattern = "*");
    }

    public abstract class BaseFile : IFile
    {
        readonly IFile _file;

        protected BaseFile(IFile file)
        {
            _file = file;
        }

        public string Name => _file.Name;

        public string Path => _file.Path;
    }

    public abstract class BaseFolder : IFolder
    {
        readonly IFolder _folder;

        protected BaseFolder(IFolder folder)
        {
            _folder = folder;
        }

        public IList<IFile> GetFiles(string searchPattern = "*")
        {
            return _folder.GetFiles(searchPattern);
        }
    }
}

namespace PCLExt.FileStorage.Files
{
    public class FileFromPath : BaseFile
    {
        public FileFromPath(string path) : base(new SystemFile(path))
        {
        }

        sealed class SystemFile : IFile
        {
            public SystemFile(string path)
            {
                Path = path;
            }

            public string Name => System.IO.Path.GetFileName(Path);

            public string Path { get; }
        }
    }
}

namespace PCLExt.FileStorage.Folders
{
    public class FolderFromPath : BaseFolder
    {
        public FolderFromPath(string path) : base(new SystemFolder(path))
        {
        }

        sealed class SystemFolder : IFolder
        {
            readonly string _path;

            public SystemFolder(string path)
            {
                _path = path;
            }

            public IList<IFile> GetFiles(string searchPattern = "*")
            {
                return Directory.GetFiles(_path, searchPattern).Select(f => (IFile)new FileFromPath(f)).ToList();
            }
        }
    }
}
