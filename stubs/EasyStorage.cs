// Replacement for EasyStorage (an outside library no registry serves): saves and loads the game's files
// as <SharedSaveDevice.RootDirectory>/<container>/<file> on disk. Tests point RootDirectory at a temporary folder.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public enum Language { English }

    public static class EasyStorageSettings
    {
        public static Language[] SupportedLanguages { get; private set; }

        public static void SetSupportedLanguages(params Language[] languages)
        {
            SupportedLanguages = languages;
        }
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        /// <summary>Whether the device selector should be shown again after the prompt.</summary>
        public bool ShowDeviceSelector { get; set; }
    }

    /// <summary>
    /// One save device shared by all players: a folder on disk.
    /// </summary>
    public class SharedSaveDevice : IGameComponent
    {
        /// <summary>The folder the containers are kept in.</summary>
        public static string RootDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TheDefender2");

        /// <summary>Raised when a device has been chosen and can be used.</summary>
        public event EventHandler DeviceSelected;

        /// <summary>Raised when the prompt to choose a lost device again is closed; a folder is never lost.</summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceReselectPromptClosed;

        public bool IsReady { get; private set; }

        public void Initialize() { }

        /// <summary>There is only the one folder to choose: it is selected at once.</summary>
        public void PromptForDevice()
        {
            Directory.CreateDirectory(RootDirectory);
            IsReady = true;
            if (DeviceSelected != null)
                DeviceSelected(this, EventArgs.Empty);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }

        public void Save(string containerName, string fileName, Action<Stream> saveAction)
        {
            string path = GetPath(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                saveAction(stream);
        }

        public void Load(string containerName, string fileName, Action<Stream> loadAction)
        {
            using (FileStream stream = File.OpenRead(GetPath(containerName, fileName)))
                loadAction(stream);
        }

        private static string GetPath(string containerName, string fileName)
        {
            return Path.Combine(RootDirectory, containerName, fileName);
        }
    }
}
