using BelneVel.Logger;

namespace BelneVel.Loader
{
	/// <summary>
	/// Zusammenfassung für Messages.
	/// </summary>
	internal enum Messages
	{
		/// <summary>
		/// Codes 1 to 8 report why a plug-in could not be shown or loaded.
		/// </summary>
		ServicesCannotBeShown		= 1,
		PlugInIsNoDisplay			= 2,
		AssemblyNotFound			= 3,
		PlugInTypeNotFound			= 4,
		IPlugInInterfaceNotImplemented	= 5,
		PlugInDisabled				= 6,
		PlugInUnkown				= 7,
		PlugInReferencesNotValid	= 8,

		/// <summary>
		/// Codes from 101 announce installations.
		/// </summary>
		NewPlugInInstalled			= 101,
		NewVersionOfPlugInInstalled	= 102,
		
	}
}
