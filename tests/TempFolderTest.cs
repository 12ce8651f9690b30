using System;
using System.IO;

namespace Tests
{
    /// <summary>Gives each test a fresh folder of its own, removed afterwards.</summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected TempFolderTest() => Directory.CreateDirectory(Folder);

        public virtual void Dispose() => Directory.Delete(Folder, true);
    }
}
