// Stand-in for AutoCAD (Autodesk.AutoCAD.Runtime and the host program acad.exe).
// "acad.exe <plug-in dll> <COMMAND>" loads the plug-in and runs the command; "acad.exe /p <profile> ..." activates that profile and exits.
using System;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        /// <summary>
        /// The flags are dropped and only the command name is kept, unlike AutoCAD's attribute,
        /// which exposes them.
        /// </summary>
        public CommandMethodAttribute(string globalName, CommandFlags flags) => GlobalName = globalName;

        public string GlobalName { get; }
    }

    [Flags]
    public enum CommandFlags
    {
        Session = 0x200000
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public static class Host
    {
        public static int Main(string[] args)
        {
            var profiles = new AcadPreferencesProfiles();
            // With /p this stub only records the profile and exits, while acad.exe goes on to
            // start AutoCAD with it.
            if (args.Length >= 2 && args[0] == "/p")
                return Activate(profiles, args[1]);
            if (string.IsNullOrEmpty(profiles.ActiveProfile))
                Activate(profiles, "<<Unnamed Profile>>");
            if (args.Length != 2)
            {
                Console.WriteLine("usage: acad.exe <plug-in dll> <COMMAND> | acad.exe /p <profile> ...");
                return 1;
            }

            Assembly plugin = Assembly.LoadFrom(args[0]);
            Type[] types;
            try
            {
                types = plugin.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            MethodInfo command = types.SelectMany(t => t.GetMethods()).FirstOrDefault(m =>
                string.Equals(m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName, args[1], StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                Console.WriteLine("Unknown command \"" + args[1] + "\".");
                return 1;
            }

            try
            {
                command.Invoke(command.IsStatic ? null : Activator.CreateInstance(command.DeclaringType), null);
                Console.WriteLine();
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("\nError: command " + args[1] + " failed: " + e.InnerException);
                return 1;
            }
        }

        private static int Activate(AcadPreferencesProfiles profiles, string profileName)
        {
            using (var profilesKey = AcadPreferencesProfiles.OpenProfilesKey())
                profilesKey.CreateSubKey(profileName).Dispose();
            profiles.ActiveProfile = profileName;
            return 0;
        }
    }
}
