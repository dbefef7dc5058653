// Stand-in for Microsoft.Xna.Framework.Storage, the console's storage device. It does the real
// work on this machine: a container is a folder under the user's local application data folder
// (XDG_DATA_HOME or ~/.local/share here), created when missing.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), titleName));
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path;

        public StorageContainer(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public void Dispose()
        {
        }
    }
}
