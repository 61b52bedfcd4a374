// Stand-in for AutoCAD (Autodesk.AutoCAD.Interop): preferences, profiles and menu groups of the application.
// The profiles live where AutoCAD keeps them: HKCU\<UserRegistryProductRootKey>\Profiles, whose default value names the active one.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.Interop
{
    public class AcadApplication
    {
        public AcadPreferences Preferences { get; } = new AcadPreferences();

        public AcadMenuGroups MenuGroups { get; } = new AcadMenuGroups();

        /// <summary>
        /// Update does nothing in this stub; in AutoCAD it redraws the application window.
        /// </summary>
        public void Update() { }
    }

    public class AcadMenuGroups : IEnumerable
    {
        internal readonly List<AcadMenuGroup> Groups = new List<AcadMenuGroup>();

        public AcadMenuGroup Load(string menuFileName)
        {
            if (!File.Exists(menuFileName))
                throw new FileNotFoundException("Menu file not found.", menuFileName);
            // The stub names a group after its menu file, while AutoCAD takes the name from inside
            // the menu file, so the two can differ.
            var group = new AcadMenuGroup(this, Path.GetFileNameWithoutExtension(menuFileName));
            Groups.Add(group);
            return group;
        }

        public IEnumerator GetEnumerator() => Groups.ToArray().GetEnumerator();
    }

    public class AcadMenuGroup
    {
        private readonly AcadMenuGroups owner;

        internal AcadMenuGroup(AcadMenuGroups owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; }

        public void Unload() => owner.Groups.Remove(this);
    }

    public interface IAcadPreferences
    {
        AcadPreferencesProfiles Profiles { get; }
    }

    public class AcadPreferences : IAcadPreferences
    {
        public AcadPreferencesProfiles Profiles { get; } = new AcadPreferencesProfiles();

        public AcadPreferencesDisplay Display { get; } = new AcadPreferencesDisplay();
    }

    public class AcadPreferencesDisplay
    {
        public uint TextWinBackgrndColor { get; set; }
        public uint GraphicsWinModelBackgrndColor { get; set; }
        public uint GraphicsWinLayoutBackgrndColor { get; set; }
        public uint ModelCrosshairColor { get; set; }
        public uint LayoutCrosshairColor { get; set; }
    }

    public class AcadPreferencesProfiles
    {
        internal static RegistryKey OpenProfilesKey() =>
            Registry.CurrentUser.CreateSubKey(HostApplicationServices.Current.UserRegistryProductRootKey + @"\Profiles");

        public string ActiveProfile
        {
            get { using (RegistryKey profiles = OpenProfilesKey()) return profiles.GetValue(null) as string; }
            // Setting the active profile here only rewrites the registry default value; AutoCAD
            // also switches the running session to that profile.
            set { using (RegistryKey profiles = OpenProfilesKey()) profiles.SetValue(null, value); }
        }

        public void GetAllProfileNames(out object pNames)
        {
            using (RegistryKey profiles = OpenProfilesKey())
                pNames = profiles.GetSubKeyNames();
        }

        public void CopyProfile(string oldProfileName, string newProfileName)
        {
            using (RegistryKey profiles = OpenProfilesKey())
            using (RegistryKey source = profiles.OpenSubKey(oldProfileName))
            using (RegistryKey target = profiles.CreateSubKey(newProfileName))
                CopyKey(source, target);
        }

        private static void CopyKey(RegistryKey source, RegistryKey target)
        {
            foreach (string name in source.GetValueNames())
                target.SetValue(name, source.GetValue(name), source.GetValueKind(name));
            foreach (string name in source.GetSubKeyNames())
                using (RegistryKey sourceSub = source.OpenSubKey(name))
                using (RegistryKey targetSub = target.CreateSubKey(name))
                    CopyKey(sourceSub, targetSub);
        }

        public void DeleteProfile(string profileName)
        {
            using (RegistryKey profiles = OpenProfilesKey())
                profiles.DeleteSubKeyTree(profileName);
        }
    }
}
