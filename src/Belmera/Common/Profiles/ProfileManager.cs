using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common.Profiles
{
    // Keeps the players' profiles in ProfilesPath: one file per profile (profile_<hex of the
    // UTF-8 name>.xml, written by DataContractSerializer) and active_profile.txt with the active
    // profile's name. The files are read when a profile is first asked for with a concrete type.
    public class ProfileManager : ApplicationSingleton<ProfileManager>
    {
        private const string ActiveProfileFile = "active_profile.txt";

        private readonly List<PlayerProfile> _profiles = new List<PlayerProfile>();
        private PlayerProfile _activeProfile;
        private bool _loaded;

        public static string ProfilesPath { get; set; }

        public static bool CurrentProfileCorrupted { get; private set; }

        public string ActiveProfileName => _activeProfile?.PlayerName ?? "";

        public T GetActiveProfile<T>() where T : PlayerProfile
        {
            Load(typeof(T));
            return _activeProfile as T;
        }

        // Writes the profile it leaves, activates the named profile (a new one for an unknown name) and writes it.
        public void SetActiveProfile<T>(string name) where T : PlayerProfile, new()
        {
            Load(typeof(T));
            Save();
            _activeProfile = _profiles.Find(p => p.PlayerName == name);
            if (_activeProfile == null)
            {
                _activeProfile = new T { PlayerName = name };
                _profiles.Add(_activeProfile);
            }
            Save();
        }

        public IEnumerable<string> GetProfileNames()
        {
            return _profiles.Select(p => p.PlayerName);
        }

        public void RenameActiveProfile(string name)
        {
            File.Delete(GetProfileFile(_activeProfile.PlayerName));
            _activeProfile.PlayerName = name;
            Save();
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        private static string GetProfileFile(string name)
        {
            return Path.Combine(ProfilesPath, "profile_" + Convert.ToHexString(Encoding.UTF8.GetBytes(name)) + ".xml");
        }

        // Writes the active profile, if there is one.
        private void Save()
        {
            if (_activeProfile == null)
            {
                return;
            }
            Directory.CreateDirectory(ProfilesPath);
            using (FileStream stream = File.Create(GetProfileFile(_activeProfile.PlayerName)))
            {
                new DataContractSerializer(_activeProfile.GetType()).WriteObject(stream, _activeProfile);
            }
            File.WriteAllText(Path.Combine(ProfilesPath, ActiveProfileFile), _activeProfile.PlayerName);
        }

        // The first concrete profile type asked for is the type every file is read as.
        private void Load(Type type)
        {
            if (_loaded || ProfilesPath == null || type.IsAbstract)
            {
                return;
            }
            _loaded = true;
            CurrentProfileCorrupted = false;
            if (!Directory.Exists(ProfilesPath))
            {
                return;
            }
            var serializer = new DataContractSerializer(type);
            foreach (string file in Directory.GetFiles(ProfilesPath, "profile_*.xml"))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(file))
                    {
                        _profiles.Add((PlayerProfile)serializer.ReadObject(stream));
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogError("Can't read the profile " + file + ": " + exception.Message);
                }
            }
            string activeFile = Path.Combine(ProfilesPath, ActiveProfileFile);
            if (!File.Exists(activeFile))
            {
                return;
            }
            string activeName = File.ReadAllText(activeFile);
            _activeProfile = _profiles.Find(p => p.PlayerName == activeName);
            if (_activeProfile == null)
            {
                // The active profile could not be read: the player goes on with a fresh one.
                CurrentProfileCorrupted = true;
                _activeProfile = (PlayerProfile)Activator.CreateInstance(type);
                _activeProfile.PlayerName = activeName;
                _profiles.Add(_activeProfile);
            }
        }
    }
}
