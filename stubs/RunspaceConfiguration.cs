// Stand-in for Windows PowerShell's RunspaceConfiguration, the older hosting type that
// Microsoft.PowerShell.SDK no longer has. It holds an InitialSessionState, the package's type in
// its place, and has only the members that src/Program.cs calls. Snap-ins are gone from the
// package too, so a snap-in is loaded as the module of the same name from the Modules folder
// that the build puts beside the program.
namespace System.Management.Automation.Runspaces
{
    using System.IO;

    public sealed class RunspaceConfiguration
    {
        private readonly InitialSessionState sessionState = InitialSessionState.CreateDefault();

        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }

        /// <summary>
        /// Adds the module that stands for the snap-in of that name. A snap-in that is not there
        /// makes the runspace fail to open, as Windows PowerShell's AddPSSnapIn fails for a
        /// snap-in that is not installed.
        /// </summary>
        public void AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            sessionState.ImportPSModule(new[] { Path.Combine(AppContext.BaseDirectory, "Modules", name + ".psm1") });
            sessionState.ThrowOnRunspaceOpenError = true;
        }

        public static implicit operator InitialSessionState(RunspaceConfiguration configuration)
        {
            return configuration.sessionState;
        }
    }
}
