// Stand-in for the handset's launcher: starts the installed app named on the command line
// (its assembly) and prints its screen whenever it changes, until stopped.
using System.Reflection;

Android.StandIn.Launcher.Run(Assembly.Load(args.Length > 0 ? args[0] : "LanvoTo.Droid"));
