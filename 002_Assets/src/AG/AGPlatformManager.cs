// The makers' platform layer: ready at once here; Persistency keeps saves as files under Application.persistentDataPath.
using System;
using System.IO;
using Ambrosia;
using UnityEngine;

public class AGPlatformManager
{
    /// <summary>
    /// Built on the first read of Instance and returned on every later read.
    /// </summary>
    static AGPlatformManager myInstance;

    public static AGPlatformManager Instance
    {
        get
        {
            if (myInstance == null)
            {
                myInstance = new AGPlatformManager();
            }
            return myInstance;
        }
    }

    public bool IsReady = true;
    public FilePersistency Persistency = new FilePersistency();

    public class FilePersistency
    {
        /// <summary>
        /// Every call here finishes before it returns, so nothing is ever pending.
        /// </summary>
        public bool IsBusy()
        {
            return false;
        }

        /// <summary>
        /// The first item is always true; the second says whether the file exists under the save
        /// folder.
        /// </summary>
        public (bool, bool) ExistsSync(string _path)
        {
            return (true, File.Exists(FullPath(_path)));
        }

        /// <summary>
        /// Returns (false, default) when the file is missing; otherwise the whole file is read as
        /// text and cast, so T must be string or object or the cast throws.
        /// </summary>
        public (bool, T) LoadSync<T>(string _path)
        {
            string path = FullPath(_path);
            if (!File.Exists(path))
            {
                return (false, default(T));
            }
            return (true, (T)(object)File.ReadAllText(path));
        }

        public bool SaveSync(string _path, SaveMetaData _metaData, byte[] _data)
        {
            string path = FullPath(_path);
            // Creates any missing folders first, so a nested path such as slot/a.sav can be
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Null data writes an empty file.
            File.WriteAllBytes(path, _data ?? new byte[0]);
            return true;
        }

        public void Save<T>(object _user, string _path, SaveMetaData _metaData, byte[] _data, Action<bool> _onDone)
        {
            bool done = SaveSync(_path, _metaData, _data);
            if (_onDone != null)
            {
                _onDone(done);
            }
        }

        /// <summary>
        /// Paths are taken relative to Application.persistentDataPath; Path.Combine returns an
        /// already rooted _path unchanged.
        /// </summary>
        string FullPath(string _path)
        {
            return Path.Combine(Application.persistentDataPath, _path);
        }
    }
}
